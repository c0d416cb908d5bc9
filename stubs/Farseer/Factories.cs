// Stands in for Farseer Physics 3.3's Factories: BodyFactory and FixtureFactory. A fixture's mass
// is its density times its area (the box around a polygon, or the circle).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        /// <summary>A static body with no fixtures, at the origin.</summary>
        public static Body CreateBody(World world)
        {
            Body body = new Body(world);
            world.AddBody(body);
            return body;
        }

        /// <summary>One box fixture per polygon, in the body's frame; each gets userData.</summary>
        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density, object userData = null)
        {
            Body body = CreateBody(world);
            foreach (Vertices v in list)
                if (v.Count > 0)
                    body.AddFixture(Fixture.Box(body, v, density, userData));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density, object userData)
        {
            Body body = CreateBody(world);
            FixtureFactory.AttachCircle(radius, density, body, Vector2.Zero, userData);
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachCircle(float radius, float density, Body body, Vector2 offset = default, object userData = null)
        {
            Fixture f = Fixture.Circle(body, radius, density, offset, userData);
            body.AddFixture(f);
            return f;
        }
    }
}
