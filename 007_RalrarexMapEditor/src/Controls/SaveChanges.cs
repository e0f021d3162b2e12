/*
 * Asks whether to save changes to the map; each of the three buttons stores its choice in the
 * DialogResult field and closes the form, so the caller reads that field once the form has closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
  public class SaveChanges : Form
  {
    public enum Action
    {
      Save,
      Discard,
      Cancel
    }

    private System.ComponentModel.IContainer components;
    private Button Save;
    private Button Discard;
    private Button Cancel;
    private Label Text;

    /// <summary>
    /// Hides the Form's own DialogResult, and holds Save, the enum's zero value, until a button
    /// handler sets it.
    /// </summary>
    public Action DialogResult;

    public SaveChanges()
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

    private void InitializeComponent()
    {
      Save = new Button();
      Discard = new Button();
      Cancel = new Button();
      Text = new Label();
      SuspendLayout();
      //
      // Save
      //
      Save.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
      Save.Location = new Point(32, 56);
      Save.Name = "Save";
      Save.Size = new Size(113, 38);
      Save.TabIndex = 0;
      Save.Text = "Save";
      Save.UseVisualStyleBackColor = true;
      Save.Click += new EventHandler(Save_Click);
      //
      // Discard
      //
      Discard.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
      Discard.Location = new Point(153, 56);
      Discard.Name = "Discard";
      Discard.Size = new Size(113, 38);
      Discard.TabIndex = 1;
      Discard.Text = "Discard";
      Discard.UseVisualStyleBackColor = true;
      Discard.Click += new EventHandler(Discard_Click);
      //
      // Cancel
      //
      Cancel.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
      Cancel.Location = new Point(274, 56);
      Cancel.Name = "Cancel";
      Cancel.Size = new Size(113, 38);
      Cancel.TabIndex = 2;
      Cancel.Text = "Cancel";
      Cancel.UseVisualStyleBackColor = true;
      Cancel.Click += new EventHandler(Cancel_Click);
      //
      // Text
      //
      Text.AutoSize = true;
      Text.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
      Text.Location = new Point(11, 19);
      Text.Name = "Text";
      Text.Size = new Size(396, 26);
      Text.TabIndex = 3;
      Text.Text = "Changes were made to the map. Save?";
      //
      // SaveChanges
      //
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(418, 106);
      ControlBox = false;
      Controls.Add(Text);
      Controls.Add(Cancel);
      Controls.Add(Discard);
      Controls.Add(Save);
      Name = "SaveChanges";
      ShowIcon = false;
      ShowInTaskbar = false;
      TopMost = true;
      ResumeLayout(false);
      PerformLayout();
    }

    private void Save_Click(object sender, EventArgs e)
    {
      DialogResult = Action.Save;
      Close();
    }

    private void Discard_Click(object sender, EventArgs e)
    {
      DialogResult = Action.Discard;
      Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
      DialogResult = Action.Cancel;
      Close();
    }
  }
}
