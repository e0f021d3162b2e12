// Stand-in for the XNA Framework content pipeline: the importer base class, its attribute and
// context. An importer reads a source file into an object for a processor.
using System;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public interface IContentImporter
    {
        object Import(string filename, ContentImporterContext context);
    }

    public abstract class ContentImporter<T> : IContentImporter
    {
        public abstract T Import(string filename, ContentImporterContext context);

        object IContentImporter.Import(string filename, ContentImporterContext context)
        {
            return Import(filename, context);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentImporterAttribute : Attribute
    {
        public ContentImporterAttribute(params string[] fileExtensions)
        {
            FileExtensions = fileExtensions;
        }

        public string[] FileExtensions { get; private set; }

        public string DisplayName { get; set; }

        public string DefaultProcessor { get; set; }
    }

    public class ContentImporterContext
    {
    }
}
