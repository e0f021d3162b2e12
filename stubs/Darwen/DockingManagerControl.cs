// Stand-in for the Darwen docking controls: the docking host, over plain WinForms panels.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Darwen.Windows.Forms.Controls.Docking
{
    public enum DockingType
    {
        RightDocked,
        BottomDocked
    }

    /// <summary>
    /// A user control whose right and bottom edges take docking panels; the control the derived
    /// class docks with Fill takes the space they leave.
    /// </summary>
    public class DockingManagerControl : UserControl
    {
        public DockingManagerControl()
        {
            Panels = new Dictionary<DockingType, DockingPanelCollection>();
            Panels.Add(DockingType.RightDocked, new DockingPanelCollection(this, DockStyle.Right));
            Panels.Add(DockingType.BottomDocked, new DockingPanelCollection(this, DockStyle.Bottom));
        }

        public Dictionary<DockingType, DockingPanelCollection> Panels { get; private set; }
    }

    /// <summary>
    /// The panels docked along one edge of a DockingManagerControl.
    /// </summary>
    public class DockingPanelCollection
    {
        DockingManagerControl Manager;
        DockStyle Edge;

        internal DockingPanelCollection(DockingManagerControl Manager, DockStyle Edge)
        {
            this.Manager = Manager;
            this.Edge = Edge;
        }

        /// <summary>
        /// Index 0 is the panel nearest the edge: controls last in the child order are docked
        /// first, so every panel lies outside the control filling the centre (child index 0).
        /// </summary>
        public IDockingPanel InsertPanel(int index)
        {
            DockingPanel Panel = new DockingPanel(Edge);
            Manager.Controls.Add(Panel);
            Manager.Controls.SetChildIndex(Panel, Manager.Controls.Count - 1 - index);
            return Panel;
        }
    }
}
