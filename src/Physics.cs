/*
 * A dynamic physics object placed in a level. Setup builds a Farseer compound-polygon body from a
 * PhysicsInfo's collision shapes and density, hooks MyOnCollision, and keeps the texture that Draw
 * renders at the body's position. Collisions are reported to the Placement found in the other
 * fixture's UserData through HitByPhysics. Destroy disposes the body and sets dead, after which
 * Update and Draw return at once. Position and AddExplosion read physicsBody directly, so they
 * need Setup to have run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace Cars
{
    public class Physics : Placement
    {
        private Body physicsBody;
        private Color physicsColor;
        private Texture2D texture;
        private bool dead;

        public Body PhysicsBody
        {
            get { return physicsBody; }
            set { physicsBody = value; }
        }

        public Vector2 Position
        {
            get { return physicsBody.Position; }
        }

        public Physics()
        {
            physicsColor = Color.White;
            dead = false;
        }

        /// <summary>
        /// Farseer collision handler; returning true lets the contact go ahead. The first fixture
        /// whose UserData is neither a BodyType nor a Physics is cast to Placement. Physics is
        /// excluded because Setup stores this object as its own fixtures' user data.
        /// </summary>
        public bool MyOnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            if (physicsBody == null)
                return true;

            Placement plc = null;

            // Try to get placement class off first fixture
            if (f1.UserData != null && f1.UserData.GetType() != typeof(BodyType) && f1.UserData.GetType() != typeof(Physics))
                plc = (Placement)f1.UserData;
            // If it failed, then try to get on on the seconds
            else if (f2.UserData != null && f2.UserData.GetType() != typeof(BodyType) && f2.UserData.GetType() != typeof(Physics))
                plc = (Placement)f2.UserData;

            // Report the hit a Placement, so it can decide how to react.
            if (plc != null)
                plc.HitByPhysics(this);

            return true;
        }
        public void AddExplosion()
        {
            AnimatableObject expo = new AnimatableObject();
            expo.Position = physicsBody.Position;
            // Always uses the first explosion type, and the effect lives for 2 seconds.
            expo.SetupAnimatable(G.MainScreen.ExplosionTypes[0]);
            expo.LifeSpan = 2.0f;

            G.MainScreen.AddDynamicObject(expo);
        }

        // Impacts have been defined in screen.
        public override void HitByProjectile(Projectile proj)
        {
            if (physicsBody != null)
            {
                // The upward kick is applied only when gravity's Y magnitude is above 1. With
                // gravity Y of 0.5, a projectile hit has no effect.
                if (G.MainScreen.World.Gravity.Y > 1.0f || G.MainScreen.World.Gravity.Y < -1.0f)
                    physicsBody.ApplyLinearImpulse(new Vector2(0, -1200f));
            }
        }
        public override void Destroy()
        {
            if (physicsBody != null)
                physicsBody.Dispose();

            physicsBody = null;
            dead = true;
        }
        public void Setup(PhysicsInfo info, Vector2 pos)
        {
            texture = info.TEXTURE;

            // Passing this as user data is what the Physics-type check in MyOnCollision skips.
            physicsBody = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, info.COLLISION, info.DENSITY, this);
            physicsBody.OnCollision += MyOnCollision;
            physicsBody.BodyType = BodyType.Dynamic;

            physicsBody.Position = pos;
            physicsBody.Friction = 0.01f;
            physicsBody.Restitution = 0.1f;

            physicsBody.CollisionCategories = Category.All;
            physicsBody.CollidesWith = Category.All;
        }
        public override void Update(GameTime gameTime, bool bFinished)
        {
            if(dead)
                return;
        }
        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            // Don't draw destroyed bodies
            if (dead == true)
                return;

            Vector2 graphicDrawPos = new Vector2(drawoffset, 0);
            // Converts to pixels and shifts by the scroll offset. Body x 10, scale 64 and offset
            // 500 give a pixel x of 140.
            Vector2 pos = physicsBody.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - graphicDrawPos;

            // Skips drawing outside the pixel range -720 to 2000 on x.
            if (pos.X < -(720) || pos.X > (1280 + 720)) // Constants used to draw screens.
                return;

            // Origin (0,0) makes the texture rotate around its top-left corner.
            batch.Draw(texture, pos, null, physicsColor, physicsBody.Rotation, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
