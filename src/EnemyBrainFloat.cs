/*
 * Moves its owner back and forth along a straight path while keeping the base class's shooting.
 * Each Update slides a target point between startPos and endPos and pulls the physics body toward
 * it with a force. It also twists the body back to zero rotation, damps both velocities and then
 * runs the base shooting step. Load sets the path from the owner's position, so movement only has
 * meaning after Load.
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
    class EnemyBrainFloat : EnemyBrain
    {
        protected float followForce;
        protected float followTorque;

        protected Vector2 startPos;
        protected Vector2 endPos;
        protected Vector2 currentTargetPos;

        bool bForwards;
        float lambda;
        float moveTime;
        float moveSpeed;

        float velocityDamp;
        float angDamp;

        public float FollowForce
        {
            get { return followForce; }
            set { followForce = value; }
        }

        public Vector2 StartPos
        {
            get { return startPos; }
            set { startPos = value; }
        }

        public Vector2 EndPos
        {
            get { return endPos; }
            set { endPos = value; }
        }


        /// <summary>
        /// followForce and moveSpeed start at zero, so until Load runs the owner gets no pull and
        /// lambda stays at 0.
        /// </summary>
        public EnemyBrainFloat() 
        {
            bForwards = true;
            lambda = 0.0f;
            velocityDamp = 0.95f;
            angDamp = 0.98f;
            followTorque = 500000.0f;
        }

        public override void Setup(StreamReader sr, EnemyInfo info)
        {
            base.Setup(sr, info);
        }


        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (bForwards)
            {
                // lambda goes from 0 to 1 and back, one leg per moveTime. For example, 0.99 plus
                // 0.1 s at 0.2 per second reaches 1.01, is clamped to 1 and turns round.
                lambda += (elapsed * moveSpeed);

                if (lambda > 1.0f)
                {
                    lambda = 1.0f;
                    bForwards = false;
                }
            }
            else
            {
                lambda -= (elapsed * moveSpeed);

                if (lambda < 0.0f)
                {
                    lambda = 0.0f;
                    bForwards = true;
                }

            }

            currentTargetPos = startPos * (1.0f - lambda) + endPos * lambda;

            // The pull grows with the distance to the moving target, acting like a spring whose
            // stiffness is followForce.
            Vector2 force = (currentTargetPos - Owner.Position);
            Owner.PhysicsBody.ApplyForce(force * followForce);

            // The torque opposes the current rotation, turning the body back toward zero angle.
            Owner.PhysicsBody.ApplyTorque((-1.0f) * followTorque * Owner.PhysicsBody.Rotation);

            // Damping is applied per frame, not per second. At 60 frames a second, 0.95 leaves
            // about 5% of an unforced velocity after one second.
            Owner.PhysicsBody.LinearVelocity *= velocityDamp;
            Owner.PhysicsBody.AngularVelocity *= angDamp;

            base.Update(gameTime);
        }




        /// <summary>
        /// Reads two more label and value pairs after the base fields. Owner must already be set
        /// and placed, because the path starts at its current position and is offset by
        /// VECTOR_PARAMETER, given in graphics units.
        /// </summary>
        public override void Load(EnemyInfo Info, StreamReader sr)
        {
            base.Load(Info, sr);

            string sin = sr.ReadLine();

            sin = sr.ReadLine();
            followForce = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);

            sin = sr.ReadLine();

            sin = sr.ReadLine();
            followTorque = (float)Convert.ToDouble(sin, CultureInfo.InvariantCulture);


            startPos = Owner.Position; ;
            currentTargetPos = startPos;
            endPos = Owner.Position + Info.VECTOR_PARAMETER * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

            // Each leg takes five seconds, so a full round trip lasts ten.
            moveTime = 5.0f;
            moveSpeed = 1.0f / moveTime;
        }


    }
}
