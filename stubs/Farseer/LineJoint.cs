// Stands in for Farseer Physics 3.3's LineJoint (the wheel joint): body B's anchor stays on a
// line through body A's anchor along the axis, held there by a spring (rigid when Frequency is
// 0), and a motor turns B against A towards MotorSpeed with at most MaxMotorTorque.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Dynamics.Joints
{
    public class LineJoint
    {
        internal Body BodyA, BodyB;
        private Vector2 localAnchorA, localAnchorB, localAxis;
        private float springImpulse, motorImpulse;

        public float MotorSpeed;
        public float MaxMotorTorque;
        public bool MotorEnabled;
        public float Frequency;
        public float DampingRatio;

        /// <summary>anchor and axis are in world coordinates.</summary>
        public LineJoint(Body bodyA, Body bodyB, Vector2 anchor, Vector2 axis)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            localAnchorA = ToLocal(bodyA, anchor - bodyA.Position);
            localAnchorB = ToLocal(bodyB, anchor - bodyB.Position);
            axis.Normalize();
            localAxis = ToLocal(bodyA, axis);
        }

        static Vector2 ToLocal(Body b, Vector2 v)
        {
            float c = (float)Math.Cos(b.Rotation), s = (float)Math.Sin(b.Rotation);
            return new Vector2(c * v.X + s * v.Y, -s * v.X + c * v.Y);
        }

        internal void BeginStep()
        {
            springImpulse = 0f;
            motorImpulse = 0f;
        }

        internal void Solve(float dt)
        {
            Body a = BodyA, b = BodyB;
            Vector2 pB = b.Position + b.Rotate(localAnchorB);
            Vector2 d = pB - (a.Position + a.Rotate(localAnchorA));
            Vector2 axis = a.Rotate(localAxis);
            Vector2 perp = new Vector2(-axis.Y, axis.X);
            Vector2 rA = pB - a.WorldCenter, rB = pB - b.WorldCenter;

            // Across the axis: rigid, with drift pulled back over a few steps.
            float k = Mass(a, b, rA, rB, perp);
            float lambda = -(World.RelativeVelocity(a, b, rA, rB, perp) + 0.2f / dt * Vector2.Dot(d, perp)) / k;
            World.ApplyImpulse(a, b, rA, rB, perp * lambda);

            // Along the axis: a soft spring of the given frequency and damping ratio.
            k = Mass(a, b, rA, rB, axis);
            float c = Vector2.Dot(d, axis);
            float cdot = World.RelativeVelocity(a, b, rA, rB, axis);
            if (Frequency > 0f)
            {
                float m = 1f / k, omega = MathHelper.TwoPi * Frequency;
                float stiffness = m * omega * omega, damping = 2f * m * DampingRatio * omega;
                float gamma = 1f / (dt * (damping + dt * stiffness));
                float bias = c * dt * stiffness * gamma;
                lambda = -(cdot + bias + gamma * springImpulse) / (k + gamma);
                springImpulse += lambda;
            }
            else
                lambda = -(cdot + 0.2f / dt * c) / k;
            World.ApplyImpulse(a, b, rA, rB, axis * lambda);

            if (MotorEnabled)
            {
                float inv = a.InvInertia + b.InvInertia;
                if (inv <= 0f)
                    return;
                float old = motorImpulse, max = MaxMotorTorque * dt;
                motorImpulse = MathHelper.Clamp(old - (b.AngularVelocity - a.AngularVelocity - MotorSpeed) / inv, -max, max);
                float delta = motorImpulse - old;
                a.AngularVelocity -= a.InvInertia * delta;
                b.AngularVelocity += b.InvInertia * delta;
            }
        }

        static float Mass(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 n)
        {
            float ca = World.Cross(rA, n), cb = World.Cross(rB, n);
            return a.InvMass + b.InvMass + a.InvInertia * ca * ca + b.InvInertia * cb * cb;
        }
    }
}
