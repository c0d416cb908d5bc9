// Stands in for Farseer Physics 3.3's Body and BodyType: a rigid body whose Position is its
// origin and which turns about its centre of mass. Friction, restitution and the collision
// filter are kept per body and used by all its fixtures.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Dynamic,
    }

    public class Body : IDisposable
    {
        internal World World;
        internal readonly List<Fixture> Fixtures = new List<Fixture>();
        internal float InvMass, InvInertia;
        internal Vector2 LocalCenter;
        internal Vector2 Force;
        internal float Torque;

        private BodyType bodyType = BodyType.Static;
        private float mass, inertia;

        public Vector2 Position;
        public float Rotation;
        public Vector2 LinearVelocity;
        public float AngularVelocity;
        public bool IgnoreGravity;
        public float Friction = 0.2f;
        public float Restitution;
        public Category CollisionCategories = Category.Cat1;
        public Category CollidesWith = Category.All;

        internal Body(World world)
        {
            World = world;
        }

        public BodyType BodyType
        {
            get { return bodyType; }
            set { bodyType = value; ResetMass(); }
        }

        /// <summary>Adds the handler to every fixture the body has now.</summary>
        public event OnCollisionEventHandler OnCollision
        {
            add { foreach (Fixture f in Fixtures) f.OnCollision += value; }
            remove { foreach (Fixture f in Fixtures) f.OnCollision -= value; }
        }

        public void ApplyForce(Vector2 force)
        {
            Force += force;
        }

        public void ApplyTorque(float torque)
        {
            Torque += torque;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse * InvMass;
        }

        public void Dispose()
        {
            if (World != null)
                World.RemoveBody(this);
        }

        internal bool IsDynamic
        {
            get { return bodyType == BodyType.Dynamic; }
        }

        internal Vector2 Rotate(Vector2 local)
        {
            float c = (float)Math.Cos(Rotation), s = (float)Math.Sin(Rotation);
            return new Vector2(c * local.X - s * local.Y, s * local.X + c * local.Y);
        }

        internal Vector2 WorldCenter
        {
            get { return Position + Rotate(LocalCenter); }
            set { Position = value - Rotate(LocalCenter); }
        }

        internal void AddFixture(Fixture f)
        {
            Fixtures.Add(f);
            ResetMass();
        }

        private void ResetMass()
        {
            mass = 0f;
            Vector2 weighted = Vector2.Zero;
            foreach (Fixture f in Fixtures)
            {
                mass += f.Mass;
                weighted += f.Center * f.Mass;
            }
            LocalCenter = mass > 0f ? weighted / mass : Vector2.Zero;
            inertia = 0f;
            foreach (Fixture f in Fixtures)
                inertia += f.Inertia + f.Mass * (f.Center - LocalCenter).LengthSquared();
            if (mass <= 0f)
                mass = 1f;
            // A body with no rotational inertia is given inertia equal to its mass here. Farseer
            // instead gives it an inverse inertia of zero, so it cannot turn.
            if (inertia <= 0f)
                inertia = mass;
            InvMass = IsDynamic ? 1f / mass : 0f;
            InvInertia = IsDynamic ? 1f / inertia : 0f;
        }
    }
}
