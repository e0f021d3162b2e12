/*
 * Holds the asset entries a manifest lists and the categories an entry can take.
 */
using System.Collections.Generic;

namespace ContentManifestExtensions
{
    public class Manifest
    {
        public List<Entry> Entries = new List<Entry>();
    }

    public enum ContentType : int
    {
        Unknown,
        Texture,
        Map,
        XML,
        Conversation
    }
}
