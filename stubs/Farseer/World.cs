// Stands in for Farseer Physics 3.3's World: holds bodies and joints and steps them. A step
// finds the touching fixture pairs (raising OnCollision when a pair starts touching), adds
// gravity and the applied forces, solves joints and contacts with a few rounds of impulses
// (normal push-out, friction, bounce) and moves the bodies.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        /// <summary>
        /// Contacts and joints share a fixed ten impulse rounds, and overlap is pushed out through
        /// the velocity target; Farseer 3.3 takes its iteration counts from Settings and corrects
        /// overlap in a separate position pass.
        /// </summary>
        const int Iterations = 10;
        const float Slop = 0.01f, PushOut = 0.2f;

        public Vector2 Gravity;

        private readonly List<Body> bodies = new List<Body>();
        private readonly List<LineJoint> joints = new List<LineJoint>();
        private Dictionary<(Fixture, Fixture), Contact> touching = new Dictionary<(Fixture, Fixture), Contact>();

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        internal void AddBody(Body body)
        {
            bodies.Add(body);
        }

        public void AddJoint(LineJoint joint)
        {
            joints.Add(joint);
        }

        /// <summary>
        /// The body leaves the world at once, even from inside an OnCollision handler, which is why
        /// FindContacts checks World after each handler; Farseer 3.3 only queues it and removes it
        /// when the next step begins.
        /// </summary>
        public void RemoveBody(Body body)
        {
            if (body.World != this)
                return;
            body.World = null;
            bodies.Remove(body);
            joints.RemoveAll(j => j.BodyA == body || j.BodyB == body);
        }

        public void Clear()
        {
            foreach (Body b in bodies)
                b.World = null;
            bodies.Clear();
            joints.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Unlike Farseer, there is no time-of-impact pass and no sleeping, so every dynamic body
        /// moves by its full velocity step on each call.
        /// </summary>
        public void Step(float dt)
        {
            if (dt <= 0f)
                return;

            List<Contact> contacts = FindContacts();

            Body[] all = bodies.ToArray();
            foreach (Body b in all)
            {
                if (b.IsDynamic)
                {
                    Vector2 accel = b.Force * b.InvMass;
                    if (!b.IgnoreGravity)
                        accel += Gravity;
                    b.LinearVelocity += accel * dt;
                    b.AngularVelocity += b.Torque * b.InvInertia * dt;
                }
                b.Force = Vector2.Zero;
                b.Torque = 0f;
            }

            foreach (Contact c in contacts)
                Prepare(c);
            foreach (LineJoint j in joints)
                j.BeginStep();
            for (int i = 0; i < Iterations; i++)
            {
                foreach (LineJoint j in joints)
                    j.Solve(dt);
                foreach (Contact c in contacts)
                    Solve(c, dt);
            }

            foreach (Body b in all)
            {
                if (!b.IsDynamic)
                    continue;
                Vector2 centre = b.WorldCenter + b.LinearVelocity * dt;
                b.Rotation += b.AngularVelocity * dt;
                b.WorldCenter = centre;
            }
        }

        /// <summary>
        /// Every overlapping pair that its filters allow (at least one side dynamic, the two bodies
        /// not joined). A pair that just started touching raises both fixtures' OnCollision, and
        /// if either answers false its response stays off until they part. Bodies removed by a
        /// handler drop out.
        /// </summary>
        private List<Contact> FindContacts()
        {
            List<Fixture> list = new List<Fixture>();
            foreach (Body body in bodies)
                list.AddRange(body.Fixtures);
            Fixture[] fixtures = list.ToArray();
            Vector2[] min = new Vector2[fixtures.Length], max = new Vector2[fixtures.Length];
            for (int i = 0; i < fixtures.Length; i++)
                fixtures[i].GetBounds(out min[i], out max[i]);

            var now = new Dictionary<(Fixture, Fixture), Contact>();
            List<Contact> started = new List<Contact>();
            for (int i = 0; i < fixtures.Length; i++)
            {
                for (int k = i + 1; k < fixtures.Length; k++)
                {
                    Fixture a = fixtures[i], b = fixtures[k];
                    if (a.Body == b.Body || (!a.Body.IsDynamic && !b.Body.IsDynamic))
                        continue;
                    if (max[i].X < min[k].X || max[k].X < min[i].X || max[i].Y < min[k].Y || max[k].Y < min[i].Y)
                        continue;
                    if (!a.ShouldCollide(b) || Joined(a.Body, b.Body))
                        continue;
                    if (!touching.TryGetValue((a, b), out Contact c))
                        c = new Contact(a, b);
                    if (!c.Evaluate())
                        continue;
                    if (!touching.ContainsKey((a, b)))
                        started.Add(c);
                    now[(a, b)] = c;
                }
            }
            touching = now;

            foreach (Contact c in started)
            {
                Fixture a = c.FixtureA, b = c.FixtureB;
                if (a.Body.World != this || b.Body.World != this)
                    continue;
                if (a.OnCollision != null && !a.OnCollision(a, b, c))
                    c.Enabled = false;
                if (b.Body.World != this || a.Body.World != this)
                    continue;
                if (b.OnCollision != null && !b.OnCollision(b, a, c))
                    c.Enabled = false;
            }

            List<Contact> live = new List<Contact>();
            foreach (Contact c in touching.Values)
                if (c.Enabled && c.FixtureA.Body.World == this && c.FixtureB.Body.World == this)
                    live.Add(c);
            return live;
        }

        /// <summary>
        /// Any joint between the two bodies stops them colliding; Farseer does so only for joints
        /// whose CollideConnected is false.
        /// </summary>
        private bool Joined(Body a, Body b)
        {
            foreach (LineJoint j in joints)
                if ((j.BodyA == a && j.BodyB == b) || (j.BodyA == b && j.BodyB == a))
                    return true;
            return false;
        }

        private static void Prepare(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            c.NormalImpulse = 0f;
            c.TangentImpulse = 0f;
            float vn = RelativeVelocity(a, b, c.Point - a.WorldCenter, c.Point - b.WorldCenter, c.Normal);
            float e = Math.Max(a.Restitution, b.Restitution);
            c.Bounce = vn < -1f ? -e * vn : 0f;
        }

        /// <summary>
        /// Each touching pair is solved at one point, where a Farseer manifold can hold two.
        /// </summary>
        private static void Solve(Contact c, float dt)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            Vector2 n = c.Normal, t = new Vector2(-n.Y, n.X);
            Vector2 rA = c.Point - a.WorldCenter, rB = c.Point - b.WorldCenter;

            float kn = EffectiveMass(a, b, rA, rB, n);
            float target = Math.Max(c.Bounce, PushOut / dt * Math.Max(c.Depth - Slop, 0f));
            float old = c.NormalImpulse;
            c.NormalImpulse = Math.Max(old + (target - RelativeVelocity(a, b, rA, rB, n)) / kn, 0f);
            ApplyImpulse(a, b, rA, rB, n * (c.NormalImpulse - old));

            // Friction resists sliding at the contact point, so a spinning wheel pushes its body.
            float friction = (float)Math.Sqrt(a.Friction * b.Friction);
            float kt = EffectiveMass(a, b, rA, rB, t), max = friction * c.NormalImpulse;
            old = c.TangentImpulse;
            c.TangentImpulse = MathHelper.Clamp(old - RelativeVelocity(a, b, rA, rB, t) / kt, -max, max);
            ApplyImpulse(a, b, rA, rB, t * (c.TangentImpulse - old));
        }

        private static float EffectiveMass(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 n)
        {
            float ca = Cross(rA, n), cb = Cross(rB, n);
            return a.InvMass + b.InvMass + a.InvInertia * ca * ca + b.InvInertia * cb * cb;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>Velocity of B's point minus A's point along n.</summary>
        internal static float RelativeVelocity(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 n)
        {
            Vector2 va = a.LinearVelocity + new Vector2(-a.AngularVelocity * rA.Y, a.AngularVelocity * rA.X);
            Vector2 vb = b.LinearVelocity + new Vector2(-b.AngularVelocity * rB.Y, b.AngularVelocity * rB.X);
            return Vector2.Dot(vb - va, n);
        }

        internal static void ApplyImpulse(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 p)
        {
            a.LinearVelocity -= p * a.InvMass;
            a.AngularVelocity -= a.InvInertia * Cross(rA, p);
            b.LinearVelocity += p * b.InvMass;
            b.AngularVelocity += b.InvInertia * Cross(rB, p);
        }
    }
}
