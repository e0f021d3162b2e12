// Stand-in for the content build that Microsoft.Build runs on a content project: each Compile
// item goes through its importer and processor and is written as <output>/<folder>/<Name>.xnb; items
// with CopyToOutputDirectory other than None are copied there under their Include path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Build.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;

namespace Microsoft.Build.Evaluation
{
    /// <summary>
    /// Run sorts the items so every Reference comes first (OrderBy on a bool puts false first and
    /// keeps the rest in order), which fills _assemblies before any Compile item looks up types.
    /// BuildItem picks an importer by the Importer metadata or, failing that, by file extension,
    /// then a processor by the Processor metadata or the importer's default. FindType takes the
    /// first non-abstract match from the references, then from the pipeline assembly. An exception
    /// from any item marks the run failed, but the loop goes on.
    /// </summary>
    internal class ContentBuild
    {
        private string _projectFolder;
        private string _outputFolder;
        private ILogger _logger;

        /// <summary>
        /// Searched in order for importers and processors: the project's references, then the
        /// built-ins.
        /// </summary>
        private List<Assembly> _assemblies = new List<Assembly>();

        public ContentBuild(string projectFolder, string outputFolder, ILogger logger)
        {
            _projectFolder = projectFolder;
            _outputFolder = outputFolder;
            _logger = logger;
        }

        /// <summary>
        /// References are loaded before any item is built; a failed item is logged and the others
        /// still build.
        /// </summary>
        public bool Run(IEnumerable<ProjectItem> items)
        {
            bool succeeded = true;
            foreach (ProjectItem item in items.OrderBy(item => item.ItemType != "Reference"))
            {
                try
                {
                    if (item.ItemType == "Reference")
                        _assemblies.Add(LoadReference(item));
                    if (item.ItemType == "Compile")
                        BuildItem(item);
                    string copy = item.GetMetadata("CopyToOutputDirectory");
                    if (copy != null && copy != "None")
                        CopyItem(item);
                }
                catch (Exception e)
                {
                    _logger.LogError(item.Include + " : error : " + e.Message);
                    succeeded = false;
                }
            }
            _logger.LogMessage(succeeded ? "Build succeeded." : "Build FAILED.");
            return succeeded;
        }

        private Assembly LoadReference(ProjectItem item)
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == item.Include);
            if (loaded != null)
                return loaded;
            return Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Include + ".dll"));
        }

        private void BuildItem(ProjectItem item)
        {
            string source = SourcePath(item.Include);
            string importerName = item.GetMetadata("Importer");
            string extension = Path.GetExtension(source);
            Type importerType = importerName != null
                ? FindType(typeof(IContentImporter), type => IsNamed(type, importerName), "importer " + importerName)
                : FindType(typeof(IContentImporter), type => ImporterAttribute(type) != null
                    && ImporterAttribute(type).FileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase), "importer for " + extension);
            string processorName = item.GetMetadata("Processor")
                ?? (ImporterAttribute(importerType) == null ? null : ImporterAttribute(importerType).DefaultProcessor);
            Type processorType = FindType(typeof(IContentProcessor), type => IsNamed(type, processorName), "processor " + processorName);

            IContentImporter importer = (IContentImporter)Activator.CreateInstance(importerType);
            IContentProcessor processor = (IContentProcessor)Activator.CreateInstance(processorType);
            object content = processor.Process(importer.Import(source, new ContentImporterContext()), new ContentProcessorContext());

            // The asset keeps the item's folder (its Link's, if it has one) with Name as file name.
            string local = LocalPath(item.GetMetadata("Link") ?? item.Include);
            string folder = Path.IsPathRooted(local) ? "" : Path.GetDirectoryName(local);
            string target = Path.Combine(Path.Combine(_outputFolder, folder), item.GetMetadata("Name") + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // A texture is written as its image file's bytes; anything else as intermediate XML.
            TextureContent texture = content as TextureContent;
            // This stub writes a texture's source image bytes, and anything else as intermediate
            // XML, under the .xnb name, unlike XNA, whose content build compiles assets to binary
            // XNB.
            if (texture != null)
            {
                File.WriteAllBytes(target, texture.FileBytes);
            }
            else
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(target, settings))
                {
                    IntermediateSerializer.Serialize(writer, content, target);
                }
            }
            _logger.LogMessage(item.Include + " -> " + target + " (" + importerType.Name + ", " + processorType.Name + ")");
        }

        private void CopyItem(ProjectItem item)
        {
            string target = Path.Combine(_outputFolder, LocalPath(item.Include));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(SourcePath(item.Include), target, true);
            _logger.LogMessage(item.Include + " -> " + target + " (copied)");
        }

        /// <summary>
        /// A backslash in a project's path is a folder separator.
        /// </summary>
        private static string LocalPath(string include)
        {
            return include.Replace('\\', Path.DirectorySeparatorChar);
        }

        private string SourcePath(string include)
        {
            return Path.Combine(_projectFolder, LocalPath(include));
        }

        private Type FindType(Type kind, Func<Type, bool> fits, string description)
        {
            foreach (Assembly assembly in _assemblies.Concat(new Assembly[] { typeof(IContentImporter).Assembly }))
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (kind.IsAssignableFrom(type) && !type.IsAbstract && fits(type))
                        return type;
                }
            }
            throw new InvalidOperationException("Cannot find the " + description + ".");
        }

        /// <summary>
        /// A name given in a project matches a type's name or display name.
        /// </summary>
        private static bool IsNamed(Type type, string name)
        {
            ContentImporterAttribute importer = ImporterAttribute(type);
            ContentProcessorAttribute processor = (ContentProcessorAttribute)Attribute.GetCustomAttribute(type, typeof(ContentProcessorAttribute));
            string displayName = importer != null ? importer.DisplayName : processor != null ? processor.DisplayName : null;
            return name != null && (type.Name == name || displayName == name);
        }

        private static ContentImporterAttribute ImporterAttribute(Type type)
        {
            return (ContentImporterAttribute)Attribute.GetCustomAttribute(type, typeof(ContentImporterAttribute));
        }
    }
}
