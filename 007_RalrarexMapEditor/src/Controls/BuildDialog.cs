using System;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Build panel: the config's engine folder, game program and episode, read again each time
    /// the panel is shown.
    /// </summary>
    public class BuildDialog : UserControl
    {
        internal Label Settings = new Label();

        EditorState ES;

        public BuildDialog()
        {
            Settings.Dock = DockStyle.Top;
            Settings.AutoSize = true;
            Controls.Add(Settings);
            VisibleChanged += new EventHandler(BuildDialog_VisibleChanged);
        }

        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;
        }

        private void BuildDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (ES != null)
            {
                Settings.Text = "Engine folder: " + ES._config.EngineFolder + "\r\nExecutable: " + ES._config.Executable + "\r\nEpisode: " + ES._config.Episode;
            }
        }
    }
}
