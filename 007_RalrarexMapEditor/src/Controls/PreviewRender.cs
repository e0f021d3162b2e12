namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// MapPreview's drawing surface. Nothing tells what it drew, so it draws no more than
    /// GraphicsDeviceControl does.
    /// </summary>
    public class PreviewRender : GraphicsDeviceControl
    {
    }
}
