/*
 * The panel turns clicks in its tree and context menu into calls on the shared EditorState, which
 * SetEditorState must hand over before any node or menu item is used, since every handler reads
 * ES. SetEditorState gives EditorState the tree's node collection and refresh method, so
 * EditorState fills and redraws the tree itself. It also builds the two New submenus once, by
 * scanning the config's loaded assemblies. Element and component items carry their Type in Tag,
 * which the shared click handlers read back to build the operation, and every change is made
 * through PerformOperation.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DraveTo;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Ralrarex.MapEditor.Operations;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Entities panel: its tree is the one EditorState builds (one node per map element, a
    /// child per attached element, each tagged with its Selection). Clicking a node selects its
    /// element. Its context menu adds elements at the cursor's last point on the map: map elements
    /// (entities, joints and the loaded assemblies' [Node] types), components of the [Component]
    /// types and the other parts of the selected entity; it also clones, merges and makes gears.
    /// </summary>
    public class EntityList : UserControl
    {
        internal TreeView TreeView = new TreeView();
        ToolStripMenuItem NewElementMenu = new ToolStripMenuItem("New Map Element");
        ToolStripMenuItem NewComponentMenu = new ToolStripMenuItem("New Component");
        /// <summary>
        /// One settings object lives as long as the panel, so values entered in one Make Gear
        /// dialog are the starting values of the next.
        /// </summary>
        CreateGearProperties GearSettings = new CreateGearProperties { Radius = 4, Teeth = 8, TipPercentage = 0.5f, ToothDepth = 1 };

        EditorState ES;

        public EntityList()
        {
            TreeView.Dock = DockStyle.Fill;
            TreeView.HideSelection = false;
            TreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(TreeView_NodeMouseClick);
            TreeView.ContextMenuStrip = new ContextMenuStrip();
            TreeView.ContextMenuStrip.Items.Add(NewElementMenu);
            TreeView.ContextMenuStrip.Items.Add(NewComponentMenu);
            // Chunk and circle are placed at the cursor's raw map position; a spline takes no
            // position.
            TreeView.ContextMenuStrip.Items.Add("New Chunk", null, delegate { ES.PerformOperation(new NewChunk(ES.Selected, ES.RawMousePosition)); });
            TreeView.ContextMenuStrip.Items.Add("New Circle", null, delegate { ES.PerformOperation(new NewCircle(ES.Selected, ES.RawMousePosition)); });
            TreeView.ContextMenuStrip.Items.Add("New Spline", null, delegate { ES.PerformOperation(new NewSpline(ES.Selected)); });
            TreeView.ContextMenuStrip.Items.Add("New Line", null, NewLine_Click);
            TreeView.ContextMenuStrip.Items.Add("Make Gear...", null, MakeGear_Click);
            TreeView.ContextMenuStrip.Items.Add("Clone", null, delegate { ES.PerformOperation(new CloneEntityElement(ES.Selected)); });
            TreeView.ContextMenuStrip.Items.Add("Merge Entities", null, delegate { ES.PerformOperation(new MergeEntities(ES)); });
            Controls.Add(TreeView);
        }

        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;
            ES.Tree = TreeView.Nodes;
            ES.TreeChanged = TreeView.Refresh;

            // EntityRecord goes in before the scan, so it is offered even when no assembly adds
            // types.
            AddType(NewElementMenu, typeof(EntityRecord), NewElement_Click);
            foreach (Assembly Assembly in ES._config._loadedAssemblies)
            {
                foreach (Type Type in Assembly.GetTypes())
                {
                    // A type that is a node or a Dynamic and also a component appears in both
                    // menus.
                    if (Type.IsDefined(typeof(NodeAttribute), false) || Type.IsSubclassOf(typeof(Dynamic)))
                    {
                        AddType(NewElementMenu, Type, NewElement_Click);
                    }
                    if (Type.IsDefined(typeof(ComponentAttribute), false))
                    {
                        AddType(NewComponentMenu, Type, NewComponent_Click);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the type under the submenu of its Category, if it has one.
        /// </summary>
        private static void AddType(ToolStripMenuItem Menu, Type Type, EventHandler Click)
        {
            // Each Category attribute moves one submenu deeper, so a type in category "Physics"
            // ends up under New Component, then Physics, then its own name.
            foreach (DraveTo.CategoryAttribute Category in Type.GetCustomAttributes(typeof(DraveTo.CategoryAttribute), false))
            {
                // Find matches the item's Name, not its Text, and only among this menu's direct
                // items, which is why a newly made submenu has its Name set to the category.
                ToolStripItem[] Found = Menu.DropDownItems.Find(Category.Category, false);
                if (Found.Length == 0)
                {
                    Found = new ToolStripItem[] { new ToolStripMenuItem(Category.Category) };
                    Found[0].Name = Category.Category;
                    Menu.DropDownItems.Add(Found[0]);
                }
                Menu = (ToolStripMenuItem)Found[0];
            }
            // The Type kept in Tag is what NewElement_Click and NewComponent_Click read back.
            Menu.DropDownItems.Add(Type.Name, null, Click).Tag = Type;
        }

        private void NewElement_Click(object sender, EventArgs e)
        {
            ES.PerformOperation(new NewMapElement((Type)((ToolStripItem)sender).Tag, ES.RawMousePosition));
        }

        private void NewComponent_Click(object sender, EventArgs e)
        {
            ES.PerformOperation(new NewComponent(ES.Selected, (Type)((ToolStripItem)sender).Tag));
        }

        private void NewLine_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the selection's top object is an entity, since the line's
            // points belong to that entity.
            EntityRecord Entity = ES.GetTopObject(ES.Selected) as EntityRecord;
            if (Entity != null)
            {
                // Both points are in the entity's local space: a cursor at local (1, 2) gives a
                // line from (1, 2) to (5, 2).
                Vector2 Local = Entity.TransformToLocalSpace(ES.RawMousePosition);
                ES.PerformOperation(new NewLine(ES.Selected, Local, Local + new Vector2(4, 0)));
            }
        }

        private void MakeGear_Click(object sender, EventArgs e)
        {
            PropertyGrid Grid = new PropertyGrid();
            // The grid edits GearSettings directly, so changes made before Cancel stay for the
            // next time.
            Grid.SelectedObject = GearSettings;
            if (Properties.ShowOKDialog(this, "Make Gear", Grid))
            {
                ES.PerformOperation(new MakeGear(ES.Selected, GearSettings));
            }
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The cast relies on every node's Tag being the Selection that EditorState stored when
            // it built the tree.
            ES.SelectItem((Selection)e.Node.Tag);
        }
    }
}
