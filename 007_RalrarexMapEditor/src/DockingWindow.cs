/*
 * Every menu command calls into EditorState, so SetEditorState must run before the window is used,
 * since no handler checks ES for null. New, Open and closing the window first go through
 * ChangesHandled, which may save, discard or stop the step. Save writes to the current file when
 * one is set and otherwise falls to Save As. The title follows EditorState's file through
 * OnFileSet, and the docking control gets the same EditorState.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralrarex.MapEditor.Controls;

namespace Ralrarex.MapEditor
{
    /// <summary>
    /// The editor's main window: the docking control with the map view and the panels, and a menu
    /// with the EditorState commands. Unsaved changes are offered to the SaveChanges dialog before
    /// a map is replaced or the window closes.
    /// </summary>
    public class DockingWindow : Form
    {
        internal MainDockingControl DockingControl = new MainDockingControl();
        MenuStrip MenuBar = new MenuStrip();

        EditorState ES;

        public DockingWindow()
        {
            ToolStripMenuItem File = new ToolStripMenuItem("File");
            File.DropDownItems.Add("New", null, New_Click);
            File.DropDownItems.Add("Open...", null, Open_Click);
            File.DropDownItems.Add("Save", null, Save_Click);
            File.DropDownItems.Add("Save As...", null, SaveAs_Click);
            File.DropDownItems.Add("Load Textures...", null, LoadTextures_Click);
            ToolStripMenuItem Edit = new ToolStripMenuItem("Edit");
            Edit.DropDownItems.Add("Undo", null, Undo_Click);
            Edit.DropDownItems.Add("Clear Undo List", null, ClearUndoList_Click);
            ToolStripMenuItem Help = new ToolStripMenuItem("Help");
            Help.DropDownItems.Add("Help", null, Help_Click);
            MenuBar.Items.AddRange(new ToolStripItem[] { File, Edit, Help });

            // The fill control is added before the menu bar because in Windows Forms the control
            // added last docks first, so the menu takes the top edge and the map view takes the
            // rest.
            DockingControl.Dock = DockStyle.Fill;
            Controls.Add(DockingControl);
            Controls.Add(MenuBar);
            MainMenuStrip = MenuBar;
            ClientSize = new System.Drawing.Size(1000, 700);
            FormClosing += new FormClosingEventHandler(DockingWindow_FormClosing);
        }

        /// <summary>
        /// Hooks the title to OnFileSet and hands the same EditorState to the docking control.
        /// </summary>
        public void SetEditorState(EditorState ES)
        {
            this.ES = ES;
            ES.OnFileSet += FileSet;
            DockingControl.SetEditorState(ES);
        }

        private void FileSet()
        {
            // Only the file name part of the path appears; for example C:\maps\cave.map gives
            // "cave.map - Ralrarex Map Editor".
            Text = Path.GetFileName(ES.FileName) + " - Ralrarex Map Editor";
        }

        /// <summary>
        /// True when the map may be replaced: nothing is unsaved, or the user saved or discarded
        /// the changes.
        /// </summary>
        private bool ChangesHandled()
        {
            if (!ES.Changes)
            {
                return true;
            }
            SaveChanges Dialog = new SaveChanges();
            Dialog.ShowDialog(this);
            switch (Dialog.DialogResult)
            {
                case SaveChanges.Action.Save:
                    // Save may fall to Save As; if that dialog is cancelled nothing is saved,
                    // Changes stays set and false comes back, so the map is kept.
                    Save_Click(null, null);
                    return !ES.Changes;
                case SaveChanges.Action.Discard:
                    return true;
            }
            // Any other result, such as closing the dialog, keeps the map and stops the step.
            return false;
        }

        private void New_Click(object sender, EventArgs e)
        {
            if (ChangesHandled())
            {
                ES.NewMap();
            }
        }

        private void Open_Click(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            // The && means the file dialog is not shown when ChangesHandled refuses; cancelling
            // the file dialog afterwards leaves the current map loaded.
            if (ChangesHandled() && Dialog.ShowDialog(this) == DialogResult.OK)
            {
                ES.OpenMap(Dialog.FileName);
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            if (ES.FileSet)
            {
                ES.SaveMap();
            }
            else
            {
                SaveAs_Click(sender, e);
            }
        }

        private void SaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog Dialog = new SaveFileDialog();
            Dialog.FileName = Path.GetFileName(ES.FileName);
            if (Dialog.ShowDialog(this) == DialogResult.OK)
            {
                ES.SaveMapAs(Dialog.FileName);
            }
        }

        private void LoadTextures_Click(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            // Several files can be chosen, and all of them go to LoadTextures in one call.
            Dialog.Multiselect = true;
            Dialog.InitialDirectory = ES.Directory;
            if (Dialog.ShowDialog(this) == DialogResult.OK)
            {
                // GetRelativeResourceName turns down a file outside the map's folder before anything
                // is loaded.
                try
                {
                    ES.LoadTextures(Dialog.FileNames);
                }
                catch (Exception Exc)
                {
                    // A failure is written to the editor's console rather than ending the command.
                    ES.OnConsoleOutput(Exc.Message + "\r\n");
                }
            }
        }

        private void Undo_Click(object sender, EventArgs e)
        {
            ES.UndoOperation();
        }

        private void ClearUndoList_Click(object sender, EventArgs e)
        {
            ES.ClearUndoList();
        }

        private void Help_Click(object sender, EventArgs e)
        {
            ES.SpawnHelpWindow("index.html");
        }

        private void DockingWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The window stays open when the user cancelled or the save did not happen.
            e.Cancel = !ChangesHandled();
        }
    }
}
