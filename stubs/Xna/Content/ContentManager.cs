// Stand-in for the XNA Framework (content): loads what the content build wrote to
// <root directory>/<name>.xnb and keeps each asset by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private Dictionary<string, object> loadedAssets = new Dictionary<string, object>();
        private string rootDirectory;

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        /// <summary>
        /// A texture is the image file's bytes (its size is read from the header), a font only has
        /// to exist, anything else is intermediate XML.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (loadedAssets.TryGetValue(assetName, out asset))
            {
                return (T)asset;
            }

            string fileName = Path.Combine(rootDirectory, assetName + ".xnb");
            if (!File.Exists(fileName))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            }

            if (typeof(T) == typeof(Texture2D))
            {
                asset = ReadTexture(assetName, File.ReadAllBytes(fileName));
            }
            else if (typeof(T) == typeof(SpriteFont))
            {
                asset = new SpriteFont();
            }
            else
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    asset = IntermediateSerializer.Deserialize<T>(reader, fileName);
                }
            }

            loadedAssets[assetName] = asset;
            return (T)asset;
        }

        /// <summary>
        /// Drops the loaded assets; a later Load reads the file again.
        /// </summary>
        public virtual void Unload()
        {
            loadedAssets.Clear();
        }

        /// <summary>
        /// Reads the width and height from a PNG, BMP, GIF or JPEG header.
        /// </summary>
        private static Texture2D ReadTexture(string assetName, byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new Texture2D(null, BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            }
            if (data.Length >= 26 && data[0] == 'B' && data[1] == 'M')
            {
                return new Texture2D(null, BitConverter.ToInt32(data, 18), Math.Abs(BitConverter.ToInt32(data, 22)));
            }
            if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                return new Texture2D(null, data[6] | (data[7] << 8), data[8] | (data[9] << 8));
            }
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xD8)
            {
                // Segments follow the start marker; a start-of-frame segment (C0-CF but C4, C8,
                // CC) holds the height and then the width.
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return new Texture2D(null, BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                    }
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            throw new ContentLoadException("Error loading \"" + assetName + "\". Not a PNG, BMP, GIF or JPEG image.");
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}
