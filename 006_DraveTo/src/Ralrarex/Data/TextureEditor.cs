/*
 * Property-grid support for texture settings. TextureAlignment groups an offset, an angle and a
 * scale, which its converter shows as one line of text. TextureEditor opens a modal texture
 * browser through the static InvokeTextureBrowser hook.
 */
using System;
using DraveTo;
using Microsoft.Xna.Framework;


namespace Ralrarex.Data
{
    public class TextureAlignmentConverter : System.ComponentModel.ExpandableObjectConverter
    {

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(TextureAlignment))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only string conversion of a TextureAlignment is handled here; anything else defers
            // to the expandable base converter.
            if (destinationType == typeof(String) && value is TextureAlignment)
            {
                return ((TextureAlignment)value).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    
    [System.ComponentModel.TypeConverter(typeof(TextureAlignmentConverter))]
    public class TextureAlignment
    {
        public Vector2 Offset { get; set; }
        public float Angle { get; set; }
        public Vector2 Scale { get; set; }

        public override string ToString()
        {
            // With Offset (1,2), Angle 0.5 and Scale (1,1), this gives "{X:1 Y:2} 0.5 {X:1 Y:1}".
            return Offset.ToString() + " " + Angle.ToString() + " " + Scale.ToString();
        }

    }

    public class TextureEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Receives the current texture name and returns the chosen one.
        /// </summary>
        static public Func<string, string> InvokeTextureBrowser;

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Without an edited instance the default style is used; otherwise the grid shows a
            // button that opens a modal editor.
            if (context == null || context.Instance == null) return base.GetEditStyle(context);
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || context.Instance == null || provider == null) return value;
            // The value must be a string or null, and null is treated as empty.
            string Val = (string)value;

            if (Val == null) Val = "";

            string New = Val;

            // If no browser hook is set, the value comes back unchanged, except that null comes
            // back as an empty string.
            if (InvokeTextureBrowser != null)
                New = InvokeTextureBrowser(Val);

            return New;
        }

    }
}
