// Stand-in for the XNA Framework content pipeline: the built-in importers that content projects
// name (images, intermediate XML, font descriptions).
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    /// <summary>
    /// Images stay as undecoded file bytes and fonts keep only FontName and Size, whereas XNA's
    /// TextureImporter decodes the bitmap and its FontDescriptionImporter also reads spacing, style
    /// and character regions.
    /// </summary>
    [ContentImporter(".png", ".bmp", ".gif", ".jpg", ".jpeg", DefaultProcessor = "TextureProcessor")]
    public class TextureImporter : ContentImporter<TextureContent>
    {
        public override TextureContent Import(string filename, ContentImporterContext context)
        {
            TextureContent texture = new TextureContent();
            texture.FileBytes = File.ReadAllBytes(filename);
            return texture;
        }
    }

    [ContentImporter(".xml", DefaultProcessor = "PassThroughProcessor")]
    public class XmlImporter : ContentImporter<object>
    {
        public override object Import(string filename, ContentImporterContext context)
        {
            using (XmlReader reader = XmlReader.Create(filename))
            {
                return IntermediateSerializer.Deserialize<object>(reader, filename);
            }
        }
    }

    [ContentImporter(".spritefont", DefaultProcessor = "FontDescriptionProcessor")]
    public class FontDescriptionImporter : ContentImporter<FontDescription>
    {
        public override FontDescription Import(string filename, ContentImporterContext context)
        {
            XDocument document = XDocument.Load(filename);
            FontDescription font = new FontDescription();
            font.FontName = (string)document.Descendants("FontName").First();
            font.Size = (float)document.Descendants("Size").First();
            return font;
        }
    }
}
