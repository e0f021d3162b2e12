// Stand-in for the XNA Framework (math): an 8-bit RGBA colour and the named colours callers use.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Alpha is always 255. Unlike XNA, the only constructor is private, so colours come only from
    /// the named properties, whose values match XNA's.
    /// </summary>
    public struct Color
    {
        private byte red;
        private byte green;
        private byte blue;
        private byte alpha;

        private Color(byte r, byte g, byte b)
        {
            red = r;
            green = g;
            blue = b;
            alpha = 255;
        }

        public Vector4 ToVector4()
        {
            return new Vector4(red / 255.0f, green / 255.0f, blue / 255.0f, alpha / 255.0f);
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color DarkSalmon { get { return new Color(233, 150, 122); } }
        public static Color DarkSlateBlue { get { return new Color(72, 61, 139); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color IndianRed { get { return new Color(205, 92, 92); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
    }
}
