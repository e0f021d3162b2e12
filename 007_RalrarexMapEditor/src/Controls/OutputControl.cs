using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Output panel: the editor's startup messages, then everything written to
    /// OnConsoleOutput.
    /// </summary>
    public class OutputControl : UserControl
    {
        internal TextBox Log = new TextBox();

        public OutputControl()
        {
            Log.Multiline = true;
            Log.ReadOnly = true;
            Log.ScrollBars = ScrollBars.Both;
            Log.WordWrap = false;
            Log.Dock = DockStyle.Fill;
            Controls.Add(Log);
        }

        internal void SetEditorState(EditorState ES)
        {
            ES.OnConsoleOutput += Log.AppendText;
            foreach (string Message in ES._errorBuffer.Messages)
            {
                Log.AppendText(Message);
            }
        }
    }
}
