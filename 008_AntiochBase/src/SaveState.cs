/*
 * Defines what a save holds: a SaveableState with the map and node to restart from, the player's
 * health and a dictionary of named integer variables. The dictionary subclass implements
 * IXmlSerializable so that XmlSerializer writes each entry as an item element containing key and
 * value elements, each produced by a serializer for its own type. The copy constructor and
 * CopyFrom build a new dictionary, so changing the copy's Variables does not change the source's.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;

namespace Antioch.Base
{
    [System.Xml.Serialization.XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, System.Xml.Serialization.IXmlSerializable
    {
        public SerializableDictionary() : base() { }
        /// <summary>
        /// Copies the entries one by one with Add; iterating a null Other throws.
        /// </summary>
        public SerializableDictionary(SerializableDictionary<TKey,TValue> Other) : base()
        {
            foreach (var kvp in Other)
                Add(kvp.Key, kvp.Value);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            var keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
            var valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

            // IsEmptyElement must be read before Read moves past the start tag; a self-closing
            // element has no end tag to consume, so the method returns straight after.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Reads item elements until the dictionary's end tag; MoveToContent skips whitespace
            // between items so that the NodeType test sees the next element or the end tag.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws on a key that is already present, including one that was in the
                // dictionary before reading started.
                this.Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
            var valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

            // Writes only the items; the caller writes the enclosing element, as IXmlSerializable
            // requires.
            foreach (TKey key in Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }

    public class SaveableState
    {
        /// <summary>
        /// Defaults for a fresh game: the MainMenu map, the SpawnPlayer node, and 100 out of 100
        /// health.
        /// </summary>
        public string MapName = "MainMenu";
        public string NodeToFire = "SpawnPlayer";
        public int PlayerHealth = 100;
        public int MaxPlayerHealth = 100;

        public SerializableDictionary<string, int> Variables = new SerializableDictionary<string, int>();

        public SaveableState()
        {
        }

        public SaveableState(SaveableState Other)
        {
            CopyFrom(Other);
        }

        public void CopyFrom(SaveableState Other)
        {
            MapName = Other.MapName;
            NodeToFire = Other.NodeToFire;
            PlayerHealth = Other.PlayerHealth;
            MaxPlayerHealth = Other.MaxPlayerHealth;
            Variables = new SerializableDictionary<string, int>(Other.Variables);
        }
    }
}
