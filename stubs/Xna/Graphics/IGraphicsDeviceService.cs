// Stand-in for the XNA Framework (graphics): the service that hands out the device.
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
