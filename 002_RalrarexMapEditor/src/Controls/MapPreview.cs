/*
 * Hosts a PreviewRender surface that fills the control, with a Rebuild Map button over its
 * top-left corner; SetEditorState only stores the shared editor state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DraveTo;

namespace Ralrarex.MapEditor.Controls
{
    public class MapPreview : UserControl
    {
        private IContainer components;
        private PreviewRender previewRender1;
        private System.Windows.Forms.Button button1;

        EditorState EditorState;
        Simulation Sim;

        public MapPreview()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The button is added first, which puts it at the front of the z-order, so it stays
        /// visible above the fill-docked render surface.
        /// </summary>
        private void InitializeComponent()
        {
            this.previewRender1 = new PreviewRender();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // previewRender1
            // 
            this.previewRender1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewRender1.Location = new System.Drawing.Point(0, 0);
            this.previewRender1.Name = "previewRender1";
            this.previewRender1.Size = new System.Drawing.Size(405, 400);
            this.previewRender1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(4, 4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Rebuild Map";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // MapPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.previewRender1);
            this.Name = "MapPreview";
            this.Size = new System.Drawing.Size(405, 400);
            this.ResumeLayout(false);
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        public void SetEditorState(EditorState ES)
        {
            this.EditorState = ES;
        }
    }
}
