using System;

namespace ContentManifestExtensions
{
    /// <summary>
    /// One listed asset: its kind and its path-like name.
    /// </summary>
    public class Entry
    {
        private ContentType _Type;

        /// <summary>
        /// Gets or sets the content type.
        /// </summary>
        public ContentType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _Name;

        /// <summary>
        /// Gets or sets the name of this asset.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
