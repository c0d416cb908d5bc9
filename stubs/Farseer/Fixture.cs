// Stands in for Farseer Physics 3.3's Fixture, Category and collision-callback delegate.
// A fixture's shape is a circle or the axis-aligned box (in the body's frame) around the
// polygon it was made from.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum Category
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
    }

    /// <summary>fixtureA is the fixture the handler was added to. Returning false cancels the
    /// contact's response until the two fixtures part.</summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class Fixture
    {
        public object UserData;
        public OnCollisionEventHandler OnCollision;

        internal Body Body;
        internal bool IsCircle;
        internal Vector2 Center;    // body frame: circle centre or box centre
        internal Vector2 Half;      // box half extents
        internal float Radius;
        internal float Mass;
        internal float Inertia;     // about Center

        internal static Fixture Circle(Body body, float radius, float density, Vector2 offset, object userData)
        {
            Fixture f = new Fixture { Body = body, IsCircle = true, Center = offset, Radius = radius, UserData = userData };
            f.Mass = density * MathHelper.Pi * radius * radius;
            f.Inertia = 0.5f * f.Mass * radius * radius;
            return f;
        }

        internal static Fixture Box(Body body, IList<Vector2> points, float density, object userData)
        {
            Vector2 min = points[0], max = points[0];
            foreach (Vector2 p in points)
            {
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            Fixture f = new Fixture { Body = body, Center = (min + max) * 0.5f, Half = (max - min) * 0.5f, UserData = userData };
            Vector2 size = max - min;
            f.Mass = density * size.X * size.Y;
            f.Inertia = f.Mass * (size.X * size.X + size.Y * size.Y) / 12f;
            return f;
        }

        internal Vector2 WorldCenter
        {
            get { return Body.Position + Body.Rotate(Center); }
        }

        internal void GetAxes(out Vector2 u, out Vector2 v)
        {
            float c = (float)Math.Cos(Body.Rotation), s = (float)Math.Sin(Body.Rotation);
            u = new Vector2(c, s);
            v = new Vector2(-s, c);
        }

        internal void GetBounds(out Vector2 min, out Vector2 max)
        {
            Vector2 c = WorldCenter, e;
            if (IsCircle)
                e = new Vector2(Radius);
            else
            {
                GetAxes(out Vector2 u, out Vector2 v);
                e = new Vector2(Math.Abs(u.X) * Half.X + Math.Abs(v.X) * Half.Y, Math.Abs(u.Y) * Half.X + Math.Abs(v.Y) * Half.Y);
            }
            min = c - e;
            max = c + e;
        }

        internal bool ShouldCollide(Fixture other)
        {
            return (Body.CollisionCategories & other.Body.CollidesWith) != 0
                && (other.Body.CollisionCategories & Body.CollidesWith) != 0;
        }
    }
}
