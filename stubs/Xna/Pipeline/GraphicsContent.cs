// Stand-in for the XNA Framework content pipeline (graphics): what the built-in texture and
// font importers produce.
namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    /// <summary>
    /// An image as its file's bytes; the content build writes them out unchanged.
    /// </summary>
    public class TextureContent
    {
        public byte[] FileBytes;
    }

    public class FontDescription
    {
        public string FontName;
        public float Size;
    }
}
