/*
 * Hands the .manifest file's path, not its contents, on to ManifestProcessor, which reads the
 * folder's content project itself.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using System.ComponentModel;

namespace ContentManifestExtensions
{
    /// <summary>
    /// Imports a pipeline manifest file.
    /// </summary>

    [ContentImporter(".manifest", DisplayName = "Manifest Importer", DefaultProcessor = "ManifestProcessor")]
    public class ManifestImporter : ContentImporter<string>
    {
        public override string Import(string filename, ContentImporterContext context)
        {
            // The file is never opened here; the processor later overwrites it.
            return filename;
        }
    }
}
