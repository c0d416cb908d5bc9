// Stands in for Farseer Physics 3.3's Contact: one touching pair of fixtures, with the
// narrow-phase tests for the circles and boxes the fixtures are made of.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        internal Fixture FixtureA, FixtureB;
        internal bool Enabled = true;
        internal Vector2 Normal;     // from A to B
        internal Vector2 Point;
        internal float Depth;
        internal float NormalImpulse, TangentImpulse, Bounce;

        internal Contact(Fixture a, Fixture b)
        {
            FixtureA = a;
            FixtureB = b;
        }

        /// <summary>Fills Normal, Point and Depth; false when the shapes do not overlap.</summary>
        internal bool Evaluate()
        {
            Fixture a = FixtureA, b = FixtureB;
            if (a.IsCircle && b.IsCircle)
                return CircleCircle(a, b);
            if (b.IsCircle)
                return BoxCircle(a, b, 1f);
            if (a.IsCircle)
                return BoxCircle(b, a, -1f);
            return BoxBox(a, b);
        }

        bool CircleCircle(Fixture a, Fixture b)
        {
            Vector2 d = b.WorldCenter - a.WorldCenter;
            float dist = d.Length(), r = a.Radius + b.Radius;
            if (dist >= r)
                return false;
            Normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
            Depth = r - dist;
            Point = a.WorldCenter + Normal * (a.Radius - Depth * 0.5f);
            return true;
        }

        // sign 1: box is A, circle is B; sign -1: the other way round.
        bool BoxCircle(Fixture box, Fixture circle, float sign)
        {
            box.GetAxes(out Vector2 u, out Vector2 v);
            Vector2 c = box.WorldCenter, p = circle.WorldCenter, d = p - c;
            Vector2 local = new Vector2(Vector2.Dot(d, u), Vector2.Dot(d, v));
            Vector2 closest = Vector2.Clamp(local, -box.Half, box.Half);
            Vector2 n;
            if (closest != local)
            {
                Vector2 delta = local - closest;
                float dist = delta.Length();
                if (dist >= circle.Radius)
                    return false;
                n = delta / dist;
                Depth = circle.Radius - dist;
            }
            else
            {
                float px = box.Half.X - Math.Abs(local.X), py = box.Half.Y - Math.Abs(local.Y);
                if (px < py)
                {
                    n = new Vector2(Math.Sign(local.X) >= 0 ? 1 : -1, 0);
                    closest.X = n.X * box.Half.X;
                    Depth = px + circle.Radius;
                }
                else
                {
                    n = new Vector2(0, Math.Sign(local.Y) >= 0 ? 1 : -1);
                    closest.Y = n.Y * box.Half.Y;
                    Depth = py + circle.Radius;
                }
            }
            Normal = (u * n.X + v * n.Y) * sign;
            Point = c + u * closest.X + v * closest.Y;
            return true;
        }

        /// <summary>
        /// This stub gives a pair of boxes a single contact point. Farseer clips polygon pairs to a
        /// manifold of up to two points, so a box lying flat on another is held at both ends.
        /// </summary>
        bool BoxBox(Fixture a, Fixture b)
        {
            a.GetAxes(out Vector2 ua, out Vector2 va);
            b.GetAxes(out Vector2 ub, out Vector2 vb);
            Vector2 ca = a.WorldCenter, cb = b.WorldCenter, d = cb - ca;
            Vector2[] axes = { ua, va, ub, vb };
            Depth = float.MaxValue;
            foreach (Vector2 axis in axes)
            {
                float pa = Extent(a, ua, va, axis), pb = Extent(b, ub, vb, axis);
                float along = Vector2.Dot(d, axis);
                float overlap = pa + pb - Math.Abs(along);
                if (overlap <= 0f)
                    return false;
                if (overlap < Depth)
                {
                    Depth = overlap;
                    Normal = along >= 0f ? axis : -axis;
                }
            }
            // The contact point is the mean of the corners that lie inside the other box.
            Vector2 sum = Vector2.Zero;
            int count = 0;
            foreach (Vector2 q in Corners(b, cb, ub, vb))
                if (Inside(a, ca, ua, va, q)) { sum += q; count++; }
            foreach (Vector2 q in Corners(a, ca, ua, va))
                if (Inside(b, cb, ub, vb, q)) { sum += q; count++; }
            Point = count > 0 ? sum / count : (ca + cb) * 0.5f;
            return true;
        }

        static float Extent(Fixture f, Vector2 u, Vector2 v, Vector2 axis)
        {
            return f.Half.X * Math.Abs(Vector2.Dot(u, axis)) + f.Half.Y * Math.Abs(Vector2.Dot(v, axis));
        }

        static bool Inside(Fixture f, Vector2 c, Vector2 u, Vector2 v, Vector2 q)
        {
            Vector2 d = q - c;
            return Math.Abs(Vector2.Dot(d, u)) <= f.Half.X + 1e-4f && Math.Abs(Vector2.Dot(d, v)) <= f.Half.Y + 1e-4f;
        }

        static Vector2[] Corners(Fixture f, Vector2 c, Vector2 u, Vector2 v)
        {
            Vector2 x = u * f.Half.X, y = v * f.Half.Y;
            return new[] { c - x - y, c + x - y, c + x + y, c - x + y };
        }
    }
}
