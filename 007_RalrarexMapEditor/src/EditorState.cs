/*
 * Holds one map-editing session: the loaded map and its file path, the config, the texture lists,
 * the selection, the undo stack, the tree-view nodes and the callbacks the UI assigns. The
 * constructor reads the config from the user's application-data folder, loads the configured
 * assemblies and collects icon file names from their types. OpenMap parses a map file, resets
 * selection and undo state, rebuilds every referenced texture through the ContentBuilder, runs
 * editor initialization on the elements and rebuilds the tree. Edits go through PerformOperation
 * and UndoOperation, which keep the undo stack and the Changes flag in step. LoadingLock stays
 * above zero while construction or a load is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Data;
using DraveTo;
using DraveTo.Renderer;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Ralrarex.MapEditor.Controls;

namespace Ralrarex.MapEditor
{
    public class EditorState
    {
        /// <summary>
        /// Compiles source image files into .xnb assets under its OutputDirectory, from which
        /// Content then loads them.
        /// </summary>
        ContentBuilder Builder;

        /// <summary>
        /// Replaced by a new manager on every LoadTexturesRelative call, so it only holds textures
        /// from the latest build.
        /// </summary>
        public EpisodeContentManager Content;

        /// <summary>
        /// Called by the constructor before the config exists; Services comes from its field
        /// initializer, so it is already set here.
        /// </summary>
        internal void InitializeTextureBuildSystem()
        {
            Builder = new ContentBuilder();
            Content = new EpisodeContentManager(Services, Builder.OutputDirectory, "");
        }

        /// <summary>
        /// Takes absolute paths and turns each into a path relative to the map directory, e.g.
        /// Directory "C:\maps" and "C:\maps\tiles\grass.png" give "tiles\grass.png". A path outside
        /// Directory throws before anything is loaded.
        /// </summary>
        public void LoadTextures(string[] FileNames)
        {
            List<string> RelativeFileNames = new List<string>();
            foreach (string Filename in FileNames)
            {
                RelativeFileNames.Add(GetRelativeResourceName(Filename));
            }
            LoadTexturesRelative(RelativeFileNames);
        }


        /// <summary>
        /// Carries one file's state from the scan pass to the load pass: InCache means the texture
        /// came from the cache folder, Exists means the source file was found and queued for
        /// building.
        /// </summary>
        class LoadRecord
        {
            internal string AssetName;
            internal bool InCache;
            internal Texture2D Asset;
            internal string Filename;
            internal bool Exists;
        }
        /// <summary>
        /// Each file name gets one LoadRecord. A texture comes from the cache folder when a
        /// loadable .xnb is there; otherwise it is built from the map directory. Files found in
        /// neither place still get a slot with a null texture, so TextureTable stays index-aligned
        /// with Textures.
        /// </summary>
        public void LoadTexturesRelative(List<string> FileNames)
        {
            // Counted rather than set, so a load nested inside OpenMap still leaves it above zero
            // until the outer call ends.
            LoadingLock++;
            List<LoadRecord> RecordList = new List<LoadRecord>();
            string TempLocation = _config.TextureCacheLocation;
            ContentManager TempContent = null;
            if (_config.UseTextureCache)
            {
                // Only created when the cache is on; every later use of TempContent sits under the
                // same flag.
                TempContent = new ContentManager(Services, TempLocation);
            }
            OnConsoleOutput("Building Textures... ");
            // Drops build requests from earlier calls, so only this batch is built, and the
            // textures loaded from earlier builds, so a rebuilt name loads its new build.
            Builder.Clear();
            Content = new EpisodeContentManager(Services, Builder.OutputDirectory, "");
            int BuildCount = 0;
            foreach(string Filename in FileNames)
            {
                LoadRecord Record = new LoadRecord();
                RecordList.Add(Record);
                Record.AssetName = GetAssetName(Filename);
                Record.InCache = false;
                Record.Asset = null;
                Record.Filename = Filename;
                Record.Exists = false;
                if (_config.UseTextureCache)
                {
                    // The cached file is named after the asset, e.g. asset "tiles\grass" is looked
                    // up as TempLocation\tiles\grass.xnb, while Load takes the name without
                    // extension.
                    string FullPath = Path.Combine(TempLocation, Record.AssetName + ".xnb");
                    if (File.Exists(FullPath))
                    {
                        Record.InCache = true;
                        try
                        {
                            Record.Asset = TempContent.Load<Texture2D>(Record.AssetName);
                        }
                        catch (ContentLoadException)
                        {
                            // A cached .xnb that fails to load is treated as absent, so the source
                            // file is rebuilt below.
                            Record.Asset = null;
                            Record.InCache = false;
                        }
                    }
                }

                if (!Record.InCache)
                {
                    // When the source is missing too, Exists stays false and the record ends with
                    // a null texture.
                    string FullPath = Path.Combine(Directory, Filename);
                    if (File.Exists(FullPath))
                    {
                        Record.Exists = true;
                        Builder.AddContent(Path.Combine(Directory, Filename), Record.AssetName, null, null);
                        BuildCount++;
                    }
                }
            }
            // When every texture came from the cache, nothing is built and no "Done." line is
            // written.
            if (BuildCount > 0)
            {
                System.Text.StringBuilder Log = new System.Text.StringBuilder();
                // Build returns true on success, so the collected log is only printed when the
                // build fails.
                string BuildResult = Builder.Build(Text => Log.Append(Text)) ? null : Log.ToString();
                if (!string.IsNullOrEmpty(BuildResult))
                {
                    OnConsoleOutput(BuildResult + "\r\n");
                }
                else
                {
                    OnConsoleOutput("Done.\r\n");
                }
            }
            // Runs in the order of FileNames, so new names are appended to Textures in that order.
            foreach (LoadRecord Record in RecordList)
            {
                // Only textures built in this call are loaded here; cached ones already hold their
                // Asset and missing ones stay null.
                if(Record.Exists && !Record.InCache)
                {
                    if(_config.UseTextureCache)
                    {
                        string fullpathFrom = Path.Combine(Builder.OutputDirectory, Record.AssetName + ".xnb");
                        string fullpathTo = Path.Combine(TempLocation, Record.AssetName + ".xnb");
                        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(fullpathTo));
                        // Overwrites any older cached copy, so the next load of this name finds
                        // the fresh build at the cache path.
                        File.Copy(fullpathFrom, fullpathTo, true);
                    }
                    OnConsoleOutput("Loading " + Record.AssetName + "... ");
                    try
                    {
                        Record.Asset = Content.Load<Texture2D>(Record.AssetName);
                        OnConsoleOutput("Success \r\n");
                    }
                    catch (ContentLoadException Except)
                    {
                        OnConsoleOutput(Except.Message + "\r\n");
                        Record.Asset = null;
                    }
                }

                // A known name keeps its index and only its texture slot is replaced; new names
                // are appended to both lists together. A name given twice in one batch ends in one
                // slot, holding the second record's texture.
                if (Textures.Contains(Record.Filename))
                {
                    TextureTable[Textures.IndexOf(Record.Filename)] = Record.Asset;
                }
                else
                {
                    TextureTable.Add(Record.Asset);
                    Textures.Add(Record.Filename);
                }
            }
            LoadingLock--;
        }

        /// <summary>
        /// The primary selection; None when nothing is selected.
        /// </summary>
        internal Selection Selected = Selection.None;

        /// <summary>
        /// Extra selections beside Selected; SelectItem clears them, SelectItemEx keeps them.
        /// </summary>
        internal List<Selection> MultiSelection = new List<Selection>();

        /// <summary>
        /// Shared by every ContentManager this class creates.
        /// </summary>
        public ServiceContainer Services = new ServiceContainer();

        /// <summary>
        /// The node text is a ScriptNode's Name when it is non-empty, otherwise the element's type
        /// name. Tags store indices (TopIndex, and i for each attached element), so nodes must be
        /// rebuilt whenever an element's position in Map.Elements changes.
        /// </summary>
        internal static TreeNode BuildElementNode(MapElement Element, int TopIndex)
        {
            string Text = null;
            if (Element is ScriptNode)
            {
                Text = (Element as ScriptNode).Name;
            }
            if (string.IsNullOrEmpty(Text))
            {
                Text = Element.GetType().Name;
            }
            TreeNode RetVal = new TreeNode(Text);
            RetVal.Tag = new Selection(Element.SelectionType(), TopIndex, 0, 0);
            if (Element is EntityRecord)
            {
                EntityRecord Record = Element as EntityRecord;
                for (int i = 0; i < Record.AttachedElements.Count; i++)
                {
                    EntityElement AttachedElement = Record.AttachedElements[i];
                    TreeNode node = new TreeNode(AttachedElement.GetType().Name);
                    node.Tag = new Selection(AttachedElement.SelectionType(), TopIndex, i, 0);
                    RetVal.Nodes.Add(node);
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Replaces the node from Map.Elements[TopIndex] and keeps its expanded state, so the tree
        /// and the map must already agree at that index.
        /// </summary>
        internal void RebuildNode(int TopIndex)
        {
            bool Expanded = Tree[TopIndex].IsExpanded;
            Tree.RemoveAt(TopIndex);
            Tree.Insert(TopIndex, BuildElementNode(Map.Elements[TopIndex], TopIndex));
            if (Expanded)
            {
                Tree[TopIndex].Expand();
            }
            TreeChanged();
        }

        /// <summary>
        /// Map.Elements must already hold the new element, since the loop rebuilds later nodes from
        /// it; e.g. inserting at 2 into five nodes rebuilds nodes 3 to 5. TreeChanged fires once
        /// per rebuilt node and once more at the end.
        /// </summary>
        internal void AddNewMapElementToTree(MapElement Element, int TopIndex)
        {
            Tree.Insert(TopIndex, BuildElementNode(Element, TopIndex));
            // The later nodes are rebuilt, so their tags carry their new indices.
            for (int i = TopIndex + 1; i < Tree.Count; i++) { RebuildNode(i); }
            TreeChanged();
        }

        internal void RemoveMapElementFromTree(int TopIndex)
        {
            // The element must already be gone from Map.Elements; e.g. removing node 1 of 4 leaves
            // three nodes and rebuilds nodes 1 and 2 with their lowered indices.
            Tree.RemoveAt(TopIndex);
            for (int i = TopIndex; i < Tree.Count; i++) { RebuildNode(i); }
            TreeChanged();
        }

        /// <summary>
        /// Discards every node and creates one per map element, with indices taken from the element
        /// order.
        /// </summary>
        internal void _RebuildTree()
        {
            Tree.Clear();
            for (int i = 0; i < Map.Elements.Count; i++)
            {
                Tree.Add(BuildElementNode(Map.Elements[i], i));
            }
            TreeChanged();
        }

        /// <summary>
        /// Created on first use and reused for later help requests.
        /// </summary>
        internal HelpWindow HelpWindow;

        internal void SpawnHelpWindow(string Topic)
        {
            if(HelpWindow == null) { HelpWindow = new HelpWindow(); } 
            HelpWindow.SetEditorState(this);
            HelpWindow.SelectTopic(Topic);
            HelpWindow.Show();
            // A minimized window would not come into view through Show alone, so it is restored
            // before Activate.
            if (HelpWindow.WindowState == FormWindowState.Minimized)
            {
                HelpWindow.WindowState = FormWindowState.Normal;
            }
            HelpWindow.Activate();
        }

        /// <summary>
        /// Listeners are told of the selection before the map is redrawn.
        /// </summary>
        internal void SelectItem(Selection _select)
        {
            Selected = _select;
            MultiSelection.Clear();
            if(OnSelection != null){ OnSelection(); }
            if (OnInvalidateMap != null) { OnInvalidateMap(); }
        }

        /// <summary>
        /// Select an item without resetting the multiple selection.
        /// </summary>
        /// <param name="_select"></param>
        internal void SelectItemEx(Selection _select)
        {
            Selected = _select;
            if (OnSelection != null) { OnSelection(); }
            if (OnInvalidateMap != null) { OnInvalidateMap(); }
        }

        /// <summary>
        /// ItemPosition is the item's centre and the box is half-open: dimensions (4,2) at centre
        /// (10,10) cover x in [8,12) and y in [9,11), so (12,10) misses.
        /// </summary>
        internal bool PointInItem(Vector2 Dimensions, Vector2 ItemPosition, Vector2 Point)
        {
            ItemPosition -= Dimensions / 2; // offset position center to center.
            if (Point.X >= ItemPosition.X && Point.X < ItemPosition.X + Dimensions.X)
            {
                if (Point.Y >= ItemPosition.Y && Point.Y < ItemPosition.Y + Dimensions.Y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The undo stack; the last entry is the most recent operation.
        /// </summary>
        private List<Operation> Operations = new List<Operation>();

        /// <summary>
        /// Returns every hit in element order, not just the top one. Attached elements are tested
        /// in coordinates relative to their entity. Points of polygons, lines and splines are hit-tested
        /// only for the attached element that is currently selected, as a 1x1 box around each point.
        /// </summary>
        internal List<Selection> GetElementStack(Vector2 Position)
        {
            List<Selection> Selections = new List<Selection>();

            for (int i = 0; i < Map.Elements.Count; i ++)
            {
                MapElement Element = Map.Elements[i];
                if (Element is EntityRecord)
                {
                    // The entity body is tested at its absolute position with its own dimensions.
                    if (PointInItem(Element.GetDimensions(), Element.GetPosition(), Position))
                    {
                        Selections.Add(new Selection(Selection.Types.MapElement, i, 0, 0));
                    }

                    EntityRecord Record = Element as EntityRecord;
                    // Attached elements store positions relative to their entity, e.g. entity at
                    // (100,50) and click at (110,55) tests (10,5).
                    Vector2 RelativePosition = Position - Record.Position;
                    for (int j = 0; j < Record.AttachedElements.Count; j ++)
                    {
                        if (Record.AttachedElements[j].PointInside(RelativePosition))
                        {
                            Selections.Add(new Selection(Record.AttachedElements[j].SelectionType(), i, j, 0));
                        }
                        // Vertices are only hit-tested for the attached element that is selected,
                        // or whose vertex is selected.
                        if ((Selected.Type == Selection.Types.EntityElement || Selected.Type == Selection.Types.Vertex) && Selected.TopIndex == i && Selected.MiddleIndex == j)
                        {
                            HasVerticies Vertices = Record.AttachedElements[j] as HasVerticies;
                            if (Vertices != null)
                            {
                                for (int k = 0; k < Vertices.Count; k++)
                                {
                                    if (PointInItem(new Vector2(1, 1), Vertices[k].Position, RelativePosition))
                                    {
                                        Selections.Add(new Selection(Selection.Types.Vertex, i, j, k));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (Element is Dynamic)
                {
                    Dynamic Dyn = Element as Dynamic;
                    if (PointInItem(Element.GetDimensions(), Element.GetPosition(), Position))
                    {
                        Selections.Add(new Selection(Selection.Types.MapElement, i, 0, 0));
                    }
                    // Anchors are tested in map coordinates, as a 1x1 box centred on each anchor.
                    for (int j = 0; j < Dyn.Anchors.Count; j++)
                    {
                        if (PointInItem(new Vector2(1,1), Dyn.Anchors[j].Position, Position))
                        {
                            Selections.Add(new Selection(Selection.Types.Anchor, i, j, 0));
                        }
                    }
                }
                else if (Element is ScriptNode)
                {
                    // Elements that are neither entities, dynamics nor script nodes never produce
                    // a hit.
                    if (PointInItem(Element.GetDimensions(), Element.GetPosition(), Position))
                    {
                        Selections.Add(new Selection(Element.SelectionType(), i, 0, 0));
                    }
                }
            }

            return Selections;
        }

        /// <summary>
        /// Only operations that return AddToUndoStack are recorded and mark the map changed. Once the stack is
        /// over MaxUndoStackSize, the oldest entry is dropped, so it can no longer be undone. The
        /// map is redrawn whatever the result.
        /// </summary>
        internal void PerformOperation(Operation operation)
        {
            // Do runs before anything is recorded; any other return code leaves the stack and
            // Changes untouched.
            if (operation.Do(this) == Operation.ReturnCode.AddToUndoStack)
            {
                Changes = true; // The state of the map has changed
                Operations.Add(operation);
                // Get rid of an element if the UndoStack is too big
                if (Operations.Count > _config.MaxUndoStackSize)
                {
                    // With MaxUndoStackSize 50, adding the 51st entry drops the oldest, so only
                    // the last 50 can be undone.
                    Operations.RemoveAt(0);
                }
                if (OnOperationStackChange != null) { OnOperationStackChange(Operations); }
            }
            // Called without a null check, so OnInvalidateMap must be assigned before any
            // operation runs.
            OnInvalidateMap();
        }

        /// <summary>
        /// Undoes and pops the newest operation; Changes becomes true even when that returns the
        /// map to its saved state. An empty stack only triggers a redraw.
        /// </summary>
        internal void UndoOperation()
        {
            if (Operations.Count > 0)
            {
                Changes = true;
                Operations[Operations.Count - 1].Undo(this);
                Operations.RemoveAt(Operations.Count - 1);
                if (OnOperationStackChange != null) { OnOperationStackChange(Operations); }
            }
            OnInvalidateMap();
        }

        /// <summary>
        /// Leaves Changes as it is.
        /// </summary>
        internal void ClearUndoList()
        {
            Operations.Clear();
            if (OnOperationStackChange != null) { OnOperationStackChange(Operations); } // For GUI update
        }

        /// <summary>
        /// The full map path; Directory is its folder and the root that all texture paths are
        /// relative to.
        /// </summary>
        private string _FileName;
        public string FileName { get { return _FileName; } }

        private string _Directory;
        public string Directory { get { return _Directory; } }

        /// <summary>
        /// False for a new untitled map, for which SaveMap throws, so the first save must go
        /// through SaveMapAs.
        /// </summary>
        public bool FileSet { get; private set; }

        private void SetFile(string FileName)
        {
            _FileName = FileName;
            _Directory = Path.GetDirectoryName(FileName);
        }

        /// <summary>
        /// Rounds each axis to the nearest multiple: spacing 16 turns (23,41) into (16,48).
        /// Math.Round rounds halves to even, so (40,8) becomes (32,0).
        /// </summary>
        public Vector2 SnapToGrid(Vector2 V)
        {
            V /= _config.GridSpacing;
            V.X = (float)System.Math.Round(V.X);
            V.Y = (float)System.Math.Round(V.Y);
            V *= _config.GridSpacing;
            return V;
        }

        /// <summary>
        /// Cuts at the first dot: "tiles\grass.png" gives "tiles\grass" and "grass.*" gives
        /// "grass". A name with no dot makes Substring throw.
        /// </summary>
        public static string GetAssetName(string FileName)
        {
            return FileName.Substring(0, FileName.IndexOf('.'));
        }

        /// <summary>
        /// The prefix compare is case-sensitive; one extra character, the separator, is stripped
        /// after Directory.
        /// </summary>
        public string GetRelativeResourceName(string FileName)
        {
            if (FileName.Substring(0, Directory.Length) != Directory)
            {
                throw new InvalidProgramException("Resources must be in subdir.");
            }
            return FileName.Substring(Directory.Length + 1);
        }

        /// <summary>
        /// Maps indicies to textures in NON-RELATIVE notation.
        /// </summary>
        public List<Texture2D> TextureTable = new List<Texture2D>();

        /// <summary>
        /// The texture file names, relative to the map directory, index-aligned with TextureTable.
        /// </summary>
        public List<string> Textures = new List<string>();

        /// <summary>
        /// The loaded texture whose asset name (file name without extension) is Name; null for
        /// other names.
        /// </summary>
        public Texture2D GetTexture(string Name)
        {
            // Linear search that returns the first match, so if "grass.png" and "grass.jpg" are
            // both listed, "grass" finds the earlier one.
            for (int i = 0; i < Textures.Count; i++)
            {
                if (GetAssetName(Textures[i]) == Name)
                {
                    return TextureTable[i];
                }
            }
            return null;
        }

        

        /// <summary>
        /// Always set by the constructor, to a default Config when the file cannot be read.
        /// </summary>
        public Config _config;

        /// <summary>
        /// Null until NewMap or OpenMap runs.
        /// </summary>
        public MapData Map;

        public MapData ClipBoard;

        /// <summary>
        /// Keys are the icon file names found on loaded types; every value is left null here.
        /// </summary>
        public Dictionary<string, Texture2D> Icons;

        public EditorState()
        {
            // Balanced by the decrement at the end of the constructor.
            LoadingLock = 1; // Editor is constructing.
            InitializeTextureBuildSystem();
            string configLocation;

            try
            {
                // Try to load the configuration file
                configLocation = PrepareConfigFile();
                XmlReader r = XmlReader.Create(configLocation);
                try { _config = IntermediateSerializer.Deserialize<Config>(r, configLocation); }
                finally { r.Close(); }
                _errorBuffer.Output("Loaded config file.");
            }
            catch (Exception Except)
            {
                _config = new Config();
                _errorBuffer.Output(Except.Message);
            }

            // These two assemblies come before the configured ones, so their types are always
            // scanned for icons.
            _config._loadedAssemblies.Add(Assembly.GetAssembly(typeof(Simulation)));
            _config._loadedAssemblies.Add(Assembly.GetAssembly(typeof(Antioch.Base.ChangeMap)));

            // Now load all of the assemblies.
            foreach (AssemblyConfig ac in _config.Assemblies)
            {
                try
                {
                    // FileInfo resolves a relative path against the current directory; a failed
                    // load is logged and skipped.
                    _config._loadedAssemblies.Add(Assembly.LoadFile(new FileInfo(ac.File).FullName));
                    _errorBuffer.Output("Loaded assembly " + ac.File);
                }
                catch (Exception Except)
                {
                    _errorBuffer.Output("Error loading assembly " + ac.File + " : " + Except.Message);
                }
            }

            // Find all of the icons
            Icons = new Dictionary<string, Texture2D>();
            foreach (Assembly Loaded_asm in _config._loadedAssemblies)
            {
                foreach (Type Loaded_type in Loaded_asm.GetTypes())
                {
                    object[] attributes = Loaded_type.GetCustomAttributes(typeof(IconAttribute), true);
                    foreach (object attribute in attributes)
                    {
                        // A file name used by several types is stored once.
                        if(attribute is IconAttribute && !Icons.ContainsKey((attribute as IconAttribute).FileName))
                        {
                            Icons.Add((attribute as IconAttribute).FileName, null);
                        }
                    }
                }
            }

            LoadingLock--;
        }

        /// <summary>
        /// Creates the ApplicationData\Ralrarex\Editor folder if it is missing, so saving the
        /// config can write there, and returns the config.txt path in it.
        /// </summary>
        private static string PrepareConfigFile()
        {
            System.IO.Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralrarex", "Editor"));
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralrarex", "Editor", "config.txt");
        }

        /// <summary>
        /// Create a new map.
        /// </summary>
        public void NewMap()
        {
            // SetFile precedes ResetState, but FileSet is cleared only afterwards, so a new map
            // always needs SaveMapAs.
            LoadingLock++;

            Map = new MapData();
            SetFile("untitled.map");
            ResetState();
            FileSet = false;
            if(OnFileSet != null) { OnFileSet(); }
            LoadingLock--;
        }

        public void OpenMap(string filename)
        {
            LoadingLock++;

            if(OnConsoleOutput != null){
                OnConsoleOutput("Load map " + filename + "\r\n");
            }
            
            /*************************
             * LOAD MAP FROM FILE.
             *************************/
            MapData TmpMap = null;

            // On any parse failure the current map, file and textures are untouched; only the lock
            // is released.
            try
            {
                XmlReader xr = XmlReader.Create(filename);
                try { TmpMap = IntermediateSerializer.Deserialize<MapData>(xr, filename); }
                finally { xr.Close(); }
            }
            catch (Exception Exc)
            {
                OnConsoleOutput(Exc.Message);
                LoadingLock--;
                return;
            }

            // The file is switched only after a successful parse, and Directory must be new before
            // texture paths are resolved against it.
            SetFile(filename);
            FileSet = true;
            if(OnFileSet != null) { OnFileSet(); }

            /*************************
             * CHANGE STATE
             *************************/
            Map = TmpMap;
            SelectedTexture = null;
            SelectItem(Selection.None);
            Operations.Clear();
            TextureTable.Clear();
            MultiSelection.Clear();
            // The elements name their textures by asset name: the file of each name under the new
            // map's folder is rebuilt, and TextureTable is refilled in step with Textures. A name
            // with no such file keeps its pattern (name.*) and gets an empty slot.
            List<string> TextureFiles = new List<string>();
            // One pattern per distinct non-empty texture name on attached elements, e.g.
            // "tiles\grass" becomes "tiles\grass.*".
            foreach (string Pattern in Map.Elements.OfType<EntityRecord>().SelectMany(E => E.AttachedElements).OfType<TexturedObject>()
                .Where(T => !string.IsNullOrEmpty(T.Texture)).Select(T => T.Texture + ".*").Distinct())
            {
                // GetFiles would throw for a pattern whose folder does not exist, so that case
                // counts as not found. When several extensions match, the first file returned
                // wins.
                string[] Found = System.IO.Directory.Exists(Path.GetDirectoryName(Path.Combine(Directory, Pattern))) ? System.IO.Directory.GetFiles(Directory, Pattern) : new string[0];
                TextureFiles.Add(Found.Length > 0 ? GetRelativeResourceName(Found[0]) : Pattern);
            }
            // Emptied just before the load so every file becomes a fresh appended entry.
            Textures.Clear();
            LoadTexturesRelative(TextureFiles);

            /*****************************
             * POST PROCESS
             *****************************/
            Map.PostProcess(null, Vector2.Zero, null);
            foreach (MapElement e in Map.Elements)
            {
                // Inherited attributes are included; each EditorInitializationAttribute runs after
                // PostProcess and after textures are loaded.
                object[] attributes = e.GetType().GetCustomAttributes(true);
                foreach (object attribute in attributes)
                {
                    if (attribute is EditorInitializationAttribute)
                    {
                        (attribute as EditorInitializationAttribute).Initialize_EditorLoad(e, new EditorStateInterface(this));
                    }
                }
            }
            // The undo stack is now empty, and the GUI is told before the tree is rebuilt.
            if (OnOperationStackChange != null) { OnOperationStackChange(Operations); }
            _RebuildTree();
            if (OnMapLoaded != null) { OnMapLoaded(); }
            LoadingLock--;
        }

        /// <summary>
        /// Clears some state, like the MS, The UO, and the TT,, and so on.
        /// </summary>
        public void ResetState()
        {
            // Map must be set first, since _RebuildTree reads Map.Elements.
            SelectedTexture = null;
            SelectItem(Selection.None);
            MultiSelection.Clear();
            Operations.Clear();
            if (OnOperationStackChange != null) { OnOperationStackChange(Operations); }
            TextureTable.Clear();
            Textures.Clear();
            _RebuildTree();
            if (OnMapLoaded != null) { OnMapLoaded(); } // For updating various controls.
        }

        public void SaveMap()
        {
            if (!FileSet)
            {
                // Untitled maps cannot be written; SaveMapAs sets a file first.
                throw new InvalidOperationException();
            }
            /***************************
             * PRE-PROCESS THE MAP
             * All of the textures need to move to relative indexes.
             * This assumes that the Map's TextureTable matches the editor's TextureTable
             ***************************/
            Map.PreProcess();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter w = XmlWriter.Create(FileName, settings);
            try { IntermediateSerializer.Serialize<MapData>(w, Map, FileName); }
            finally { w.Close(); }
            // Only cleared after serialization returns, so a failed write leaves Changes true
            // while the finally block still closes the writer.
            Changes = false;
        }

        /// <summary>
        /// Overwrites config.txt in the same XML format the constructor reads.
        /// </summary>
        public void SaveConfig()
        {
            string configLocation = PrepareConfigFile();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter w = XmlWriter.Create(configLocation, settings);
            IntermediateSerializer.Serialize<Config>(w, _config, configLocation);
            w.Close();
        }

        public void SaveMapAs(string filename)
        {
            // Switching the file also switches Directory before the write.
            SetFile(filename);
            FileSet = true;
            if(OnFileSet != null) { OnFileSet(); }
            SaveMap();
        }

        /// <summary>
        /// Converts the screen position to world coordinates; e.g. previous (10,10) and new (13,8)
        /// give MouseDelta (3,-2). Camera must be set.
        /// </summary>
        internal void CalculateMousePosition(Vector2 RawMousePos)
        {
            RawMousePos = Camera.UnProject(RawMousePos);
            MouseDelta = RawMousePos - RawMousePosition;
            RawMousePosition = RawMousePos;
        }

        /// <summary>
        /// Resolves each index level for its type; None and types without a case return null.
        /// </summary>
        public object GetSelectionObject(Selection Selection)
        {
            switch (Selection.Type)
            {
                case Selection.Types.MapElement: return Map.Elements[Selection.TopIndex];
                case Selection.Types.EntityElement: return (Map.Elements[Selection.TopIndex] as EntityRecord).AttachedElements[Selection.MiddleIndex];
                case Selection.Types.Vertex: return ((Map.Elements[Selection.TopIndex] as EntityRecord).AttachedElements[Selection.MiddleIndex] as HasVerticies)[Selection.BottomIndex];
                case Selection.Types.Anchor: return (Map.Elements[Selection.TopIndex] as Dynamic).Anchors[Selection.MiddleIndex];
            }
            return null;
        }

        /// <summary>
        /// Any non-None selection resolves to its top-level element, whatever its deeper indices.
        /// </summary>
        internal object GetTopObject(Selection Selection)
        {
            if (Selection.Type == Selection.Types.None) { return null; }
            return Map.Elements[Selection.TopIndex];
        }

        /// <summary>
        /// Both an attached element and one of its vertices resolve to the attached element;
        /// anchors and top-level selections give null.
        /// </summary>
        internal object GetMiddleObject(Selection Selection)
        {
            switch (Selection.Type)
            {
                case Selection.Types.EntityElement: 
                case Selection.Types.Vertex: return (Map.Elements[Selection.TopIndex] as EntityRecord).AttachedElements[Selection.MiddleIndex];
            }
            return null;
        }

        /// <summary>
        /// Set to null whenever a map is opened or state is reset.
        /// </summary>
        public string SelectedTexture;

        /// <summary>
        /// Prevent recursive reloads.
        /// </summary>
        public int LoadingLock;

        /// <summary>
        /// True after a recorded operation or an undo, false after a successful save.
        /// </summary>
        public bool Changes;

        /// <summary>
        /// True if the control key is being held.
        /// </summary>
        public bool CtrlHeld;

        /// <summary>
        /// Assigned by the UI; the operation and undo methods call it without a null check.
        /// </summary>
        public Action OnInvalidateMap;

        public Action OnMapLoaded;

        /// <summary>
        /// LoadTexturesRelative calls it without a null check, so it must be set before textures
        /// are loaded.
        /// </summary>
        public Action<string> OnConsoleOutput;

        public Action OnSelection;

        public Action OnFileSet;

        /// <summary>
        /// Node i mirrors Map.Elements[i]; supplied by the UI before any tree method runs.
        /// </summary>
        public TreeNodeCollection Tree;

        /// <summary>
        /// Called without a null check by every tree method.
        /// </summary>
        public Action TreeChanged;

        internal Action<List<Operation>> OnOperationStackChange;

        public DraveTo.Renderer.Camera Camera;

        /// <summary>
        /// Both are in world coordinates, set by CalculateMousePosition.
        /// </summary>
        public Vector2 RawMousePosition, MouseDelta;

        /// <summary>
        /// Collects constructor messages, since OnConsoleOutput cannot be assigned while the
        /// constructor runs.
        /// </summary>
        internal OutputBuffer _errorBuffer = new OutputBuffer();
    }

    public class OutputBuffer
    {
        /// <summary>
        /// Each message is stored with a trailing CRLF; Messages grows without limit here.
        /// </summary>
        public void Output(string message)
        {
            Messages.Add(
                message + "\r\n"
                );
        }

        internal List<string> Messages = new List<string>();
    }
}
