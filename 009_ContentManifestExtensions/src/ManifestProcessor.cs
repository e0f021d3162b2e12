/*
 * Builds a Manifest by reading the single content project that sits beside the .manifest file
 * rather than the file's own contents. Each compiled item becomes an entry named by its folder
 * plus asset name and typed from its importer and processor. Items copied to the output directory
 * are added as Unknown entries. The list is then written back over the .manifest file, one line
 * per entry, and the same Manifest is returned as the processor's output.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ContentManifestExtensions
{
    /// <summary>
    /// This class will be instantiated by the XNA Framework Content Pipeline
    /// to apply custom processing to content data, converting an object of
    /// type TInput to TOutput. The input and output types may be the same if
    /// the processor wishes to alter data without changing its type.
    ///
    /// This should be part of a Content Pipeline Extension Library project.
    /// </summary>
    [ContentProcessor(DisplayName = "Manifest Processor")]
    public class ManifestProcessor : ContentProcessor<string, Manifest>
    {
        public override Manifest Process(string input, ContentProcessorContext context)
        {
            // The content project is looked for in the manifest's own folder.
            string contentRoot = Path.GetDirectoryName(input);
            string[] contentProjFiles = Directory.GetFiles(contentRoot, "*.contentproj");
            
            // Zero or several .contentproj files in the folder both stop the build.
            if (contentProjFiles.Length != 1)
                throw new InvalidOperationException("Could not locate content project.");
            
            // Registers the project as a dependency so the manifest is rebuilt when the project
            // changes.
            context.AddDependency(contentProjFiles[0]);

            Manifest manifest = new Manifest();
            XDocument xdoc = XDocument.Load(contentProjFiles[0]);
            // Project elements are namespace-qualified, so every later lookup prefixes names with
            // the root's declared namespace.
            XNamespace xmlns = xdoc.Root.Attribute("xmlns").Value;
            // First() throws if the project has no ContentRootDirectory element.
            string xcontentRoot = xdoc.Descendants(xmlns+"ContentRootDirectory").First().Value;
            var compiledContent = xdoc.Descendants(xmlns+"Compile");
            
            foreach (var item in compiledContent)
            {
                string name = item.Attribute("Include").Value;
                string assetName = item.Descendants(xmlns + "Name").First().Value;

                // Skips the manifest's own Compile item so it never lists itself.
                if (name.EndsWith(".manifest"))
                    continue;
                
                string entryName = null;
                // Keeps the item's folder but swaps the file name for the asset name: Include
                // "Maps\Town.xml" with Name "Town" gives Path.Combine("Maps", "Town").
                if (name.Contains('\\')) 
                {
                    string directories = name.Substring(0, name.LastIndexOf("\\"));
                    entryName = Path.Combine(directories, assetName);
                }
                else
                {
                    entryName = assetName;
                }

                Entry e = new Entry();
                e.Name = entryName;
                e.Type = ContentType.Unknown;
                
                // Every Compile item needs Importer, Include and Name, or First() or Value throws;
                // importers not matched below leave the type Unknown.
                string importer = item.Descendants(xmlns + "Importer").First().Value;

                if (importer == "TextureImporter")
                    e.Type = ContentType.Texture;
                else if (importer == "XmlImporter")
                {
                    // XmlImporter items split on processor: MapProcessor gives Map, anything else
                    // gives XML.
                    string processor = item.Descendants(xmlns + "Processor").First().Value;
                    if (processor == "MapProcessor")
                        e.Type = ContentType.Map;
                    else
                        e.Type = ContentType.XML;
                }
                else if (importer == "ConversationImporter")
                    e.Type = ContentType.Conversation;

                manifest.Entries.Add(e);
            }

            // Selects any element under an ItemGroup whose first CopyToOutputDirectory value is
            // not "None", naming it by its Include path under the content root; the query runs
            // only when enumerated below.
            var nonContent = xdoc.Descendants(xmlns + "ItemGroup").Descendants().Where(node =>
                    node.Descendants(xmlns + "CopyToOutputDirectory").Count<XElement>() > 0 &&
                    node.Descendants(xmlns + "CopyToOutputDirectory").First<XElement>().Value != "None"
                ).Select((node) => Path.Combine(xcontentRoot, node.Attribute("Include").Value));

            foreach (var nc in nonContent)
                manifest.Entries.Add(new Entry() { Type = ContentType.Unknown, Name = nc });

            // FileMode.Create truncates the .manifest file, so its previous text is replaced by
            // this list.
            using (FileStream fstream = new FileStream(input, FileMode.Create, FileAccess.Write))
            using (StreamWriter writer = new StreamWriter(fstream))
            {
                foreach (Entry e in manifest.Entries)
                {
                    // Each line is the enum name, a space, then the entry name, for example
                    // "Texture Maps\Town".
                    writer.WriteLine(e.Type.ToString() + " " + e.Name);
                }
            }

            return manifest;
        }
    }
}
