/*
 * Steps a frame-based sprite animation forward by elapsed game time and draws the current frame
 * centred on a physics-space position converted to pixels. SetupAnimatable must be called before
 * Update, GetDrawPosition or Draw, because they all read the animation and the size of its first
 * frame.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class AnimatableObject : DynamicObject
    {
        protected Vector2 position;
        protected float rotation;
        protected Animation anim;
        protected int currentFrame;
        protected float frameTimeRemaining;
        protected float width;
        protected float height;

        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }
        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        public AnimatableObject()
        {
            position = new Vector2(0, 0);
            rotation = 0;
            currentFrame = 0;
            frameTimeRemaining = 0;
        }
        public void SetupAnimatable(Animation an)
        {
            anim = an;
            // Timing starts from frame 0's length. Width and height come from frame 0 only, so
            // every frame is centred using frame 0's size.
            frameTimeRemaining = an.FrameLengths[0];
            width = an.FrameTextures[0].Width;
            height = an.FrameTextures[0].Height;
        }
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            frameTimeRemaining -= elapsed;
            // A loop lets one long update skip several short frames. For example, with 0.1s
            // frames, 0.05s remaining and 0.3s elapsed, remaining drops to -0.25 and three frames
            // advance, ending at 0.05. After the last frame it wraps to frame 0.
            while (frameTimeRemaining < 0)
            {
                currentFrame++;
                if (currentFrame >= anim.NumFrames)
                {
                    currentFrame = 0;
                }
                frameTimeRemaining += anim.FrameLengths[currentFrame];
            }

            base.Update(gameTime);
        }
        public Vector2 GetDrawPosition()
        {
            // The centre-to-corner offset is rotated with the sprite, so drawing from a top-left
            // origin at the same rotation keeps the sprite's centre on position.
            Vector2 centreOffset = new Vector2(-0.5f * width, -0.5f * height);
            Matrix mat;
            Matrix.CreateRotationZ(rotation, out mat);
            centreOffset = Vector2.Transform(centreOffset, mat);

            return (position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS) + centreOffset;
        }
        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            // drawoffset is subtracted from x only.
            Vector2 offset = new Vector2(drawoffset, 0);
            batch.Draw(anim.FrameTextures[currentFrame], GetDrawPosition()-offset, null, Color.White, rotation,
                new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
