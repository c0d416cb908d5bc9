/*
 * Shooting behaviour for an enemy. UpdateShooting counts a timer down each frame; once it goes
 * negative, Shoot fires a projectile at the player if the player is within range and then rearms
 * the timer. Load reads the shot settings from a level stream. Subclasses override Update to add
 * movement while still calling this shooting step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using FarseerPhysics.DebugViews;
using System.IO;
using System.Globalization;

namespace Cars
{
    class EnemyBrain
    {
        protected Enemy owner;

        protected float timeBetweenShots;
        protected float shottimer;
        protected float shotRange;
        protected float shotPower;

        protected int shotGraphics;

        public Enemy Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public float TimeBetweenShots
        {
            get { return timeBetweenShots; }
            set { timeBetweenShots = value; }
        }

        public EnemyBrain()
        {
            owner = null;
            timeBetweenShots = 2.0f;
            shotRange = 100.0f;
            // The first shot waits one full interval. Load changes timeBetweenShots but not this
            // timer, so that first wait stays at 2 seconds.
            shottimer = timeBetweenShots;
            shotPower = 1.0f;
            shotGraphics = 1;
        }

        public virtual void Setup(StreamReader sr, EnemyInfo info)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            UpdateShooting(gameTime);

        }

        public void Shoot()
        {
            Vector2 vb = G.MainScreen.PlayerCar.GetCentrePosition() - owner.GetCentrePosition();
            float lb = vb.Length();

            if (lb < shotRange)
            {
                Projectile p = new Projectile();
                // shotGraphics is one-based, so 1 picks the first bullet animation.
                p.SetupAnimatable(Images.BulletAnims[shotGraphics - 1]);

                Vector2 V = vb;
                V.Normalize();

                float speed = 70.0f;
                Vector2 VS = speed * V;

                // The owner's velocity is added only when the owner moves toward the player. For
                // example, direction (1,0) and velocity (10,5) give (80,5); moving away leaves the
                // shot at speed 70.
                if (Vector2.Dot(V, owner.PhysicsBody.LinearVelocity) > 0.0f)
                    VS += owner.PhysicsBody.LinearVelocity;

                p.SetupProjectile(owner.GetCentrePosition(), VS, 25.0f, 1.0f, Projectile.FLAG_HITPLAYER);
                p.LifeSpan = 60.0f;
                p.HealthPerHit = shotPower;
                G.MainScreen.AddDynamicObject(p);

                // When the player is out of range the timer is not reset and stays negative, so a
                // shot is tried again on every frame until the player comes close.
                shottimer = timeBetweenShots;
            }
        }

        public virtual void UpdateShooting(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (shottimer >= 0.0f)
            {
                shottimer -= elapsed;
            }


            if (shottimer < 0.0f)
            {
                Shoot();
            }
        }

        public virtual void Load(EnemyInfo Info, StreamReader sr)
        {


            // The stream alternates a label line, which is discarded, with a value line: interval,
            // range, power, then graphics index.
            string sin = sr.ReadLine();

            sin = sr.ReadLine();
            timeBetweenShots = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);

            sin = sr.ReadLine();

            sin = sr.ReadLine();
            shotRange = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);

            sin = sr.ReadLine();

            sin = sr.ReadLine();
            shotPower = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);

            sin = sr.ReadLine();

            sin = sr.ReadLine();
            shotGraphics = Convert.ToInt32(sin);
        }

    }
}
