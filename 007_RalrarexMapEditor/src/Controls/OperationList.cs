/*
 * Mirrors EditorState's operation stack: each stack change event replaces the list with the type
 * name of every operation, and the button asks EditorState to undo. SetEditorState must run before
 * the button is pressed.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Undo Stack panel: the operations that Undo can reverse, the most recent last, and an
    /// Undo button.
    /// </summary>
    public class OperationList : UserControl
    {
        internal ListBox List = new ListBox();
        internal Button UndoButton = new Button();

        EditorState ES;

        public OperationList()
        {
            List.Dock = DockStyle.Fill;
            List.IntegralHeight = false;
            UndoButton.Text = "Undo";
            UndoButton.Dock = DockStyle.Top;
            UndoButton.Click += delegate { ES.UndoOperation(); };
            Controls.Add(List);
            Controls.Add(UndoButton);
        }

        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;
            ES.OnOperationStackChange += ShowStack;
        }

        private void ShowStack(List<Operation> Operations)
        {
            // Rebuilt in full each time, in the order EditorState passes the operations.
            List.Items.Clear();
            foreach (Operation Op in Operations)
            {
                List.Items.Add(Op.GetType().Name);
            }
        }
    }
}
