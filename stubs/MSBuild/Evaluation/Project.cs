// Stand-in for Microsoft.Build.Evaluation: a project file's properties and items, read from its
// XML, and Build, which runs the content build on them (ContentBuild.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Build.Framework;

namespace Microsoft.Build.Evaluation
{
    /// <summary>
    /// Keeps properties and items as the XML writes them. Build hands the items to ContentBuild
    /// along with the project folder and an output folder. For a project at C:\c\p.proj with no
    /// OutputPath, that folder is C:\c\bin, or C:\c\bin\Content when ContentRootDirectory is
    /// Content.
    /// </summary>
    public class Project
    {
        private Dictionary<string, string> _properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private List<ProjectItem> _items = new List<ProjectItem>();

        public Project(XmlReader xml)
        {
            // Only PropertyGroup and ItemGroup children are read. Unlike MSBuild, this ignores
            // Condition attributes and Import elements and does no $(...) or wildcard expansion,
            // so values stay exactly as written.
            foreach (XElement group in XElement.Load(xml).Elements())
            {
                if (group.Name.LocalName == "PropertyGroup")
                {
                    foreach (XElement property in group.Elements())
                        _properties[property.Name.LocalName] = property.Value;
                }
                else if (group.Name.LocalName == "ItemGroup")
                {
                    foreach (XElement element in group.Elements())
                    {
                        ProjectItem item = AddItem(element.Name.LocalName, (string)element.Attribute("Include"))[0];
                        foreach (XElement metadata in element.Elements())
                            item.SetMetadataValue(metadata.Name.LocalName, metadata.Value);
                    }
                }
            }
        }

        public string FullPath { get; set; }

        public void SetProperty(string name, string value)
        {
            _properties[name] = value;
        }

        internal string GetProperty(string name)
        {
            string value;
            _properties.TryGetValue(name, out value);
            return value;
        }

        public IList<ProjectItem> AddItem(string itemType, string unevaluatedInclude)
        {
            ProjectItem item = new ProjectItem(itemType, unevaluatedInclude);
            _items.Add(item);
            return new List<ProjectItem> { item };
        }

        /// <summary>
        /// A copy, so that the items can be removed while it is enumerated.
        /// </summary>
        public ICollection<ProjectItem> GetItems(string itemType)
        {
            return _items.FindAll(item => item.ItemType == itemType);
        }

        public void RemoveItems(IEnumerable<ProjectItem> items)
        {
            foreach (ProjectItem item in items)
                _items.Remove(item);
        }

        public bool Build(ILogger logger)
        {
            string outputFolder = Path.Combine(Path.GetDirectoryName(FullPath), GetProperty("OutputPath") ?? "bin");
            if (GetProperty("ContentRootDirectory") != null)
                outputFolder = Path.Combine(outputFolder, GetProperty("ContentRootDirectory"));
            return new ContentBuild(Path.GetDirectoryName(FullPath), outputFolder, logger).Run(_items);
        }
    }

    public class ProjectItem
    {
        private Dictionary<string, string> _metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal readonly string ItemType;
        internal readonly string Include;

        internal ProjectItem(string itemType, string include)
        {
            ItemType = itemType;
            Include = include;
        }

        public void SetMetadataValue(string name, string unevaluatedValue)
        {
            _metadata[name] = unevaluatedValue;
        }

        internal string GetMetadata(string name)
        {
            string value;
            _metadata.TryGetValue(name, out value);
            return value;
        }
    }
}
