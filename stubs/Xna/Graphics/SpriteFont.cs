// Stand-in for the XNA Framework (graphics): a placeholder font of fixed-size glyph cells.
namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        private const int GlyphWidth = 8;

        internal SpriteFont()
        {
            LineSpacing = 16;
        }

        public int LineSpacing { get; private set; }

        /// <summary>
        /// Width of the longest line times the glyph width; height of the lines times LineSpacing.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = System.Math.Max(longest, line.TrimEnd('\r').Length);
            }
            return new Vector2(longest * GlyphWidth, lines.Length * LineSpacing);
        }
    }
}
