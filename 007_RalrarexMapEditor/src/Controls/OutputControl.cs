using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Output panel: the editor's startup messages, then everything written to
    /// OnConsoleOutput.
    /// </summary>
    public class OutputControl : UserControl
    {
        internal TextBox Log = NewLog();

        public OutputControl()
        {
            Controls.Add(Log);
        }

        /// <summary>
        /// A read-only log box filling its panel; the Build panel's log is one too.
        /// </summary>
        internal static TextBox NewLog()
        {
            return new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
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
