/*
 * A WinForms user control that shows a tree of workflow process-instance groups, with a search box
 * above it and a right-click menu. The constructor only builds the controls. Run creates the
 * engine, instance and flow managers, fills the tree, and only then attaches the mouse, expand,
 * collapse and select handlers. Selecting or opening a node picks a detail panel by the node's
 * ImageIndex, fills it from the dot-separated Tag, and hands it to the workplace. Menu actions
 * send the instance ID parsed from the Tag to InstanceManager. The shared flag bCurrentAction
 * silences the tree handlers while code itself rebuilds the tree or selects nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using System.Diagnostics;
using UFIDA.U8.WorkFlow.Admin;
using peldavik.U8.SendMail.ProcessResourceManager;


namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// List view of running process instance tree.
    /// 运行时流程追踪
    /// </summary>
    public partial class FlowInstanceTreeView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Designer-created controls. panelTitle holds txtSearch and btnSearch. panelTreeView holds
        /// treeView1, which uses imageListMain and contextMenu1.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.ComponentModel.IContainer components;
        private UFIDA.U8.Workflow.Admin.UI.Contraller.FlowInstance flowInstance;
        private System.Windows.Forms.ImageList imageListMain;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.Panel panelTreeView;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.ContextMenuStrip contextMenu1;
        private System.Windows.Forms.ToolStripMenuItem menuItemDelete;
        private System.Windows.Forms.ToolStripMenuItem menuItemPause;
        private System.Windows.Forms.ToolStripMenuItem menuItemRun;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;

        /// <summary>
        /// Image indexes into imageListMain for the nodes that LoadData builds. The handlers
        /// compare a node's ImageIndex with FlowTreeViewImages values, so a node's image index also
        /// acts as its node type.
        /// </summary>
        private const int CompanyNodeImage = 15;
        private const int FlowModelClassNodeImage = 25;
        private const int InstanceGroupNodeImage = 5;

        /// <summary>
        /// True while LoadData or Active change the tree. AfterExpand, AfterCollapse and
        /// AfterSelect return at once while it is set, so programmatic expands and selections do
        /// not open detail panels.
        /// </summary>
        bool bCurrentAction = false;
        /// <summary>
        /// Nodes already matched in the current search round. CompareRecursive skips them, so each
        /// search press moves on to the next match. It is cleared when the user confirms the "not
        /// found" prompt with OK.
        /// </summary>
        List<System.Windows.Forms.TreeNode> SearchedNodes = new List<System.Windows.Forms.TreeNode>();
        /// <summary>
        /// Result of the most recent CompareRecursive call. It stops the descent once a match is
        /// found, and CallRecursive reads it to decide whether to show the "not found" prompt.
        /// </summary>
        bool IsFind = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FlowInstanceTreeView()
        {
            // The three managers stay null until Run assigns them. Any menu action or
            // GetFlowInstanceNode call before Run would dereference null.
            engManager = null;
            flowInstance = null;
            instanceManager = null;
            msg = new ResultInfo();

            InitializeComponent();
            // The menu captions set in InitializeComponent are replaced by resource strings, so
            // those designer texts are never shown.
            menuItemDelete.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowinstancetreeview.00351");
            menuItemPause.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowinstancetreeview.00352");
            menuItemRun.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowinstancetreeview.00353");
            menuItemOpen.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00053");

            this.panelTitle.Resize += new System.EventHandler(panelTitle_Resize);
            // The control's own KeyUp fires only when the control itself has focus. The tree and
            // the text box therefore get the same F1/Enter handler.
            this.KeyUp += new KeyEventHandler(FlowInstanceTreeView_KeyUp);
            this.treeView1.KeyUp += new KeyEventHandler(treeView1_KeyUp);
            this.txtSearch.KeyUp += new KeyEventHandler(txtSearch_KeyUp);
        }

        /// <summary>
        /// F1 opens help through Agency.ShowHelp("0"), and Enter runs the same search as btnSearch.
        /// The two handlers below do exactly the same.
        /// </summary>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                GoSearch();
            }
        }

        private void treeView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                GoSearch();
            }
        }

        private void FlowInstanceTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                GoSearch();
            }
        }

        /// <summary>
        /// Must be called once before the tree is usable. Any exception from creating the managers
        /// or loading data is shown in a message box, and then the remaining handler hookups are
        /// skipped.
        /// </summary>
        public void Run()
        {
            try
            {
                lock (this)
                {
                    this.engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
                    this.flowInstance = new UFIDA.U8.Workflow.Admin.UI.Contraller.FlowInstance();
                    this.instanceManager = new UFIDA.U8.WorkFlow.Admin.ProcessInstance.InstanceManager(LoginInfo.getWFConString());
                    LoadData();
                    // The handlers are attached only after LoadData has run, so the initial build
                    // raises none of them.
                    this.treeView1.MouseDown += new MouseEventHandler(treeView1_MouseDown);
                    this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
                    this.treeView1.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCollapse);
                    this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
                    // Delete, Pause and Run start hidden. Until an instance node is right-clicked,
                    // the context menu shows only Open.
                    this.menuItemDelete.Visible = false;
                    this.menuItemPause.Visible = false;
                    this.menuItemRun.Visible = false;
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }



        #region 组件声明

        /// <summary>
        /// Releases the components container, which owns imageListMain and contextMenu1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a 40-pixel title panel docked to the top holding the search box and
        /// button, and a panel filling the rest holding the tree. panelTreeView is added before
        /// panelTitle, so the fill panel takes the space left under the top-docked title. The
        /// method also asks the Agency toolbar to show its view-model button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowInstanceTreeView));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.panelTitle = new System.Windows.Forms.Panel();
            this.btnSearch = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.panelTreeView = new System.Windows.Forms.Panel();
            this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPause = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRun = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTitle.SuspendLayout();
            this.panelTreeView.SuspendLayout();
            this.contextMenu1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.ContextMenuStrip = this.contextMenu1;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageListMain;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(376, 248);
            this.treeView1.TabIndex = 0;
            // 
            // imageListMain
            // 
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListMain.Images.SetKeyName(0, "");
            this.imageListMain.Images.SetKeyName(1, "");
            this.imageListMain.Images.SetKeyName(2, "");
            this.imageListMain.Images.SetKeyName(3, "");
            this.imageListMain.Images.SetKeyName(4, "");
            this.imageListMain.Images.SetKeyName(5, "");
            this.imageListMain.Images.SetKeyName(6, "");
            this.imageListMain.Images.SetKeyName(7, "");
            this.imageListMain.Images.SetKeyName(8, "");
            this.imageListMain.Images.SetKeyName(9, "");
            this.imageListMain.Images.SetKeyName(10, "");
            this.imageListMain.Images.SetKeyName(11, "");
            this.imageListMain.Images.SetKeyName(12, "");
            this.imageListMain.Images.SetKeyName(13, "");
            this.imageListMain.Images.SetKeyName(14, "");
            this.imageListMain.Images.SetKeyName(15, "");
            this.imageListMain.Images.SetKeyName(16, "");
            this.imageListMain.Images.SetKeyName(17, "");
            this.imageListMain.Images.SetKeyName(18, "");
            this.imageListMain.Images.SetKeyName(19, "");
            this.imageListMain.Images.SetKeyName(20, "");
            this.imageListMain.Images.SetKeyName(21, "");
            // 
            // panelTitle
            // 
            this.panelTitle.Controls.Add(this.btnSearch);
            this.panelTitle.Controls.Add(this.txtSearch);
            this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(376, 40);
            this.panelTitle.TabIndex = 1;
            // 
            // btnSearch
            // 
            this.btnSearch.ImageIndex = 21;
            this.btnSearch.ImageList = this.imageListMain;
            this.btnSearch.Location = new System.Drawing.Point(88, 8);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(24, 24);
            this.btnSearch.TabIndex = 7;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(6, 8);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(72, 21);
            this.txtSearch.TabIndex = 6;
            // 
            // panelTreeView
            // 
            this.panelTreeView.Controls.Add(this.treeView1);
            this.panelTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTreeView.Location = new System.Drawing.Point(0, 40);
            this.panelTreeView.Name = "panelTreeView";
            this.panelTreeView.Size = new System.Drawing.Size(376, 248);
            this.panelTreeView.TabIndex = 2;
            // 
            // contextMenu1
            // 
            this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDelete,
            this.menuItemPause,
            this.menuItemRun,
            this.menuItemOpen});
            this.contextMenu1.Name = "contextMenu1";
            this.contextMenu1.Size = new System.Drawing.Size(119, 92);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.Size = new System.Drawing.Size(118, 22);
            this.menuItemDelete.Text = "实例删除";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemPause
            // 
            this.menuItemPause.Name = "menuItemPause";
            this.menuItemPause.Size = new System.Drawing.Size(118, 22);
            this.menuItemPause.Text = "实例挂起";
            this.menuItemPause.Click += new System.EventHandler(this.menuItemPause_Click);
            // 
            // menuItemRun
            // 
            this.menuItemRun.Name = "menuItemRun";
            this.menuItemRun.Size = new System.Drawing.Size(118, 22);
            this.menuItemRun.Text = "实例运行";
            this.menuItemRun.Click += new System.EventHandler(this.menuItemRun_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(118, 22);
            this.menuItemOpen.Text = "打开";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // FlowInstanceTreeView
            // 
            this.Controls.Add(this.panelTreeView);
            this.Controls.Add(this.panelTitle);
            this.Name = "FlowInstanceTreeView";
            Agency.ToolBarVisible((int)UFIDA.U8.WorkFlow.Admin.ToolBarButtons.tbbViewModel);
            this.Size = new System.Drawing.Size(376, 288);
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            this.panelTreeView.ResumeLayout(false);
            this.contextMenu1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Reloads the tree only after both the control and the tree have window handles. An early
        /// Refresh during construction therefore does not touch the tree.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            if (this.Created & this.treeView1.Created)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Clears and rebuilds a fixed tree: one root with four group children, in the order flow
        /// model class, failed instances, user not found, suspended. Tags have the form accountID
        /// plus "|" plus the integer FlowTreeViewLevel value. Any exception is only written to the
        /// debug output, and the flag is reset afterwards in either case.
        /// </summary>
        private void LoadData()
        {
            bCurrentAction = true;
            try
            {
                treeView1.Nodes.Clear();

                string accountID = "bishop";
                System.Windows.Forms.TreeNode company1 = new System.Windows.Forms.TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00156"));
                company1.Tag = "000000000000000000";
                company1.ImageIndex = CompanyNodeImage;
                company1.SelectedImageIndex = CompanyNodeImage;

                System.Windows.Forms.TreeNode flowNode = new System.Windows.Forms.TreeNode();
                flowNode.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.001900");
                flowNode.Tag = accountID + "|" + (int)FlowTreeViewLevel.FlowModelClass;
                flowNode.ImageIndex = FlowModelClassNodeImage;
                flowNode.SelectedImageIndex = FlowModelClassNodeImage;
                company1.Nodes.Add(flowNode);

                System.Windows.Forms.TreeNode failInstance = new System.Windows.Forms.TreeNode();
                failInstance.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00150");
                failInstance.Tag = accountID + "|" + (int)FlowTreeViewLevel.FAILINSTANCE;
                failInstance.ImageIndex = InstanceGroupNodeImage;
                failInstance.SelectedImageIndex = InstanceGroupNodeImage;
                company1.Nodes.Add(failInstance);

                System.Windows.Forms.TreeNode hangNode = new System.Windows.Forms.TreeNode();
                hangNode.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00179");
                hangNode.Tag = accountID + "|" + (int)FlowTreeViewLevel.HANGINSTNCE;
                hangNode.ImageIndex = InstanceGroupNodeImage;
                hangNode.SelectedImageIndex = InstanceGroupNodeImage;

                System.Windows.Forms.TreeNode noneNode = new System.Windows.Forms.TreeNode();
                noneNode.Text = ProcessResourceManager.GetString("U8.WF.Admin.sendmailusernotfound.001");
                noneNode.Tag = accountID + "|" + (int)FlowTreeViewLevel.NULLUSER;
                noneNode.ImageIndex = InstanceGroupNodeImage;
                noneNode.SelectedImageIndex = InstanceGroupNodeImage;

                // noneNode is added before hangNode even though it is created after it, so "user
                // not found" appears above the suspended group.
                company1.Nodes.Add(noneNode);
                company1.Nodes.Add(hangNode);
                // The root is expanded before it is added to the tree. Together with
                // bCurrentAction, this keeps the initial expand away from the handlers.
                company1.Expand();

                this.treeView1.Nodes.Add(company1);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }
            bCurrentAction = false;
        }

        /// <summary>
        /// Delegates node building to the FlowInstance controller. flowInstance is set only in Run,
        /// so this must not be called before Run.
        /// </summary>
        private System.Windows.Forms.TreeNode GetFlowInstanceNode(string accountID, string year, System.Windows.Forms.TreeNode flowNode)
        {
            return this.flowInstance.GetFlowNode(accountID, year, flowNode);
        }

        /// <summary>
        /// A right-click selects the node under the cursor and sets menu visibility from its Tag.
        /// An instance whose Tag ends in "." plus Running shows Pause only. One ending in "." plus
        /// Pause shows Run and hides Pause, leaving Delete as it was. Any other node type hides all
        /// three. A left-click hides Open.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                menuItemOpen.Enabled = true;
                menuItemOpen.Visible = true;

                System.Windows.Forms.TreeNode currentNode = treeView1.GetNodeAt(e.X, e.Y);
                if (currentNode == null)
                {
                    this.menuItemOpen.Enabled = true;
                    this.menuItemOpen.Visible = true;
                }
                else
                {
                    // Selecting the clicked node first matters because the menu handlers act on
                    // SelectedNode and not on the mouse position. A right-click on empty space
                    // leaves the previous selection, which may be null.
                    treeView1.SelectedNode = currentNode;
                    if (currentNode.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
                    {
                        if (currentNode.Tag.ToString().EndsWith("." + FlowInstanceStatus.Running))
                        {
                            menuItemDelete.Visible = false;
                            menuItemPause.Visible = true;
                            menuItemRun.Visible = false;
                        }
                        if (currentNode.Tag.ToString().EndsWith("." + FlowInstanceStatus.Pause))
                        {
                            menuItemRun.Visible = true;
                            menuItemPause.Visible = false;
                        }
                    }
                    else
                    {
                        menuItemDelete.Visible = false;
                        menuItemPause.Visible = false;
                        menuItemRun.Visible = false;
                    }
                }
                // The tree's coordinates are shifted down by 40, the title panel's height, to get
                // coordinates in this control. A click at (10, 5) in the tree shows the menu at
                // (10, 45).
                this.contextMenu1.Show(this, new System.Drawing.Point(e.X, e.Y + 40));
            }
            else
            {
                this.menuItemOpen.Enabled = false;
                this.menuItemOpen.Visible = false;
            }
        }

        /// <summary>
        /// For folder-type nodes (OPEN or FLOW_OPEN), the selected image tracks the expanded state.
        /// Expanding also opens the parent and every descendant, and flow-instance nodes get the
        /// same expansion.
        /// </summary>
        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (bCurrentAction) return;
            this.treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.OPEN || e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_OPEN)
            {
                if (e.Node.IsExpanded)
                {
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.OPEN;
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
                else
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.FLOW_OPEN;
            }
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
            {
                if (e.Node.IsExpanded)
                {
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
            }
        }

        /// <summary>
        /// Same logic as AfterExpand. After a collapse IsExpanded is false, so for folder-type
        /// nodes only the selected image is reset to FLOW_OPEN.
        /// </summary>
        private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (bCurrentAction) return;
            this.treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.OPEN || e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_OPEN)
            {
                if (e.Node.IsExpanded)
                {
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.OPEN;
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
                else
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.FLOW_OPEN;
            }
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
            {
                if (e.Node.IsExpanded)
                {
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
            }
        }

        /// <summary>
        /// Applies the same expand and image rules as the expand handler, then opens the node's
        /// detail panel. The panel opens only while the control is visible, so a selection made
        /// while hidden changes nothing in the workplace.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (bCurrentAction) return;

            Agency.ToolBarVisible((int)UFIDA.U8.WorkFlow.Admin.ToolBarButtons.tbbClickSearch);
            this.treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.OPEN || e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_OPEN)
            {
                if (e.Node.IsExpanded)
                {
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.OPEN;
                    e.Node.ExpandAll();
                }
                else
                    e.Node.SelectedImageIndex = (int)FlowTreeViewImages.FLOW_OPEN;
            }
            if (e.Node.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
            {
                if (e.Node.IsExpanded)
                {
                    //When Expand, expand parents nodes also.
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
            }

            System.Windows.Forms.TreeNode currentNode = this.treeView1.SelectedNode;
            if (this.Visible)
            {
                TreeViewClick(currentNode);
            }
        }

        /// <summary>
        /// The Tag must split on '.' into at least seven parts, with the seventh an integer.
        /// Otherwise the index or Convert.ToInt32 throws, and nothing here catches it. Only the
        /// sixth part, the instance ID, is sent to InstanceManager, and its result is kept in msg.
        /// </summary>
        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode currentNode = this.treeView1.SelectedNode;
            string accountID = "";
            string year = "";
            string flowID = "";
            string periodType = "";
            string date = "";
            string instanceID = "";
            int userID = 0;
            string[] strArrInfo = currentNode.Tag.ToString().Split('.');
            accountID = strArrInfo[0];
            year = strArrInfo[1];
            flowID = strArrInfo[2];
            periodType = strArrInfo[3];
            date = strArrInfo[4];
            instanceID = strArrInfo[5];
            userID = System.Convert.ToInt32(strArrInfo[6]);
            this.msg = instanceManager.DeleteInstance(instanceID);
        }

        /// <summary>
        /// Suspends the selected instance. It parses the same seven-part Tag as Delete and passes
        /// only the instance ID to HangInstance.
        /// </summary>
        private void menuItemPause_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode currentNode = this.treeView1.SelectedNode;
            string accountID = "";
            string year = "";
            string flowID = "";
            string periodType = "";
            string date = "";
            string instanceID = "";
            int userID = 0;
            string[] strArrInfo = currentNode.Tag.ToString().Split('.');

            accountID = strArrInfo[0];
            year = strArrInfo[1];
            flowID = strArrInfo[2];
            periodType = strArrInfo[3];
            date = strArrInfo[4];
            instanceID = strArrInfo[5];
            userID = System.Convert.ToInt32(strArrInfo[6]);
            this.msg = instanceManager.HangInstance(instanceID);
        }
        /// <summary>
        /// Resumes a suspended instance through ContinueInstance, with the same Tag rules as Delete
        /// and Pause.
        /// </summary>
        private void menuItemRun_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode currentNode = this.treeView1.SelectedNode;
            string accountID = "";
            string year = "";
            string flowID = "";
            string periodType = "";
            string date = "";
            string instanceID = "";
            int userID = 0;
            string[] strArrInfo = currentNode.Tag.ToString().Split('.');
            accountID = strArrInfo[0];
            year = strArrInfo[1];
            flowID = strArrInfo[2];
            periodType = strArrInfo[3];
            date = strArrInfo[4];
            instanceID = strArrInfo[5];
            userID = System.Convert.ToInt32(strArrInfo[6]);
            this.msg = instanceManager.ContinueInstance(instanceID);
        }

        /// <summary>
        /// Opens the selected node's panel through TreeViewClick. For an instance node it also
        /// builds FlowInstanceInfo from parts 1, 2, 5 and 6 of the Tag and passes it to the
        /// workplace. A selected node is required, because currentNode is dereferenced without a
        /// null check.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.TreeNode currentNode = this.treeView1.SelectedNode;
            TreeViewClick(currentNode);
            if (currentNode.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
            {
                string accountID = "";
                string year = "";
                string flowID = "";
                string periodType = "";
                string date = "";
                string instanceID = "";
                int userID = 0;
                string[] strArrInfo = currentNode.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                flowID = strArrInfo[2];
                periodType = strArrInfo[3];
                date = strArrInfo[4];
                instanceID = strArrInfo[5];
                userID = System.Convert.ToInt32(strArrInfo[6]);
                UFIDA.U8.Workflow.Admin.UI.FlowInstanceInfo fnstcinfo = new UFIDA.U8.Workflow.Admin.UI.FlowInstanceInfo(accountID, year, date, instanceID);
                fnstcinfo.Dock = DockStyle.Fill;
                fnstcinfo.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(fnstcinfo);
            }
            // The node is expanded last, after the panels are built. With bCurrentAction false
            // this raises AfterExpand and its expansion rules.
            currentNode.Expand();

        }

        /// <summary>
        /// Re-shows the panel for the current selection, or for the first root if nothing is
        /// selected. With an empty tree the indexer throws and the error is only logged. The flag
        /// stays set throughout, so TreeViewClick's Expand calls do not re-enter the handlers.
        /// </summary>
        public void Active()
        {
            bCurrentAction = true;
            try
            {
                System.Windows.Forms.TreeNode currentNode = treeView1.SelectedNode;
                if (currentNode == null)
                {
                    currentNode = treeView1.Nodes[0];
                }
                if (currentNode != null) TreeViewClick(currentNode);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }
            finally
            {
                bCurrentAction = false;
            }
        }
        /// <summary>
        /// Dispatches on ImageIndex, with each branch expecting its own dot-separated Tag layout.
        /// CLOSE expects account.year.instance.user with an integer user. OPEN and FLOW_OPEN expect
        /// account.year.date. FlowModelClass and COMPANY expect account.year. FISCALYEAR expects
        /// year. FLOW_INSTANCE expects seven parts. Each branch creates a docked panel and passes
        /// it to Agency.GetWorkPlace().Refresh.
        /// </summary>
        private void TreeViewClick(System.Windows.Forms.TreeNode node)
        {
            if (node.ImageIndex == (int)FlowTreeViewImages.CLOSE)
            {
                string accountID = "";
                string year = "";
                string instancID = "";
                int userID = 0;
                string[] strArrInfo = node.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                instancID = strArrInfo[2];
                userID = System.Convert.ToInt32(strArrInfo[3]);

                UFIDA.U8.Workflow.Admin.UI.FlowInstanceList finstanclist = new UFIDA.U8.Workflow.Admin.UI.FlowInstanceList(accountID, year, instancID);
                finstanclist.Dock = DockStyle.Fill;
                finstanclist.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(finstanclist);
            }
            // The date part is parsed but not passed on. FlowModelList gets the node itself along
            // with the PERIODINSTANCE level.
            if (node.ImageIndex == (int)FlowTreeViewImages.OPEN || node.ImageIndex == (int)FlowTreeViewImages.FLOW_OPEN)
            {
                node.Expand();
                string accountID = "";
                string year = "";
                string date = "";
                int userID = 0;
                string[] strArrInfo = node.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                date = strArrInfo[2];
                UFIDA.U8.Workflow.Admin.UI.FlowModelList fmodellist = new UFIDA.U8.Workflow.Admin.UI.FlowModelList(accountID, year, node, (int)FlowTreeViewLevel.PERIODINSTANCE);
                fmodellist.Dock = DockStyle.Fill;
                fmodellist.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(fmodellist);
            }
            if (node.ImageIndex == (int)FlowTreeViewImages.FlowModelClass)
            {
                node.Expand();
                string accountID = "";
                string year = "";
                string flowModelClassId = "";
                string[] strArrInfo = node.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                UFIDA.U8.Workflow.Admin.UI.FlowModelList fmodellist = new UFIDA.U8.Workflow.Admin.UI.FlowModelList(accountID, year, node, (int)FlowTreeViewLevel.PERIODINSTANCE);
                fmodellist.Dock = DockStyle.Fill;
                fmodellist.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(fmodellist);
            }
            if (node.ImageIndex == (int)FlowTreeViewImages.COMPANY)
            {
                string accountID = "";
                string year = "";
                string[] strArrInfo = node.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                UFIDA.U8.Workflow.Admin.UI.AccountList accountlist = new UFIDA.U8.Workflow.Admin.UI.AccountList(accountID, year, (int)FlowTreeViewLevel.PERIODINSTANCE);
                accountlist.Dock = DockStyle.Fill;
                accountlist.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(accountlist);
            }
            // Only the first Tag part is read, so a Tag "A" and a Tag "A.B" both give year "A".
            if (node.ImageIndex == (int)FlowTreeViewImages.FISCALYEAR)
            {
                node.Expand();
                string year = "";
                string[] strArrInfo = node.Tag.ToString().Split('.');
                year = strArrInfo[0];
                UFIDA.U8.Workflow.Admin.UI.AccountYearList accountyearlist = new UFIDA.U8.Workflow.Admin.UI.AccountYearList(year, (int)FlowTreeViewLevel.PERIODINSTANCE);
                accountyearlist.Dock = DockStyle.Fill;
                accountyearlist.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(accountyearlist);
            }
            // For a Tag "A.Y.F.P.D.I.3", FlowInstanceInfo receives account "A", year "Y", date "D"
            // and instance "I". The flow, period and user parts are parsed but not used.
            if (node.ImageIndex == (int)FlowTreeViewImages.FLOW_INSTANCE)
            {
                string accountID = "";
                string year = "";
                string flowID = "";
                string periodType = "";
                string date = "";
                string instanceID = "";
                int userID = 0;
                string[] strArrInfo = node.Tag.ToString().Split('.');
                accountID = strArrInfo[0];
                year = strArrInfo[1];
                flowID = strArrInfo[2];
                periodType = strArrInfo[3];
                date = strArrInfo[4];
                instanceID = strArrInfo[5];
                userID = System.Convert.ToInt32(strArrInfo[6]);
                UFIDA.U8.Workflow.Admin.UI.FlowInstanceInfo fnstcinfo = new UFIDA.U8.Workflow.Admin.UI.FlowInstanceInfo(accountID, year, date, instanceID);
                fnstcinfo.Dock = DockStyle.Fill;
                fnstcinfo.Show();
                UFIDA.U8.Workflow.Admin.UI.Agency.GetWorkPlace().Refresh(fnstcinfo);
            }
        }

        /// <summary>
        /// Keeps the button 2 pixels from the right edge and stretches the text box to fill the
        /// rest. With a width of 376 and a 24-pixel button, the button's Left is 350 and the text
        /// box is 342 wide. Since the text box starts at x 6, it ends at 348.
        /// </summary>
        private void panelTitle_Resize(object sender, EventArgs e)
        {
            btnSearch.Left = panelTitle.Width - btnSearch.Width - 2;
            txtSearch.Width = panelTitle.Width - btnSearch.Width - 10;
        }

        #region 搜索功能

        /// <summary>
        /// Depth-first, pre-order search for the first node whose Text contains key and that was
        /// not matched earlier in this round. A match is selected, focused, tinted LightSteelBlue
        /// and recorded. Every node checked without a new match is reset to white. Once a match
        /// sets IsFind, no further children are visited.
        /// </summary>
        private void CompareRecursive(System.Windows.Forms.TreeNode treeNode, string key)
        {
            IsFind = false;
            AuditLogList.OutputDebugStringSendMailAdmin(treeNode.Text);
            // Each node's text is also sent to AuditLogList's debug output. The null test on
            // SearchedNodes never fails, because the field is initialised at declaration.
            if (CompareStrings(treeNode.Text, key) >= 0 && (SearchedNodes == null || !SearchedNodes.Contains(treeNode)))
            {
                //通过此方法可以自动定位到节点位置，滚动滚动条
                treeView1.Focus();
                treeView1.SelectedNode = treeNode;
                treeView1.SelectedNode.BackColor = System.Drawing.Color.LightSteelBlue;
                //如果已经包含这个点，就不要添加了，否则SearchedNodes中为一死循环
                SearchedNodes.Add(treeNode);
                IsFind = true;
            }
            else
                treeNode.BackColor = System.Drawing.Color.White;

            foreach (System.Windows.Forms.TreeNode tnChildren in treeNode.Nodes) //再递归
            {
                if (!IsFind) CompareRecursive(tnChildren, key);
            }
        }

        /// <summary>
        /// Returns the position of str2 inside str1, or -1 if it is absent. Callers treat any value
        /// of 0 or more as "contains". For example, "Failed instances" with key "inst" gives 7.
        /// </summary>
        private static int CompareStrings(string str1, string str2)
        {
            return str1.IndexOf(str2);

        }

        /// <summary>
        /// Runs CompareRecursive on each root node, so IsFind reflects only the last root's
        /// subtree. LoadData builds a single root. When no new match is left, the prompt offers OK
        /// to clear SearchedNodes, so the next press starts again from the top.
        /// </summary>
        private void CallRecursive(System.Windows.Forms.TreeView treeView, string key)
        {
            System.Windows.Forms.TreeNodeCollection tnc = treeView.Nodes;

            foreach (System.Windows.Forms.TreeNode tn in tnc)
            {
                CompareRecursive(tn, key);
            }

            if (!IsFind)
            {
                System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.SolutionManager.Search"), ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00190"), System.Windows.Forms.MessageBoxButtons.OKCancel);
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    SearchedNodes.Clear();
                }
            }

        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            GoSearch();
        }

        /// <summary>
        /// Searches only when the box holds more than whitespace. The untrimmed text is what is
        /// passed on, so leading or trailing spaces still have to match.
        /// </summary>
        private void GoSearch()
        {
            if (this.txtSearch.Text.Trim() != "")
            {
                CallRecursive(this.treeView1, this.txtSearch.Text);
            }
        }

        /// <summary>
        /// Marshals GoSearch onto the control's UI thread with Invoke, so it can be called from a
        /// worker thread. Invoke blocks until the search and any prompt it shows have finished.
        /// </summary>
        private void ThreadTask_Search()
        {
            this.Invoke(new LayoutFactory.RunableDelegate(GoSearch));
        }

        #endregion
    }
}
