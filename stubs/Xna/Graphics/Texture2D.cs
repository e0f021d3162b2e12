// Stand-in for the XNA Framework (graphics): a texture that keeps its size and no texels.
namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
        }
    }
}
