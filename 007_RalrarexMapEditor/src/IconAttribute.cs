using System;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// Names the icon file of a map element type; EditorState collects the names of the loaded
    /// assemblies' types.
    /// </summary>
    public class IconAttribute : Attribute
    {
        public string FileName;
    }
}
