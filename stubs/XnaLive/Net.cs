// Stands in for XNA 4's Microsoft.Xna.Framework.Net (networking sessions over LIVE). The game
// imports the namespace and uses none of it; this keeps the namespace in existence.
namespace Microsoft.Xna.Framework.Net
{
    internal static class NetworkingUnavailable
    {
    }
}
