// Stand-in for the XNA Framework (audio): callers only import this namespace; nothing plays.
namespace Microsoft.Xna.Framework.Audio
{
    internal static class AudioNamespace
    {
    }
}
