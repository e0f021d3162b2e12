using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraveTo
{
    public class Settings
    {
        /// <summary>
        /// The directory containing game content
        /// </summary>
        public String ContentDirectory;

        /// <summary>
        /// Read alongside ContentDirectory as part of the same settings record.
        /// </summary>
        public String Episode;
    }
}
