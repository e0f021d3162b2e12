/*
 * Holds the map editor's settings and their defaults. The constructor fills in every default
 * first, so any property marked Optional that is missing from the serialized content keeps its
 * constructor value. The Category, Description and Editor attributes only control how a
 * PropertyGrid groups and edits the values. _loadedAssemblies is runtime-only state, marked to be
 * skipped by the content serializer.
 */
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// One entry in the assemblies list, holding only a file path.
    /// </summary>
    public class AssemblyConfig
    {
        public string File
        {
            get;
            set;
        }

        // -------------------------------------------------------------------------

        public override string ToString()
        {
            // Returning the path makes lists and property grids show the file name instead of the
            // type name.
            return File;
        }
    }


    public class Config
    {
        #region File Management -> For the Config Editor
        /// <summary>
        /// Unlike the other properties, this one is not marked Optional, so the serializer expects
        /// it to be present.
        /// </summary>
        public List<AssemblyConfig> Assemblies
        {
            get;
            set;
        }
        #endregion
        #region Grid and Snap

        [Category("Grid and Snap")]
        [ContentSerializer(Optional = true)]
        public Vector2 GridSpacing
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Category("Grid and Snap")]
        public Vector2 GridSize
        {
            get;
            set;
        }

        [Category("Grid and Snap")]
        [ContentSerializer(Optional = true)]
        [Description("In degrees.")]
        public float RotationSnapIncrement
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Category("Grid and Snap")]
        public float ScaleSnapIncrement
        {
            get;
            set;
        }

        #endregion
        #region General Operation-Affecting Features

        /// <summary>
        /// With no Category attribute, a PropertyGrid lists this one under its default Misc group.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public float NewChunkScale
        {
            get;
            set;
        }

        [Category("Engine")]
        [ContentSerializer(Optional = true)]
        [Editor(typeof(FolderEditor), typeof(UITypeEditor))]
        public string EngineFolder
        {
            get;
            set;
        }

        [ContentSerializer(Optional = true)]
        [Category("Engine")]
        public string Executable
        {
            get;
            set;
        }

        [Category("Engine")]
        [ContentSerializer(Optional = true)]
        public string Episode
        {
            get;
            set;
        }

        [Category("Textures")]
        [ContentSerializer(Optional = true)]
        public bool UseTextureCache
        {
            get;
            set;
        }

        [Category("Textures")]
        [ContentSerializer(Optional = true)]
        public string TextureCacheLocation
        {
            get;
            set;
        }

        #endregion
        #region Max Numbers

        [ContentSerializer(Optional = true)]
        public int MaxUndoStackSize
        {
            get;
            set;
        }

        #endregion

        //--------------------------------------------------------------------------

        [ContentSerializerIgnore]
        public List<Assembly> _loadedAssemblies = new List<Assembly>();

        // ---------------------------------------------------------------------------

        public Config()
        {
            EngineFolder = "";
            Executable = "";
            Episode = "";
            UseTextureCache = false;
            // Default is a folder named RalrarexTextureCache inside the current user's
            // application-data folder.
            TextureCacheLocation = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "RalrarexTextureCache");
            Assemblies = new List<AssemblyConfig>();
            GridSpacing = new Vector2(4.0f, 4.0f);
            GridSize = new Vector2(32.0f, 32.0f);
            RotationSnapIncrement = 45.0f;
            ScaleSnapIncrement = 1.0f;
            NewChunkScale = 4.0f;
            MaxUndoStackSize = 128;
        }
    }
}
