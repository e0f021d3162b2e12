// Stand-in for the XNA Framework (design): lets a property grid show and edit a Vector2 or a
// Vector4 as its components, e.g. "1, 2".
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Text split on the culture's list separator gives a Vector2 for two numbers and a Vector4 for
    /// four, whatever the target type, so "1, 2" becomes (1, 2). Any other count throws
    /// FormatException.
    /// </summary>
    public class VectorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            culture = culture ?? CultureInfo.CurrentCulture;
            float[] c = text.Split(culture.TextInfo.ListSeparator[0]).Select(s => float.Parse(s, culture)).ToArray();
            if (c.Length == 2)
                return new Vector2(c[0], c[1]);
            if (c.Length == 4)
                return new Vector4(c[0], c[1], c[2], c[3]);
            throw new FormatException("Give 2 or 4 numbers.");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);
            culture = culture ?? CultureInfo.CurrentCulture;
            float[] c = value is Vector2 ? new[] { ((Vector2)value).X, ((Vector2)value).Y }
                : new[] { ((Vector4)value).X, ((Vector4)value).Y, ((Vector4)value).Z, ((Vector4)value).W };
            return string.Join(culture.TextInfo.ListSeparator + " ", c.Select(f => f.ToString(culture)).ToArray());
        }
    }
}
