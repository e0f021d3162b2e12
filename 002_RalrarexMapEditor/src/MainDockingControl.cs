/*
 * Lays out the editor's main window: the map render control fills the centre, and six tool
 * controls are docked as auto-hiding tabs. Output, Config and Undo Stack go on a bottom panel;
 * Entities, Properties and Build go on a right panel. After construction, SetEditorState must be
 * called to hand one shared editor state to each of these controls, including the map renderer.
 */
using Darwen.Windows.Forms.Controls.Docking;
using Ralrarex.MapEditor.Controls;

namespace Ralrarex.MapEditor
{
    public class MainDockingControl : DockingManagerControl
    {
        internal OutputControl OutputControl;
        internal IDockingControl OutputDock;

        internal ConfigEditor ConfigEditorControl;
        internal IDockingControl ConfigEditorDock;

        internal EntityList EntityListControl;
        internal IDockingControl EntityListDock;

        internal OperationList OperationListControl;
        internal IDockingControl OperationListDock;

        internal Ralrarex.MapEditor.Controls.Properties PropertiesControl;
        internal IDockingControl PropertiesDock;

        internal Ralrarex.MapEditor.Controls.BuildDialog BuildControl;
        internal IDockingControl BuildDock;

        private System.ComponentModel.IContainer components;
        private MapRenderControl mapRenderControl;

        public MainDockingControl()
        {
            // InitializeComponent runs first because it creates mapRenderControl, which the docked
            // panels then surround.
            InitializeComponent();

            // InsertPanel(0) creates a new panel at the front of each docking side. The
            // IDockingControl handles returned by Add are kept in fields alongside their controls.
            IDockingPanel RightPanel = Panels[DockingType.RightDocked].InsertPanel(0);
            IDockingPanel BottomPanel = Panels[DockingType.BottomDocked].InsertPanel(0);

            // Initialize output control
            OutputControl = new OutputControl();
            OutputDock = BottomPanel.DockedControls.Add("Output", OutputControl);
            OutputDock.AutoHide = true;
                
            // Initialize config editor 
            ConfigEditorControl = new ConfigEditor();
            ConfigEditorDock = BottomPanel.DockedControls.Add("Config", ConfigEditorControl);
            ConfigEditorDock.AutoHide = true;

            // Initialize EntityList
            EntityListControl = new EntityList();
            EntityListDock = RightPanel.DockedControls.Add("Entities", EntityListControl);
            EntityListDock.AutoHide = true;

            // Initialize OperationList
            OperationListControl = new OperationList();
            OperationListDock = BottomPanel.DockedControls.Add("Undo Stack", OperationListControl);
            OperationListDock.AutoHide = true;

            // Initialize Properties
            PropertiesControl = new Controls.Properties();
            PropertiesDock = RightPanel.DockedControls.Add("Properties", PropertiesControl);
            PropertiesDock.AutoHide = true;

            // Initialize Build
            BuildControl = new BuildDialog();
            BuildDock = RightPanel.DockedControls.Add("Build", BuildControl);
            BuildDock.AutoHide = true;
        }

        /// <summary>
        /// Forwards the same EditorState instance to all seven child controls.
        /// </summary>
        public void SetEditorState(EditorState ES)
        {
            OutputControl.SetEditorState(ES);
            ConfigEditorControl.SetEditorState(ES);
            EntityListControl.SetEditorState(ES);
            OperationListControl.SetEditorState(ES);
            PropertiesControl.SetEditorState(ES);
            BuildControl.SetEditorState(ES);
            mapRenderControl.SetEditorState(ES);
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
        /// Moving the fill-docked render control to child index 0 makes WinForms lay it out last,
        /// so it takes only the space the docked panels leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.mapRenderControl = new MapRenderControl();
            this.SuspendLayout();
            // 
            // mapRenderControl
            // 
            this.mapRenderControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapRenderControl.Location = new System.Drawing.Point(30, 24);
            this.mapRenderControl.Name = "mapRenderControl";
            this.mapRenderControl.Size = new System.Drawing.Size(500, 304);
            this.mapRenderControl.TabIndex = 14;
            // 
            // MainDockingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mapRenderControl);
            this.Name = "MainDockingControl";
            this.Size = new System.Drawing.Size(560, 352);
            this.Controls.SetChildIndex(this.mapRenderControl, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
