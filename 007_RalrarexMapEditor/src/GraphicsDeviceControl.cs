using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// A control that draws with the shared graphics device: GDCInitialize runs once the control
    /// has its window handle, GDCDraw on every paint.
    /// </summary>
    public class GraphicsDeviceControl : UserControl
    {
        GraphicsDeviceService DeviceService;

        ServiceContainer _services = new ServiceContainer();

        public GraphicsDevice GraphicsDevice { get { return DeviceService.GraphicsDevice; } }

        /// <summary>
        /// Holds the IGraphicsDeviceService, for content managers made on these services.
        /// </summary>
        public IServiceProvider Services { get { return _services; } }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            DeviceService = GraphicsDeviceService.AddRef(Handle, ClientSize.Width, ClientSize.Height);
            _services.AddService<IGraphicsDeviceService>(DeviceService);
            GDCInitialize();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DeviceService != null)
            {
                GDCDraw();
            }
        }

        protected virtual void GDCInitialize()
        {
        }

        protected virtual void GDCDraw()
        {
        }
    }
}
