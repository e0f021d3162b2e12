/*
 * A help browser form: a topic tree on the left is built from HTML files in a help folder beside
 * the executable, and a WebBrowser on the right navigates to the URL stored in each clicked node's
 * Tag. SetEditorState must run first, since it fills the tree and stores the editor state that the
 * closing handler clears. Back and Forward move through the browser's own history, and Home jumps
 * to the help index.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralrarex.MapEditor.Controls
{
    public class HelpWindow : Form
    {
        private IContainer components;
        private TreeView TopicTree;
        private System.Windows.Forms.SplitContainer SplitContainer;
        private WebBrowser ContentPanel;
        private FlowLayoutPanel flowLayoutPanel1;
        private PictureBox BackButton;
        private PictureBox ForwardButton;
        private PictureBox HomeButton;

        EditorState EditorState;

        public HelpWindow()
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HelpWindow));
            this.TopicTree = new TreeView();
            this.SplitContainer = new System.Windows.Forms.SplitContainer();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.BackButton = new PictureBox();
            this.ContentPanel = new WebBrowser();
            this.ForwardButton = new PictureBox();
            this.HomeButton = new PictureBox();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.Panel2.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.BackButton)).BeginInit();
            ((ISupportInitialize)(this.ForwardButton)).BeginInit();
            ((ISupportInitialize)(this.HomeButton)).BeginInit();
            this.SuspendLayout();
            // 
            // TopicTree
            // 
            this.TopicTree.Dock = DockStyle.Fill;
            this.TopicTree.HideSelection = false;
            this.TopicTree.Location = new System.Drawing.Point(0, 0);
            this.TopicTree.Name = "TopicTree";
            this.TopicTree.Size = new System.Drawing.Size(178, 485);
            this.TopicTree.TabIndex = 2;
            this.TopicTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.TopicTree_NodeMouseClick);
            // 
            // SplitContainer
            // 
            this.SplitContainer.Dock = DockStyle.Fill;
            this.SplitContainer.Location = new System.Drawing.Point(0, 0);
            this.SplitContainer.Name = "SplitContainer";
            this.SplitContainer.Panel1.Controls.Add(this.TopicTree);
            this.SplitContainer.Panel2.Controls.Add(this.ContentPanel);
            this.SplitContainer.Panel2.Controls.Add(this.flowLayoutPanel1);
            this.SplitContainer.Size = new System.Drawing.Size(645, 485);
            this.SplitContainer.SplitterDistance = 178;
            this.SplitContainer.TabIndex = 3;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.BackButton);
            this.flowLayoutPanel1.Controls.Add(this.ForwardButton);
            this.flowLayoutPanel1.Controls.Add(this.HomeButton);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(463, 22);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // BackButton
            // 
            this.BackButton.Image = ((System.Drawing.Image)(resources.GetObject("BackButton.Image")));
            this.BackButton.Location = new System.Drawing.Point(3, 3);
            this.BackButton.Name = "BackButton";
            this.BackButton.Size = new System.Drawing.Size(16, 16);
            this.BackButton.TabIndex = 0;
            this.BackButton.TabStop = false;
            this.BackButton.Click += new EventHandler(this.BackButton_Click);
            // 
            // ContentPanel
            // 
            this.ContentPanel.Dock = DockStyle.Fill;
            this.ContentPanel.Location = new System.Drawing.Point(0, 22);
            this.ContentPanel.MinimumSize = new System.Drawing.Size(20, 20);
            this.ContentPanel.Name = "ContentPanel";
            this.ContentPanel.Size = new System.Drawing.Size(463, 463);
            this.ContentPanel.TabIndex = 2;
            // 
            // ForwardButton
            // 
            this.ForwardButton.Image = ((System.Drawing.Image)(resources.GetObject("ForwardButton.Image")));
            this.ForwardButton.Location = new System.Drawing.Point(25, 3);
            this.ForwardButton.Name = "ForwardButton";
            this.ForwardButton.Size = new System.Drawing.Size(16, 16);
            this.ForwardButton.TabIndex = 1;
            this.ForwardButton.TabStop = false;
            this.ForwardButton.Click += new EventHandler(this.ForwardButton_Click);
            // 
            // HomeButton
            // 
            this.HomeButton.Image = ((System.Drawing.Image)(resources.GetObject("HomeButton.Image")));
            this.HomeButton.Location = new System.Drawing.Point(47, 3);
            this.HomeButton.Name = "HomeButton";
            this.HomeButton.Size = new System.Drawing.Size(16, 16);
            this.HomeButton.TabIndex = 2;
            this.HomeButton.TabStop = false;
            this.HomeButton.Click += new EventHandler(this.HomeButton_Click);
            // 
            // HelpWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(645, 485);
            this.Controls.Add(this.SplitContainer);
            this.Name = "HelpWindow";
            this.Text = "Ralrarex Map Editor Help";
            this.FormClosing += new FormClosingEventHandler(this.HelpWindow_FormClosing);
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.Panel2.ResumeLayout(false);
            this.SplitContainer.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.BackButton)).EndInit();
            ((ISupportInitialize)(this.ForwardButton)).EndInit();
            ((ISupportInitialize)(this.HomeButton)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Points at a folder named help next to the executing assembly's file, e.g.
        /// C:\Editor\bin\help when the assembly is C:\Editor\bin\Editor.exe.
        /// </summary>
        internal string HelpDirectory
        {
            get
            {
                string Location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Location), "help");
            }
        }

        /// <summary>
        /// Each subfolder becomes a node linked to its own index.html and is filled recursively
        /// before being added. Each other .html file except index.html becomes a leaf. The
        /// extension check is exact and case-sensitive, so .htm and .HTML files are skipped, as are
        /// all non-HTML files.
        /// </summary>
        private void EnumerateHelpDirectory(string Directory, TreeNodeCollection ParentNode)
        {
            foreach (string Entry in System.IO.Directory.GetFileSystemEntries(Directory))
            {
                if ((System.IO.File.GetAttributes(Entry) & System.IO.FileAttributes.Directory) != 0)
                {
                    TreeNode Node = new TreeNode(System.IO.Path.GetFileName(Entry));
                    Node.Tag = "file://" + System.IO.Path.Combine(Entry, "index.html");

                    EnumerateHelpDirectory(Entry, Node.Nodes);
                    ParentNode.Add(Node);
                }
                else if (System.IO.Path.GetExtension(Entry) == ".html")
                {
                    string FileWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(Entry);

                    if (FileWithoutExtension != "index")
                    {
                        TreeNode Node = new TreeNode(FileWithoutExtension);
                        Node.Tag = "file://" + Entry;
                        ParentNode.Add(Node);
                    }
                }
            }
        }

        /// <summary>
        /// Each call appends a fresh set of root nodes, so calling it twice lists every topic
        /// twice.
        /// </summary>
        public void SetEditorState(EditorState ES)
        {
            this.EditorState = ES;

            TreeNode HelpNode = new TreeNode("Help Topics");
            HelpNode.Tag = "file://" + System.IO.Path.Combine(HelpDirectory, "index.html");
            TopicTree.Nodes.Add(HelpNode);

            EnumerateHelpDirectory(HelpDirectory, HelpNode.Nodes);

            TreeNode CodeplexNode = new TreeNode("Ralrarex on Codeplex");
            CodeplexNode.Tag = "http://project.example/";
            TopicTree.Nodes.Add(CodeplexNode);

            TreeNode BlogNode = new TreeNode("Ralrarex dev blog");
            BlogNode.Tag = "http://blog.example/";
            TopicTree.Nodes.Add(BlogNode);
        }

        /// <summary>
        /// Topic is a path relative to the help folder, for example index.html from the Home
        /// button.
        /// </summary>
        public void SelectTopic(string Topic)
        {
            ContentPanel.Navigate("file://" + System.IO.Path.Combine(HelpDirectory, Topic));
            this.Invalidate();
        }

        private void HelpWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Needs SetEditorState to have run before the form closes, since EditorState is
            // dereferenced here.
            this.EditorState.HelpWindow = null;
        }

        private void TopicTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Every node built by SetEditorState carries a URL string in Tag.
            string URL = e.Node.Tag as string;
            ContentPanel.Navigate(URL);
            ContentPanel.Invalidate();
            this.Invalidate();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            ContentPanel.GoBack();
        }

        private void ForwardButton_Click(object sender, EventArgs e)
        {
            ContentPanel.GoForward();
        }

        private void HomeButton_Click(object sender, EventArgs e)
        {
            SelectTopic("index.html");
        }
    }
}
