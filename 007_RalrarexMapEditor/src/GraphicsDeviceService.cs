using System;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// Hands out the one graphics device that the editor's window and its map view share.
    /// </summary>
    class GraphicsDeviceService : IGraphicsDeviceService
    {
        static GraphicsDeviceService Shared;

        GraphicsDevice _graphicsDevice = new GraphicsDevice();

        public GraphicsDevice GraphicsDevice { get { return _graphicsDevice; } }

        /// <summary>
        /// The first call creates the shared device; later calls return the same service. The
        /// device draws nothing, so the window handle and size are not used.
        /// </summary>
        public static GraphicsDeviceService AddRef(IntPtr windowHandle, int width, int height)
        {
            if (Shared == null)
            {
                Shared = new GraphicsDeviceService();
            }
            return Shared;
        }
    }
}
