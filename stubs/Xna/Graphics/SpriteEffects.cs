// Stand-in for the XNA Framework (graphics): sprite mirroring flags.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteEffects
    {
        None = 0
    }
}
