// Stands in for Farseer Physics 3.3's namespaces that the game imports but takes nothing from.
namespace FarseerPhysics
{
    internal static class Unused { }
}

namespace FarseerPhysics.Collision
{
    internal static class Unused { }
}

namespace FarseerPhysics.Collision.Shapes
{
    internal static class Unused { }
}

namespace FarseerPhysics.DebugViews
{
    internal static class Unused { }
}

namespace FarseerPhysics.Controllers
{
    internal static class Unused { }
}
