// Stand-in for the XNA Framework (touch input): callers only import this namespace.
namespace Microsoft.Xna.Framework.Input.Touch
{
    internal static class TouchNamespace
    {
    }
}
