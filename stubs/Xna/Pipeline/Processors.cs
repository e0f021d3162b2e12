// Stand-in for the XNA Framework content pipeline: the built-in processors that content projects
// name.
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    public class PassThroughProcessor : ContentProcessor<object, object>
    {
        public override object Process(object input, ContentProcessorContext context)
        {
            return input;
        }
    }

    /// <summary>
    /// The image is kept as its file's bytes; the runtime reads its size from the header.
    /// </summary>
    public class TextureProcessor : ContentProcessor<TextureContent, TextureContent>
    {
        public override TextureContent Process(TextureContent input, ContentProcessorContext context)
        {
            return input;
        }
    }

    /// <summary>
    /// No glyphs are rendered: the description itself, written as intermediate XML, is the
    /// placeholder font.
    /// </summary>
    public class FontDescriptionProcessor : ContentProcessor<FontDescription, FontDescription>
    {
        public override FontDescription Process(FontDescription input, ContentProcessorContext context)
        {
            return input;
        }
    }
}
