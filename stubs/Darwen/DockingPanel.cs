// Stand-in for the Darwen docking controls: a docking panel of titled, hideable controls, over
// plain WinForms panels.
using System;
using System.Windows.Forms;

namespace Darwen.Windows.Forms.Controls.Docking
{
    public interface IDockingPanel
    {
        DockedControlCollection DockedControls { get; }
    }

    public interface IDockingControl
    {
        bool AutoHide { set; }
    }

    /// <summary>
    /// A strip of title buttons along the edge and, beside it, the one docked control on show.
    /// With none on show the panel shrinks to its strip. A title click shows its control, or
    /// hides it when it is already on show.
    /// </summary>
    internal class DockingPanel : Panel, IDockingPanel
    {
        const int ContentSize = 280;

        FlowLayoutPanel Strip = new FlowLayoutPanel();
        Panel Content = new Panel();

        internal DockedControl Current;

        internal DockingPanel(DockStyle Edge)
        {
            DockedControls = new DockedControlCollection(this);
            Dock = Edge;
            Strip.Dock = Edge;
            Strip.WrapContents = false;
            if (Edge == DockStyle.Right)
            {
                Strip.FlowDirection = FlowDirection.TopDown;
                Strip.Width = 90;
            }
            else
            {
                Strip.FlowDirection = FlowDirection.LeftToRight;
                Strip.Height = 30;
            }
            Content.Dock = DockStyle.Fill;
            Controls.Add(Content);
            Controls.Add(Strip);
            Show(null);
        }

        public DockedControlCollection DockedControls { get; private set; }

        internal void Add(DockedControl Docked)
        {
            Docked.Control.Dock = DockStyle.Fill;
            Docked.Control.Visible = false;
            Content.Controls.Add(Docked.Control);
            Strip.Controls.Add(Docked.Title);
        }

        internal void Show(DockedControl Shown)
        {
            Current = Shown;
            foreach (Control C in Content.Controls)
            {
                C.Visible = Shown != null && C == Shown.Control;
            }
            int Size = Shown == null ? 0 : ContentSize;
            if (Dock == DockStyle.Right)
            {
                Width = Strip.Width + Size;
            }
            else
            {
                Height = Strip.Height + Size;
            }
        }
    }

    public class DockedControlCollection
    {
        DockingPanel Panel;

        internal DockedControlCollection(DockingPanel Panel)
        {
            this.Panel = Panel;
        }

        /// <summary>
        /// The control is added on show (not hidden) until AutoHide is set.
        /// </summary>
        public IDockingControl Add(string title, Control control)
        {
            DockedControl Docked = new DockedControl(Panel, title, control);
            Panel.Add(Docked);
            Panel.Show(Docked);
            return Docked;
        }
    }

    internal class DockedControl : IDockingControl
    {
        DockingPanel Panel;
        internal Control Control;
        internal Button Title = new Button();

        internal DockedControl(DockingPanel Panel, string title, Control control)
        {
            this.Panel = Panel;
            Control = control;
            Title.Text = title;
            Title.Width = 84;
            Title.Click += new EventHandler(Title_Click);
        }

        public bool AutoHide
        {
            set
            {
                if (!value)
                {
                    Panel.Show(this);
                }
                else if (Panel.Current == this)
                {
                    Panel.Show(null);
                }
            }
        }

        private void Title_Click(object sender, EventArgs e)
        {
            Panel.Show(Panel.Current == this ? null : this);
        }
    }
}
