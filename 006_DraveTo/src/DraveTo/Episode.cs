/*
 * Describes a loadable module, either an episode or an asset, by its name, start map and
 * dependency names, and declares exception types for load failures. Manifest is kept out of
 * content serialization and can be set only inside this assembly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using ContentManifestExtensions;


namespace DraveTo
{
    public class Episode
    {
        public enum ModuleType
        {
            Episode,
            Asset
        };

        public ModuleType Type { get; set; }

        public string Name { get; set; }
        public string StartMap { get; set; }
        public List<String> Dependencies = new List<string>();


        [ContentSerializerIgnore()]
        public Manifest Manifest { get; internal set; }
    }

    public class EpisodeException : ContentLoadException {}
    public class EpisodeNotFoundException : EpisodeException { }
    public class ManifestNotFoundException : EpisodeException { }
}
