// Stand-in for the XNA Framework (graphics): a device that draws nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        public void Clear(Color color)
        {
        }
    }
}
