using System.Windows.Forms;
using DraveTo;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Entities panel: its tree is the one EditorState builds (one node per map element, a
    /// child per attached element, each tagged with its Selection). Clicking a node selects its
    /// element.
    /// </summary>
    public class EntityList : UserControl
    {
        internal TreeView TreeView = new TreeView();

        EditorState ES;

        public EntityList()
        {
            TreeView.Dock = DockStyle.Fill;
            TreeView.HideSelection = false;
            TreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(TreeView_NodeMouseClick);
            Controls.Add(TreeView);
        }

        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;
            ES.Tree = TreeView.Nodes;
            ES.TreeChanged = TreeView.Refresh;
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            ES.SelectItem((Selection)e.Node.Tag);
        }
    }
}
