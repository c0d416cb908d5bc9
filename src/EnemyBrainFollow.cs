/*
 * Steers an enemy's physics body to hover at the height it had when loaded while tracking the
 * player car horizontally, with a dead zone. Load reads the tuning from the enemy's setup stream
 * and fixes the hover height and dead-zone width. Each Update then pushes the body toward a follow
 * point, turns it back toward zero rotation and damps both velocities.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;

namespace Cars
{
    class EnemyBrainFollow : EnemyBrain
    {
        protected float followForce;
        protected float followTorque;
        public float FollowForce
        {
            get { return followForce; }
            set { followForce = value; }
        }
        
        protected Vector2 currentTargetPos;

        float height;
        float offsetdist;
        bool bForwards;
        float velocityDamp;
        float angDamp;


        public EnemyBrainFollow()
        {
            bForwards = true;
            velocityDamp = 0.95f;
            angDamp = 0.98f;
            followTorque = 500000;
        }

        public override void Setup(System.IO.StreamReader sr, EnemyInfo info)
        {
            base.Setup(sr, info);
        }

        public override void Update(GameTime gameTime)
        {
            // The gap is measured between centre positions, but the follow point starts from
            // Owner.Position, so only the part of the gap beyond offsetdist moves it. Example:
            // offsetdist 2 and xdelta 5 give followPos.X = Owner.Position.X + 3, while xdelta -1
            // leaves X unchanged and only the vertical pull toward height acts.
            Vector2 targetPos = G.MainScreen.PlayerCar.GetCentrePosition();
            Vector2 owner = Owner.GetCentrePosition();
            float xdelta = targetPos.X - owner.X;

            Vector2 followPos = new Vector2(Owner.Position.X, height);

            if(xdelta < -offsetdist){
                followPos.X += (xdelta + offsetdist);
            }
            else if(xdelta > offsetdist){
                followPos.X += (xdelta - offsetdist);
            }

            Vector2 dirReq = followPos - Owner.Position;
            
            Owner.PhysicsBody.ApplyForce(dirReq * followForce);
            // The torque is proportional to the rotation and opposite in sign, so it pulls the
            // body back toward zero rotation.
            Owner.PhysicsBody.ApplyTorque(-followTorque * Owner.PhysicsBody.Rotation);
            // Velocities are scaled once per update, so the strength of the damping depends on how
            // often Update runs.
            Owner.PhysicsBody.LinearVelocity = Owner.PhysicsBody.LinearVelocity * velocityDamp;
            Owner.PhysicsBody.AngularVelocity = Owner.PhysicsBody.AngularVelocity * angDamp;

            
            base.Update(gameTime);
        }
        public override void Load(EnemyInfo Info, System.IO.StreamReader sr)
        {
            base.Load(Info, sr);

            // Reading continues after the lines base.Load consumed. The first line of each pair is
            // discarded and the second is parsed with invariant culture; a missing line gives 0
            // and a non-numeric one throws.
            string line = sr.ReadLine();
            line = sr.ReadLine();
            followForce = (float)(Convert.ToDouble(line, System.Globalization.CultureInfo.InvariantCulture));
            line = sr.ReadLine();
            line = sr.ReadLine();
            followTorque = (float)(Convert.ToDouble(line, System.Globalization.CultureInfo.InvariantCulture));

            // Update reads offsetdist and height, which stay 0 until this runs.
            offsetdist = Info.VECTOR_PARAMETER.X * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

            currentTargetPos = Owner.Position;
            height = Owner.Position.Y;
        }
    }
}
