/*
 * Builds an enemy from a per-type setup text file. The result is a dynamic, gravity-free physics
 * body that carries the enemy itself as user data, plus an optional brain run each frame. Setup
 * must run before Update, Draw, GetCentrePosition or any hit handler, because they use the body
 * and texture it creates. Projectile and physics hits subtract health, and once health drops below
 * zero Dead plays an explosion and a sound and disposes the body. After that the null body makes
 * Update and Draw do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using System.IO;
using System.Globalization;

namespace Cars
{
	public class Enemy : Placement
	{
        public Body PhysicsBody
        {
            get { return physicsBody; }
            set { physicsBody = value; }
        }
        public float Health
        {
            get { return health; }
            set { health = value; }
        }
        public Vector2 Position
        {
            get
            {
                return physicsBody.Position;
            }
        }
        /// <summary>
        /// Null before Setup and after Dead or Destroy; Update and Draw return early while it is
        /// null, and the hit handlers call Dead only while it is set.
        /// </summary>
        Body physicsBody;
        /// <summary>
        /// Stays null when the setup file gives a brain type other than 0 or 1, leaving Update
        /// nothing to run and AddExplosion using type 1.
        /// </summary>
        EnemyBrain brain;
        Color enemyColor;
        Texture2D texture;
        string directory;
        protected float health;
        protected int bulletType;
        protected float fireRate;
        protected float fireDamage;

		public Enemy()
		{
            enemyColor = Color.White;
		    directory = "Enemies/Alien1/";
		}
        public void Setup(EnemyInfo Info, Vector2 pos)
        {
            texture = Info.TEXTURE;
            directory = "Enemies/" + Info.DIRECTORY_NAME + "/";
            string dataPath = G.ContentManager.RootDirectory + "/" + directory;
            string setupFile = dataPath + "EnemySetup.txt";
            // The file is read strictly in order: a header line, the density value, then
            // label/value line pairs for friction, restitution, health and brain type; the brain
            // reads whatever lines follow.
            using (StreamReader setupReader = new StreamReader(setupFile))
            {
                string line = setupReader.ReadLine();
                line = setupReader.ReadLine(); //Enemy density
                float density = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                // The body must exist before the next values are read, since friction, restitution
                // and position are written straight onto it.
                physicsBody = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, Info.COLLISION, density, this);
                physicsBody.BodyType = BodyType.Dynamic;
                physicsBody.Position = pos;
                line = setupReader.ReadLine(); //Friction
                line = setupReader.ReadLine(); //        with value
                physicsBody.Friction = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                line = setupReader.ReadLine(); //bounce
                line = setupReader.ReadLine(); //        with value
                physicsBody.Restitution = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                line = setupReader.ReadLine(); //Health
                line = setupReader.ReadLine(); //        with value
                health = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                physicsBody.IgnoreGravity = true;
                physicsBody.CollisionCategories = Category.Cat4;
                physicsBody.CollidesWith = Category.All;
                line = setupReader.ReadLine(); //Brain
                line = setupReader.ReadLine(); //       with value
                int brainType = Convert.ToInt32(line);
                switch(brainType)
                {
                    case 0:
                        brain = new EnemyBrainFloat();
                        break;
                    case 1:
                        brain = new EnemyBrainFollow();
                        break;
                }
                if (brain != null)
                {
                    brain.Owner = this;
                    // The brain continues reading from the same reader right after the brain type
                    // line, so the file's entries must keep exactly this sequence.
                    brain.Load(Info, setupReader);
                }
            }

        }
        public override void Destroy()
        {
            // The null check lets Destroy run after Dead has already disposed the body.
            if (physicsBody != null)
                physicsBody.Dispose();
            physicsBody = null;
        }
        /// <summary>
        /// Disposes the body without a null check, so callers must check first, as both hit
        /// handlers do.
        /// </summary>
        public void Dead()
        {
            AddExplosion();
            G.SoundManager.PlaySFX(SoundManager.SFX_SHIPEXP, 0.2f);
            physicsBody.Dispose();
            physicsBody = null;
        }
        public void AddExplosion()
        {
            AnimatableObject obj = new AnimatableObject();
            // Enemies that fire faster than every 0.5 seconds get explosion type 2, and all others,
            // those without a brain included, get type 1.
            if (brain != null && brain.TimeBetweenShots < 0.5f)
                obj.SetupAnimatable(G.MainScreen.ExplosionTypes[2]);
            else
                obj.SetupAnimatable(G.MainScreen.ExplosionTypes[1]);
                

            obj.LifeSpan = 3.0f;
            obj.Position = GetCentrePosition();
            G.MainScreen.AddDynamicObject(obj);
        }
        public override void HitByProjectile(Projectile proj)
        {
            // Death needs health strictly below zero: with 30 health and 15-damage hits, the
            // second hit leaves exactly 0 and the enemy lives until the third.
            health -= proj.HealthPerHit;
            if (health < 0.0f && physicsBody != null)
            {
                Dead();
            }
        }
        public override void HitByPhysics(Physics phy)
        {
            // The colliding physics object is exploded and destroyed on every hit, even when this
            // enemy is already dead; only this enemy's death depends on the health check.
            phy.AddExplosion();
            G.SoundManager.PlaySFX(SoundManager.SFX_HITEXP, 0.14f);
            phy.Destroy();
            health -= 15.0f;
            if (health < 0.0f && physicsBody != null)
            {
                Dead();
            }
        }
        public Vector2 GetCentrePosition()
        {
            // Draw uses a zero origin, so the body position is the sprite's top-left corner. Half
            // the texture size in physics units is rotated with the body and added to reach the
            // centre; a 64x32 texture at rotation 0 gives an offset of (32, 16) times the
            // graphics-to-physics scale.
            Vector2 GFXOffset = new Vector2(texture.Width * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, texture.Height * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            Matrix rotationMatrix;
            Matrix.CreateRotationZ(physicsBody.Rotation, out rotationMatrix);
            GFXOffset = Vector2.Transform(GFXOffset, rotationMatrix);
            return physicsBody.Position + GFXOffset;
        }
        public override void Update(GameTime gameTime, bool bFinished)
        {
            if (physicsBody == null)
                return;
            if (brain != null)
                brain.Update(gameTime);
        }
 
        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            if (physicsBody == null)
                return;
            Vector2 gOffset = new Vector2(drawoffset, 0);
            // Converts the physics position to pixels and shifts it left by the horizontal scroll
            // offset before the visibility range check.
            Vector2 gpos = physicsBody.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - gOffset;
            if (gpos.X < -720.0f)
                return;
            if (gpos.X > 2000.0f)
                return;
            // Origin (0,0) rotates the sprite about its top-left corner, which matches how
            // GetCentrePosition finds the centre.
            batch.Draw(texture, gpos, null, enemyColor, physicsBody.Rotation, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
        }
	}
}
