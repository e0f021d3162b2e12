using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    /// <summary>
    /// The Build panel: the config's engine folder, game program and episode, read again each time
    /// the panel is shown. Its button builds the episode's content project (Episode, a path in the
    /// engine folder) into the engine folder, shows the log and, if the build succeeded, starts the
    /// game program (Executable in the engine folder) on that folder and the project's name.
    /// </summary>
    public class BuildDialog : UserControl
    {
        internal Label Settings = new Label();

        internal Button BuildButton = new Button();

        internal TextBox Log = OutputControl.NewLog();

        EditorState ES;

        public BuildDialog()
        {
            Controls.Add(Log);
            Settings.Dock = DockStyle.Top;
            Settings.AutoSize = true;
            Controls.Add(Settings);
            BuildButton.Text = "Build and Run";
            BuildButton.Dock = DockStyle.Top;
            BuildButton.Click += new EventHandler(BuildButton_Click);
            Controls.Add(BuildButton);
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

        private void BuildButton_Click(object sender, EventArgs e)
        {
            Config C = ES._config;
            Log.Clear();
            try
            {
                if (new ContentBuilder(Path.Combine(C.EngineFolder, C.Episode), C.EngineFolder).Build(Log.AppendText))
                {
                    ProcessStartInfo Game = new ProcessStartInfo(Path.Combine(C.EngineFolder, C.Executable), "\"" + C.EngineFolder + "\" " + Path.GetFileNameWithoutExtension(C.Episode));
                    Game.UseShellExecute = false;
                    Process.Start(Game);
                    Log.AppendText("Started " + Game.FileName + " " + Game.Arguments + "\r\n");
                }
            }
            catch (Exception Except)
            {
                // A project or program that cannot be read or started is a build error too.
                Log.AppendText(Except.Message + "\r\n");
            }
        }
    }
}
