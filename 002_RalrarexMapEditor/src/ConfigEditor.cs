/*
 * A panel that shows a restart notice above a PropertyGrid. SetEditorState points the grid at the
 * editor state's config object. Before that call the grid is empty. After it, edits made in the
 * grid change that same config object directly.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrarex.MapEditor
{
    public class ConfigEditor : UserControl
    {
        EditorState ES;
        private IContainer components;
        private Label _label;
        private PropertyGrid ConfigGrid;

        // ---------------------------------------------------------------------------

        public ConfigEditor()
        {
            InitializeComponent();
        }

        // ---------------------------------------------------------------------------
        
        internal void SetEditorState(EditorState ES)
        {
            this.ES = ES;

            // Grid properties
            ConfigGrid.SelectedObject = ES._config;
        }

        // ---------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Only a real Dispose call releases components; the finalizer path skips it and goes
            // straight to the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // ---------------------------------------------------------------------------

        private void InitializeComponent()
        {
            this._label = new System.Windows.Forms.Label();
            this.ConfigGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.AutoEllipsis = true;
            this._label.AutoSize = true;
            this._label.Dock = System.Windows.Forms.DockStyle.Top;
            this._label.Location = new System.Drawing.Point(0, 0);
            this._label.Name = "_label";
            this._label.Size = new System.Drawing.Size(224, 13);
            this._label.TabIndex = 0;
            this._label.Text = "Some options may require restarting the editor.";
            // 
            // ConfigGrid
            // 
            this.ConfigGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConfigGrid.Location = new System.Drawing.Point(0, 13);
            this.ConfigGrid.Name = "ConfigGrid";
            this.ConfigGrid.Size = new System.Drawing.Size(626, 522);
            this.ConfigGrid.TabIndex = 1;
            // 
            // ConfigEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ConfigGrid);
            this.Controls.Add(this._label);
            this.Name = "ConfigEditor";
            this.Size = new System.Drawing.Size(626, 535);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
