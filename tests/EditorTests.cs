/*
 * Runs the map editor in-process without a message loop: each test builds an EditorState and a
 * DockingWindow, binds them, creates a new map, then reads panels back out of the window's control
 * tree. XDG_CONFIG_HOME points at a fresh temporary folder for each test instance, so config reads
 * and writes land there. The constructor sets that variable and Dispose restores it. The variable
 * and the current directory are process-wide, so the class sits in the "Editor" collection, whose
 * classes xUnit runs one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Ralrarex.MapEditor;
using Ralrarex.MapEditor.Controls;
using Ralrarex.MapEditor.Operations;
using Xunit;

// The editor as 007 Program.cs starts it, without Application.Run: EditorState, the main window
// with its panels, NewMap. The config lives under a temporary application-data folder.
[Collection("Editor")]
public class EditorTests : IDisposable
{
    readonly string appData = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Saved before the constructor changes it. It is null when the variable was unset, and setting
    /// null back in Dispose removes the variable again.
    /// </summary>
    readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public EditorTests()
    {
        // Mono's ApplicationData: the config is <it>/Ralrarex/Editor/config.txt.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory); // default_contentproj.xml
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
        // The folder only exists if a test saved config, and the deletion is recursive.
        if (Directory.Exists(appData)) Directory.Delete(appData, true);
    }

    /// <summary>
    /// Depth-first walk that yields each child and then all of its descendants. The starting
    /// control itself is not included.
    /// </summary>
    internal static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

    /// <summary>
    /// Single throws on zero or several matches, so every Find also asserts that exactly one
    /// control of that type exists.
    /// </summary>
    static T Find<T>(Control c) where T : Control { return All(c).OfType<T>().Single(); }

    EditorState es;
    DockingWindow window;

    void Start()
    {
        es = new EditorState();
        window = new DockingWindow();
        window.SetEditorState(es);
        es.NewMap();
    }

    [Fact]
    public void StartShowsSixPanelsAndLogsMissingConfig()
    {
        Start();

        Assert.Equal("untitled.map - Ralrarex Map Editor", window.Text);
        MainDockingControl main = Find<MainDockingControl>(window);
        // No assertion is needed here: Find fails the test unless exactly one map view sits inside
        // the main control.
        Find<MapRenderControl>(main);
        Assert.Subset(new HashSet<string>(All(main).OfType<Button>().Select(b => b.Text)),
            new HashSet<string> { "Output", "Config", "Entities", "Undo Stack", "Properties", "Build" });
        // No config file: the reason in the Output panel.
        Assert.Contains("config.txt", Find<OutputControl>(main).Log.Text);
        es.OnConsoleOutput("later\r\n");
        Assert.EndsWith("later\r\n", Find<OutputControl>(main).Log.Text);
    }

    [Fact]
    public void ConfigIsSavedAndReadBackAndEditedInItsPanel()
    {
        Start();
        // Same checks reference identity, so the config panel's grid edits the live config object
        // rather than a copy.
        Assert.Same(es._config, Find<PropertyGrid>(Find<ConfigEditor>(window)).SelectedObject);
        es._config.GridSpacing = new Vector2(8, 2);
        es._config.UseTextureCache = true;
        es.SaveConfig();

        // Nothing is called after construction, so the new state must read config.txt from the
        // same folder in its constructor.
        EditorState next = new EditorState();
        Assert.Equal(new Vector2(8, 2), next._config.GridSpacing);
        Assert.True(next._config.UseTextureCache);
        Assert.Contains("Loaded config file.\r\n", next._errorBuffer.Messages);
    }

    [Fact]
    public void PanelsFollowTheMapTheUndoStackAndTheSelection()
    {
        Start();
        TreeView tree = Find<EntityList>(window).TreeView;
        ListBox stack = Find<OperationList>(window).List;
        PropertyGrid grid = Find<Properties>(window).Grid;

        es.PerformOperation(new NewMapElement(typeof(EntityRecord), new Vector2(3, 4)));
        Assert.Equal("EntityRecord", tree.Nodes.Cast<TreeNode>().Single().Text);
        Assert.Equal(new object[] { "NewMapElement" }, stack.Items.Cast<object>());
        Assert.Same(es.Map.Elements[0], grid.SelectedObject);

        es.SelectItem(Selection.None);
        Assert.Null(grid.SelectedObject);
        // OnNodeMouseClick is protected, so reflection raises it directly. The arguments stand for
        // a single left click at (0, 0) on the first node.
        typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.Nodes[0], MouseButtons.Left, 1, 0, 0) });
        Assert.Same(es.Map.Elements[0], grid.SelectedObject);

        // Undo has to reverse all three panels: the tree and the stack become empty and the grid's
        // selection is cleared.
        es.UndoOperation();
        Assert.Empty(tree.Nodes);
        Assert.Empty(stack.Items);
        Assert.Null(grid.SelectedObject);

        // A Shift-drag, as the map view makes it, shows in the row the user picked in the grid.
        es.PerformOperation(new NewMapElement(typeof(EntityRecord), new Vector2(3, 4)));
        grid.SelectedGridItem.Parent.GridItems["Position"].Select();
        // Moving by (2, 1) from (3, 4) gives the "5, 5" that the next line expects.
        es.PerformOperation(new Translate((Translatable)grid.SelectedObject, new Vector2(2, 1), ((Translatable)grid.SelectedObject).PrepareToTranslate(), false));
        Assert.Equal(Tuple.Create("Position", "5, 5"), Tuple.Create(grid.SelectedGridItem.Label, Find<TextBox>(grid).Text));
    }
}
