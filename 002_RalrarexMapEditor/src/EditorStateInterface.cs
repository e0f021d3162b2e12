using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Ralrarex.Data;
using DraveTo;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// Gives the engine access to the editor's working directory and map loading.
    /// </summary>
    class EditorStateInterface : DraveTo.EditorStateInterface
    {
        private EditorState ES;

        internal EditorStateInterface(EditorState _es)
        {
            this.ES = _es;
        }

        public string WorkingDirectory()
        {
            return ES.Directory;
        }

        /// <summary>
        /// Read map data
        /// </summary>
        /// <param name="MapName">Path of the map file to read</param>
        /// <returns>MapData</returns>
        public MapData ReadMap(string MapName)
        {
            XmlReader reader = XmlReader.Create(MapName);
            // The file is read as XNA intermediate XML into MapData, using the path as the
            // reference for resolving relative paths.
            MapData Map;
            try { Map = IntermediateSerializer.Deserialize<MapData>(reader, MapName); }
            // If deserialization throws, the reader is still closed here.
            finally { reader.Close(); }
            return Map;
        }
    }
}
