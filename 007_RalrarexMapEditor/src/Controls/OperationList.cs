using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Undo Stack panel: the operations that Undo can reverse, the most recent last.
    /// </summary>
    public class OperationList : UserControl
    {
        internal ListBox List = new ListBox();

        public OperationList()
        {
            List.Dock = DockStyle.Fill;
            List.IntegralHeight = false;
            Controls.Add(List);
        }

        internal void SetEditorState(EditorState ES)
        {
            ES.OnOperationStackChange += ShowStack;
        }

        private void ShowStack(List<Operation> Operations)
        {
            List.Items.Clear();
            foreach (Operation Op in Operations)
            {
                List.Items.Add(Op.GetType().Name);
            }
        }
    }
}
