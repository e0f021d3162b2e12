/*
 * Drives map editing through the paths a user takes: context-menu items found by their text, the
 * map view's protected mouse and key handlers invoked by reflection, and operations built as the
 * view builds them and handed to PerformOperation. The helpers Top, Part and Point make Selection
 * values, by index, for a map element, an element attached to it, and one of that element's
 * vertices. Stack reads the operation list panel, which shows one entry per undoable operation,
 * named by its type and oldest first. Each test starts from a new EditorState on an empty map,
 * with application data under a temporary root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Antioch.Base;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Ralrarex.Data.Dynamics;
using Ralrarex.MapEditor;
using Ralrarex.MapEditor.Controls;
using Ralrarex.MapEditor.Operations;
using Xunit;

// Map editing as the editor joins it: EditorState in the (unshown) main window, the Entities menu,
// the map view's clicks and keys, and the operations the view makes on modifier drags.
[Collection("Editor")]
public class EditorMapTests : IDisposable
{
    /// <summary>
    /// Reaches the protected and private handlers the tests call in place of real input.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Menu text of the submenu that creates map elements by type.
    /// </summary>
    const string E = "New Map Element";
    readonly string root = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid().ToString("N"));
    readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    readonly EditorState es;
    readonly DockingWindow window = new DockingWindow();
    /// <summary>
    /// Single fails the setup unless exactly one map view is among the docking control's children.
    /// </summary>
    readonly MapRenderControl view;

    public EditorMapTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "appdata"));
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory); // default_contentproj.xml
        Directory.CreateDirectory(root);
        es = new EditorState();
        window.SetEditorState(es);
        es.NewMap();
        view = window.DockingControl.Controls.OfType<MapRenderControl>().Single();
    }

    public void Dispose()
    {
        window.Dispose();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
        Directory.Delete(root, true);
    }

    // The Entities panel's menu; the cursor was last on the map at `at`.
    void Menu(Vector2 at, params string[] path)
    {
        // Menu commands place what they create at this world point, taken relative to the entity
        // for its parts: a chunk made at (14, 5) in an entity at (10, 5) sits at (4, 0).
        es.RawMousePosition = at;
        ToolStripItemCollection items = window.DockingControl.EntityListControl.TreeView.ContextMenuStrip.Items;
        // Walks down every submenu but the last by its text; Single throws if a text is missing or
        // repeated.
        for (int i = 0; i < path.Length - 1; i++) items = ((ToolStripMenuItem)items.Cast<ToolStripItem>().Single(x => x.Text == path[i])).DropDownItems;
        items.Cast<ToolStripItem>().Single(x => x.Text == path.Last()).PerformClick();
    }

    void NewEntity(Vector2 at) { Menu(at, E, "EntityRecord"); }
    void Gear() { es.PerformOperation(new MakeGear(es.Selected, new CreateGearProperties { Radius = 4, Teeth = 6, TipPercentage = 0.5f, ToothDepth = 1 })); }
    ToolStripItem MenuItem(string menu) { return window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text == menu).DropDownItems[0]; }
    void Key(Keys k) { typeof(MapRenderControl).GetMethod("ProcessCmdKey", Hidden).Invoke(view, new object[] { new Message(), k }); }
    void Click(Vector2 world) { Mouse("OnMouseDown", world); }
    void Mouse(string on, Vector2 world)
    {
        // The world point is projected through the editor's camera and rounded to whole pixels, so
        // the click lands where that point is drawn.
        Vector2 s = es.Camera.Project(world);
        typeof(Control).GetMethod(on, Hidden).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(s.X), (int)Math.Round(s.Y), 0) });
    }

    static Selection Top(int i) { return new Selection(Selection.Types.MapElement, i, 0, 0); }
    static Selection Part(int i, int j) { return new Selection(Selection.Types.EntityElement, i, j, 0); }
    static Selection Point(int i, int j, int k) { return new Selection(Selection.Types.Vertex, i, j, k); }
    EntityRecord Entity(int i) { return (EntityRecord)es.Map.Elements[i]; }
    ScriptNode Node(int i) { return (ScriptNode)es.Map.Elements[i]; }
    List<string> Stack() { return window.DockingControl.OperationListControl.List.Items.Cast<string>().ToList(); }

    [Fact]
    public void NewSaveAsOpenBringsBackElementsPositionsLinksAndRunsEditorLoad()
    {
        NewEntity(new Vector2(10, 5));
        Menu(new Vector2(-12, 12), E, "System", "Relay");
        Menu(new Vector2(-20, -5), E, "System", "Relay");
        Menu(new Vector2(0, 20), E, "System", "Hide");
        Menu(new Vector2(-30, 20), E, "Antioch Cutscene", "PlayConversation");
        es.PerformOperation(new TerminalTargetChanged(Node(1).OutputTerminals[1], null, Node(2).InputTerminals[0]));
        // The first Relay's second output goes to the other Relay's first input, and the Hide
        // node's reference goes to the entity.
        es.PerformOperation(new TerminalTargetChanged(Node(3).ReferenceTerminals[0], null, Entity(0)));
        ((PlayConversation)es.Map.Elements[4]).Conversation = "gate";
        // Written before saving, so that the reopened node can read it from beside the map; its
        // one exit point is named opened.
        File.WriteAllText(Path.Combine(root, "gate.conv"), "display \"Halt!\"\noption \"In.\" goto letin\nchoose\nletin:\nexit opened\n");
        Assert.True(es.Changes);

        es.SaveMapAs(Path.Combine(root, "a.map"));
        Assert.False(es.Changes);
        es.NewMap();
        es.OpenMap(Path.Combine(root, "a.map"));

        Assert.Equal("a.map - Ralrarex Map Editor", window.Text);
        Assert.Equal(new[] { "EntityRecord", "Relay", "Relay", "Hide", "PlayConversation" }, es.Map.Elements.Select(e => e.GetType().Name));
        Assert.Equal(new Vector2(-20, -5), es.Map.Elements[2].GetPosition());
        // An output's target is an input terminal, and Me is the node that owns it.
        Assert.Same(Node(2), Node(1).OutputTerminals[1].Target.Me);
        Assert.Same(Entity(0), Node(3).ReferenceTerminals[0].Target);
        // Initialize_EditorLoad read the conversation beside the map: one output per exit point.
        Assert.Equal(new[] { "opened" }, Node(4).OutputTerminalInfo.Select(t => t.Name));
    }

    [Fact]
    public void EntitiesPanelAddsPartsComponentsNodesClonesMergesAndGears()
    {
        NewEntity(new Vector2(10, 5));
        Menu(new Vector2(14, 5), "New Chunk");
        Menu(new Vector2(10, -5), "New Circle");
        Menu(new Vector2(12, 7), "New Spline");
        Menu(new Vector2(11, 5), "New Line");
        Menu(Vector2.Zero, "New Component", "Physics", "PolygonPhysics");
        Gear();
        es.SelectItem(Part(0, 0));
        // The clone of the selected chunk is appended as a seventh part and is a distinct object.
        Menu(Vector2.Zero, "Clone");

        List<EntityElement> parts = Entity(0).AttachedElements;
        Assert.Equal(new[] { "Chunk", "Circle", "Spline", "Line", "PolygonPhysics", "EditorPolygon", "Chunk" }, parts.Select(p => p.GetType().Name));
        Assert.Equal(new Vector2(4, 0), ((Chunk)parts[0]).Position);
        Assert.NotSame(parts[0], parts[6]);
        Assert.Equal(new Vector2(0, -10), ((Circle)parts[1]).Position);
        Assert.Equal(new Vector2(5, 0), ((Line)parts[3])[1].Position);
        // The gear is an EditorPolygon of 24 vertices built from the settings that Gear passes.
        Assert.Equal(24, ((EditorPolygon)parts[5]).Count);

        NewEntity(new Vector2(30, 10));
        Menu(new Vector2(30, 10), "New Circle");
        es.MultiSelection.AddRange(new[] { Top(0), Top(1) });
        // The second entity's circle, at (0, 0) in an entity at (30, 10), moves into the first
        // entity at (10, 5) and keeps its world place: (20, 5).
        Menu(Vector2.Zero, "Merge Entities");
        Assert.Single(es.Map.Elements);
        Assert.Equal(new Vector2(20, 5), ((Circle)Entity(0).AttachedElements.Last()).Position);
        Assert.Equal(new[] { "NewMapElement", "NewChunk", "NewCircle", "NewSpline", "NewLine", "NewComponent", "MakeGear",
            "CloneEntityElement", "NewMapElement", "NewCircle", "MergeEntities" }, Stack());
    }

    [Fact]
    public void MapViewSelectsByClickAndDragsMoveScaleRotateSnapAndInsert()
    {
        NewEntity(Vector2.Zero);
        Menu(new Vector2(4, 0), "New Chunk");
        Gear();
        var chunk = (Chunk)Entity(0).AttachedElements[0];
        var gear = (EditorPolygon)Entity(0).AttachedElements[1];
        es.SelectItem(Selection.None);

        // Repeated clicks on one spot step through what lies under it: first the entity, then the
        // gear, which is the part under that spot.
        Click(new Vector2(0.5f, 0.5f));
        Assert.Equal(Top(0), es.Selected);
        Click(new Vector2(0.5f, 0.5f));
        Assert.Equal(Part(0, 1), es.Selected);

        // As the view makes them on Shift-drag (Ctrl snaps), Shift+Ctrl-, Ctrl-drag and Alt-click.
        es.PerformOperation(new Translate(Entity(0), new Vector2(1.5f, 2.6f), ((Translatable)Entity(0)).PrepareToTranslate(), true));
        Assert.Equal(new Vector2(0, 4), Entity(0).Position);
        es.PerformOperation(new Scale(chunk, 2, ((Scalable)chunk).PrepareToScale(), false));
        es.PerformOperation(new Rotate(chunk, 1, ((Rotatable)chunk).PrepareToRotate(), false));
        Assert.Equal(6, chunk.Scale);
        Assert.Equal(1, chunk.Angle);
        // The new vertex goes in first in the gear, which grows from 24 to 25 points.
        es.PerformOperation(new InsertPoint(Part(0, 1), es.SnapToGrid(new Vector2(7, 3))));
        Assert.Equal(Tuple.Create(25, new Vector2(8, 4)), Tuple.Create(gear.Count, gear[0].Position));
        gear.UpdateDecomposedCache(); // as drawing it does

        // Four undos reverse the insert, the rotation, the scale and the move, latest first.
        for (int i = 0; i < 4; i++) es.UndoOperation();
        Assert.Equal(Vector2.Zero, Entity(0).Position);
        Assert.Equal(Tuple.Create(4f, 0f, 24), Tuple.Create(chunk.Scale, chunk.Angle, gear.Count));
        // Undoing the insert drops the cache that was built from 25 points instead of keeping it.
        Assert.Null(gear.DecomposedRuntimePolygons); // the next drawing decomposes the 24 points
    }

    [Fact]
    public void MapViewKeysChangeWidthOrderDeleteAndMultiSelect()
    {
        NewEntity(Vector2.Zero);
        Menu(new Vector2(4, 0), "New Chunk");
        Gear();
        NewEntity(new Vector2(30, 10));
        var gear = (EditorPolygon)Entity(0).AttachedElements[1];

        es.SelectItem(Part(0, 1));
        Key(Keys.OemOpenBrackets);
        Key(Keys.OemOpenBrackets);
        Key(Keys.OemCloseBrackets);
        // Two presses of [ and one of ] leave a line width of 0.3, compared to four decimal
        // places.
        Assert.Equal(0.3f, gear.LineWidth, 4);
        Key(Keys.Down);
        // Down moves the selected gear ahead of the chunk in the entity's part list.
        Assert.Same(gear, Entity(0).AttachedElements[0]);
        Key(Keys.Delete);
        Assert.IsType<Chunk>(Assert.Single(Entity(0).AttachedElements));

        es.SelectItem(Top(0));
        Key(Keys.Space);
        es.SelectItemEx(Top(1));
        // Space toggles the selected item in the multi-selection: the next press removes Top(1)
        // again, and the press after the assertion adds it back.
        Key(Keys.Space);
        Key(Keys.Space);
        Assert.Equal(new[] { Top(0) }, es.MultiSelection);
        Key(Keys.Space);
        // A Shift-drag of the multi-selection, as the view makes it.
        var items = es.MultiSelection.Select(s => (Translatable)es.GetSelectionObject(s)).Select(t => new TransformItem { Transformee = t, TransformationTag = t.PrepareToTranslate() }).ToList();
        es.PerformOperation(new Translate(items, new Vector2(2, 1), false));
        // Both entities move by (2, 1): (0, 0) goes to (2, 1) and (30, 10) goes to (32, 11).
        Assert.Equal(new[] { new Vector2(2, 1), new Vector2(32, 11) }, es.Map.Elements.Select(e => e.GetPosition()));
        Key(Keys.Escape);
        Assert.Empty(es.MultiSelection);
        // The first seven entries are the four creations and the three width changes; the
        // selection keys record none.
        Assert.Equal(new[] { "ChangeElementOrder", "Delete", "Translate" }, Stack().Skip(7));
    }

    [Fact]
    public void LinksToInputsReferencesAndAnchorsAreSetClearedAndUndone()
    {
        NewEntity(new Vector2(10, 5));
        Menu(new Vector2(-12, 12), E, "System", "Relay");
        Menu(new Vector2(0, 20), E, "System", "Hide");
        Menu(new Vector2(20, -10), E, "RevoluteJoint");
        OutputTerminal output = Node(1).OutputTerminals[0];
        ReferenceTerminal reference = Node(2).ReferenceTerminals[0];
        Anchor anchor = ((RevoluteJoint)es.Map.Elements[3]).Anchors[0];

        // The current target is passed as the old one, which undo puts back.
        es.PerformOperation(new TerminalTargetChanged(output, output.Target, Node(2).InputTerminals[0]));
        es.PerformOperation(new TerminalTargetChanged(reference, reference.Target, Entity(0)));
        es.PerformOperation(new TerminalTargetChanged(anchor, anchor.Target, Entity(0)));
        Assert.Same(Node(2), output.Target.Me);
        Assert.Same(Entity(0), reference.Target);
        Assert.Same(Entity(0), anchor.Target);
        // Dropped away from any target: the view passes null.
        es.PerformOperation(new TerminalTargetChanged(output, output.Target, null));
        Assert.Null(output.Target);
        // Undo restores the link to the Hide node.
        es.UndoOperation();
        Assert.Same(Node(2), output.Target.Me);
    }

    [Fact]
    public void UndoFromMenuAndPanelAndPropertyEditsTellTheElement()
    {
        NewEntity(Vector2.Zero);
        Menu(Vector2.Zero, "New Circle");
        Menu(Vector2.Zero, E, "Antioch Cutscene", "PlayConversation");
        MenuItem("Edit").PerformClick();
        // The Edit menu's first item and the panel's undo button each undo one step, the
        // PlayConversation node and then the circle.
        typeof(Control).GetMethod("OnClick", Hidden).Invoke(window.DockingControl.OperationListControl.UndoButton, new object[] { EventArgs.Empty });
        Assert.Equal(new[] { "NewMapElement" }, Stack());

        File.WriteAllText(Path.Combine(root, "gate.conv"), "exit a\nexit b\n");
        // Saving gives the map a folder, where gate.conv is looked for.
        es.SaveMapAs(Path.Combine(root, "b.map"));
        Menu(Vector2.Zero, E, "Antioch Cutscene", "PlayConversation");
        PropertyGrid grid = window.DockingControl.PropertiesControl.Grid;
        var node = (PlayConversation)grid.SelectedObject;
        node.Conversation = "gate";
        // Cleared so that the assertion below shows the property edit set it again.
        es.Changes = false;
        // Raised as the grid raises it after an edit; even with null arguments the editor rereads
        // the conversation, whose exits are a and b.
        typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", Hidden).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(null, null) });
        Assert.Equal(new[] { "a", "b" }, node.OutputTerminalInfo.Select(t => t.Name));
        Assert.True(es.Changes);
    }

    [Fact]
    public void HelpOpensOnTheIndexBesideTheProgram()
    {
        MenuItem("Help").PerformClick();
        HelpWindow help = es.HelpWindow;
        Assert.True(help.Visible);
        TreeNode topics = ((SplitContainer)help.Controls[0]).Panel1.Controls.OfType<TreeView>().Single().Nodes[0];
        string index = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", "index.html");
        // The first topic node points by file URL at help/index.html in the program's folder.
        Assert.Equal(Tuple.Create("Help Topics", "file://" + index), Tuple.Create(topics.Text, (string)topics.Tag));
        Assert.True(File.Exists(index));
        help.Close();
        Assert.Null(es.HelpWindow);
    }

    [Fact]
    public void ElementStackHitsEntityAndPartsAndThePointsOfTheSelectedPartOnly()
    {
        NewEntity(Vector2.Zero);
        Menu(new Vector2(1, 0), "New Line");
        NewEntity(new Vector2(30, 0));
        Menu(new Vector2(30, 0), "New Circle");
        es.SelectItem(Top(1));
        // With entity 1 selected, the hit stack at the line holds entity 0 and its line but none
        // of the line's points; at (37, 0) only entity 1's circle is hit, not the entity itself.
        Assert.Equal(new[] { Top(0), Part(0, 0) }, es.GetElementStack(new Vector2(1, 0)));
        Assert.Equal(new[] { Part(1, 0) }, es.GetElementStack(new Vector2(37, 0)));

        // Clicks on one point cycle through its stack and wrap; the selected line's points join it.
        es.SelectItem(Selection.None);
        var seen = new List<Selection>();
        for (int i = 0; i < 4; i++) { Click(new Vector2(1, 0)); seen.Add(es.Selected); }
        // The fourth click wraps back to the entity; the point joins the stack once its line is
        // the selected part.
        Assert.Equal(new[] { Top(0), Part(0, 0), Point(0, 0, 0), Top(0) }, seen);
        Click(new Vector2(20, 20));
        Assert.Equal(Selection.None, es.Selected);

        // From a selected line point, Alt-click starts a line as the view makes it.
        es.SelectItem(Point(0, 0, 1));
        Assert.Same(((Line)Entity(0).AttachedElements[0])[1], es.GetSelectionObject(es.Selected));
        // Starts from the selected point; the snapped end (9, 3) becomes (8, 4).
        es.PerformOperation(new NewLine(es.Selected, new Vector2(5, 0), es.SnapToGrid(new Vector2(9, 3))));
        Assert.Equal(new Vector2(8, 4), ((Line)Entity(0).AttachedElements[1])[1].Position);

        // A multi-selected line point, dragged by the view as on a Shift-press.
        Vertex point = ((Line)Entity(0).AttachedElements[1])[1];
        es.MultiSelection.Add(Point(0, 1, 1));
        Mouse("OnMouseMove", new Vector2(8, 4));
        // With the cursor already on the point, this starts the drag; the next move and the
        // release carry the point from (8, 4) to (10, 5) as one Translate.
        typeof(MapRenderControl).GetMethod("_BeginMultiselectTranslate", Hidden).Invoke(view, null);
        Mouse("OnMouseMove", new Vector2(10, 5));
        Mouse("OnMouseUp", new Vector2(10, 5));
        Assert.Equal(new Vector2(10, 5), point.Position);
        Assert.Equal("Translate", Stack().Last());
    }

    [Fact]
    public void TreeNodesAfterAnInsertedOrRemovedElementSelectTheirElements()
    {
        NewEntity(Vector2.Zero);
        Menu(Vector2.Zero, "New Circle");
        TreeNodeCollection nodes = window.DockingControl.EntityListControl.TreeView.Nodes;
        EntityRecord first = new EntityRecord();
        // The map is changed directly, so the tree is told about the insert at index 0 on its own;
        // the nodes after it must then carry the shifted selections.
        es.Map.Elements.Insert(0, first);
        es.AddNewMapElementToTree(first, 0);
        Assert.Equal(new object[] { Top(0), Top(1), Part(1, 0) }, new[] { nodes[0].Tag, nodes[1].Tag, nodes[1].Nodes[0].Tag });

        es.Map.Elements.RemoveAt(0);
        // After the removal the remaining entity is tagged Top(0) again, down from Top(1).
        es.RemoveMapElementFromTree(0);
        Assert.Equal(new object[] { Top(0), Part(0, 0) }, new[] { nodes[0].Tag, nodes[0].Nodes[0].Tag });
    }

    [Fact]
    public void UndoIsLastInFirstOutAndAFullStackDropsTheOldest()
    {
        es._config.MaxUndoStackSize = 2;
        foreach (int x in new[] { 1, 2, 3 }) NewEntity(new Vector2(x, 0));
        // With room for only two, the third creation pushes out the first one's entry.
        Assert.Equal(2, Stack().Count);
        for (int i = 0; i < 3; i++) es.UndoOperation();
        // Only two steps can be undone, so the third undo leaves the map as it is and the first
        // entity, at (1, 0), stays.
        Assert.Equal(new Vector2(1, 0), Assert.Single(es.Map.Elements).GetPosition());
    }

    [Fact]
    public void SaveNeedsAFileAndAnUnreadableFileLeavesTheMap()
    {
        // A new map has no file yet, so a plain save throws.
        Assert.Throws<InvalidOperationException>(() => es.SaveMap());
        NewEntity(Vector2.Zero);
        MapData map = es.Map;
        string bad = Path.Combine(root, "bad.map");
        // An unclosed root element makes the file unreadable; OpenMap must leave the current map,
        // its file name and its undo list as they were.
        File.WriteAllText(bad, "<XnaContent>");
        es.OpenMap(bad);
        Assert.Same(map, es.Map);
        Assert.Equal("untitled.map", es.FileName);
        Assert.Single(Stack());
    }
}
