/*
 * A Windows Forms user control for workflow administration that shows a navigation tree with a
 * search box and a right-click menu, and loads matching list views into the shared workplace. Run
 * creates the engine and process-model managers if they are missing, builds the fixed tree with
 * LoadData, attaches the mouse and expand/collapse handlers, hides the lifecycle menu items and
 * then calls Active, which selects a node and opens its view. Each node's kind is read from its
 * ImageIndex. For flow nodes, the Tag is a dot-separated key of account, year, flow id and
 * version, which the selection, click and menu handlers split. The shared flag bCurrentAction
 * makes the selection and expand handlers return at once while the tree is rebuilt from code. The
 * lifecycle menu actions call FlowModel controller methods and then rebuild both the tree and the
 * workplace.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using peldavik.U8.SendMail.ProcessResourceManager;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;
using UFIDA.U8.Workflow.Admin.UI;
using System.Collections.Generic;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using UFIDA.U8.Workflow.Admin;
using UFIDA.U8.Audit.BusinessInfo;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// Summary description for FlowModelTreeView.
	/// </summary>
	public partial class FlowModelTreeView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TreeView treeView1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListMain;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Panel panelTitle;
		private System.Windows.Forms.Panel panelTreeView;
		private System.Windows.Forms.ContextMenuStrip contextMenu1;
		private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
		/// <summary>
		/// Set to true while LoadData or Active change the tree from code, so AfterExpand,
		/// AfterCollapse and AfterSelect return at once instead of opening views.
		/// </summary>
		private bool bCurrentAction=false;
		private System.Windows.Forms.ToolStripMenuItem menuItemFlowModelPuse;
		private System.Windows.Forms.ToolStripMenuItem menuItemFlowModelRestart;
		private System.Windows.Forms.ToolStripMenuItem menuItemFlowModelRelease;
		private System.Windows.Forms.ToolStripMenuItem menuItemFlowModelCancle;
		private System.Windows.Forms.ToolStripMenuItem menuItemFlowModelDel;
		/// <summary>
		/// Passed to the root-folder FlowFolderList constructor in TreeViewClick and to
		/// FlowModel.GetFlowNode as its last argument.
		/// </summary>
		private bool includeDEL=true;
		/// <summary>
		/// Holds the third dot-separated segment of the last flow model node (ImageIndex 1) that
		/// was selected, and is copied into FlowFolderList.SelectFlowID.
		/// </summary>
		public string SelectFlowID="";

		public bool IncludeDEL
		{
			get{return includeDEL;}
			set{includeDEL=value;}
		}

		/// <summary>
		/// The manager fields are cleared here so that Run creates them on first use. Menu captions
		/// are localized after InitializeComponent, because the menu items exist only after that
		/// call.
		/// </summary>
		public FlowModelTreeView()
		{
			// Required for Windows Form Designer support
			engManager = null;
			momManger = null;
			processModelManager = null;
			
			InitializeComponent();
			//统一本地化窗口文字
			menuItemOpen.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00053");
			menuItemFlowModelPuse.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00287");
			menuItemFlowModelRestart.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00288");
			menuItemFlowModelRelease.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00088");
			menuItemFlowModelCancle.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00090");
			menuItemFlowModelDel.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00096");
			panelTitle.Resize +=new EventHandler(panelTitle_Resize);
			treeView1.KeyUp+=new KeyEventHandler(treeView1_KeyUp);
			txtSearch.KeyUp+=new KeyEventHandler(txtSearch_KeyUp);
			this.KeyUp+=new KeyEventHandler(FlowModelTreeView_KeyUp);
			// Loading the control runs Active, so a node is selected and its view is shown as soon
			// as the control appears.
			this.Load+=new EventHandler(FlowModelTreeView_Load);
		}

		private void FlowModelTreeView_Load(object sender, EventArgs e)
		{
			Active();
		}
		public TreeNode getSeletedTreeNode()
		{
			return treeView1.SelectedNode;
		}

		/// <summary>
		/// F1 opens help, and Enter runs the same search as the search button.
		/// </summary>
		private void txtSearch_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
			{
				Agency.ShowHelp("0");
			}
			else if(e.KeyCode == Keys.Enter)
			{
				GoSearch();
				}

		}

		private void FlowModelTreeView_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		/// <summary>
		/// Enter in the tree also searches, using whatever text is in the search box.
		/// </summary>
		private void treeView1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
			{
				Agency.ShowHelp("0");
			}
			else if(e.KeyCode == Keys.Enter)
			{
				GoSearch();
			}
		}

		/// <summary>
		/// Runs under a lock on the control. Any exception, including one from building the
		/// managers or the tree, is shown to the user in a message box and is not rethrown.
		/// </summary>
		public void Run()
		{
			try
			{
				lock (this)
				{
					
					if(this.engManager==null)
					{
						//engManager引擎管理类
						engManager = new EngineEnvironmentManager(LoginInfo.getU8Login());
					}

					if(this.processModelManager==null)
					{
						//processModelManager流程管理类
						this.processModelManager = new ProcessModelManager(LoginInfo.getWFConString());
					}
					// The tree is rebuilt before the handlers are attached. Even so,
					// bCurrentAction is what keeps the expand handlers quiet during the rebuild.
					LoadData();

					// Right-click menu logic, toolbar switching and the folder icon changes start
					// working only after Run has attached these handlers.
					treeView1.MouseDown +=new MouseEventHandler(treeView1_MouseDown);
					treeView1.AfterExpand +=new TreeViewEventHandler(treeView1_AfterExpand);
					treeView1.AfterCollapse +=new TreeViewEventHandler(treeView1_AfterCollapse);
					// Every lifecycle item starts hidden and disabled. treeView1_MouseDown shows
					// only the items that suit the node under the cursor.
					menuItemFlowModelPuse.Visible=false;
					menuItemFlowModelPuse.Enabled=false;
					menuItemFlowModelRestart.Visible=false;
					menuItemFlowModelRestart.Enabled=false;
					menuItemFlowModelRelease.Visible=false;
					menuItemFlowModelRelease.Enabled=false;
					menuItemFlowModelCancle.Visible=false;
					menuItemFlowModelCancle.Enabled=false;
					menuItemFlowModelDel.Visible=false;
					menuItemFlowModelDel.Enabled=false;
					Active();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowModelTreeView));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFlowModelPuse = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFlowModelRestart = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFlowModelRelease = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFlowModelCancle = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFlowModelDel = new System.Windows.Forms.ToolStripMenuItem();
			this.imageListMain = new System.Windows.Forms.ImageList(this.components);
			this.panelTitle = new System.Windows.Forms.Panel();
			this.btnSearch = new System.Windows.Forms.Button();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.panelTreeView = new System.Windows.Forms.Panel();
			this.contextMenu1.SuspendLayout();
			this.panelTitle.SuspendLayout();
			this.panelTreeView.SuspendLayout();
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
			this.treeView1.Size = new System.Drawing.Size(360, 408);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			// 
			// contextMenu1
			// 
			this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemOpen,
            this.menuItemFlowModelPuse,
            this.menuItemFlowModelRestart,
            this.menuItemFlowModelRelease,
            this.menuItemFlowModelCancle,
            this.menuItemFlowModelDel});
			this.contextMenu1.Name = "contextMenu1";
			this.contextMenu1.Size = new System.Drawing.Size(119, 136);
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOpen.Image")));
			this.menuItemOpen.Name = "menuItemOpen";
			this.menuItemOpen.Size = new System.Drawing.Size(118, 22);
			this.menuItemOpen.Text = "打开";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemFlowModelPuse
			// 
			this.menuItemFlowModelPuse.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFlowModelPuse.Image")));
			this.menuItemFlowModelPuse.Name = "menuItemFlowModelPuse";
			this.menuItemFlowModelPuse.Size = new System.Drawing.Size(118, 22);
			this.menuItemFlowModelPuse.Text = "暂停使用";
			this.menuItemFlowModelPuse.Click += new System.EventHandler(this.menuItemFlowModelPuse_Click);
			// 
			// menuItemFlowModelRestart
			// 
			this.menuItemFlowModelRestart.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFlowModelRestart.Image")));
			this.menuItemFlowModelRestart.Name = "menuItemFlowModelRestart";
			this.menuItemFlowModelRestart.Size = new System.Drawing.Size(118, 22);
			this.menuItemFlowModelRestart.Text = "重新启用";
			this.menuItemFlowModelRestart.Click += new System.EventHandler(this.menuItemFlowModelRestart_Click);
			// 
			// menuItemFlowModelRelease
			// 
			this.menuItemFlowModelRelease.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFlowModelRelease.Image")));
			this.menuItemFlowModelRelease.Name = "menuItemFlowModelRelease";
			this.menuItemFlowModelRelease.Size = new System.Drawing.Size(118, 22);
			this.menuItemFlowModelRelease.Text = "发布";
			this.menuItemFlowModelRelease.Click += new System.EventHandler(this.menuItemFlowModelRelease_Click);
			// 
			// menuItemFlowModelCancle
			// 
			this.menuItemFlowModelCancle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFlowModelCancle.Image")));
			this.menuItemFlowModelCancle.Name = "menuItemFlowModelCancle";
			this.menuItemFlowModelCancle.Size = new System.Drawing.Size(118, 22);
			this.menuItemFlowModelCancle.Text = "取消发布";
			this.menuItemFlowModelCancle.Click += new System.EventHandler(this.menuItemFlowModelCancle_Click);
			// 
			// menuItemFlowModelDel
			// 
			this.menuItemFlowModelDel.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFlowModelDel.Image")));
			this.menuItemFlowModelDel.Name = "menuItemFlowModelDel";
			this.menuItemFlowModelDel.Size = new System.Drawing.Size(118, 22);
			this.menuItemFlowModelDel.Text = "删除";
			this.menuItemFlowModelDel.Click += new System.EventHandler(this.menuItemFlowModelDel_Click);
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
			this.panelTitle.Size = new System.Drawing.Size(360, 40);
			this.panelTitle.TabIndex = 1;
			this.panelTitle.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// btnSearch
			// 
			this.btnSearch.ImageIndex = 21;
			this.btnSearch.ImageList = this.imageListMain;
			this.btnSearch.Location = new System.Drawing.Point(96, 8);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(24, 24);
			this.btnSearch.TabIndex = 5;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(6, 8);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(72, 21);
			this.txtSearch.TabIndex = 4;
			// 
			// panelTreeView
			// 
			this.panelTreeView.Controls.Add(this.treeView1);
			this.panelTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelTreeView.Location = new System.Drawing.Point(0, 40);
			this.panelTreeView.Name = "panelTreeView";
			this.panelTreeView.Size = new System.Drawing.Size(360, 408);
			this.panelTreeView.TabIndex = 2;
			// 
			// FlowModelTreeView
			// 
			this.Controls.Add(this.panelTreeView);
			this.Controls.Add(this.panelTitle);
			this.Name = "FlowModelTreeView";
			this.Size = new System.Drawing.Size(360, 448);
			this.contextMenu1.ResumeLayout(false);
			this.panelTitle.ResumeLayout(false);
			this.panelTitle.PerformLayout();
			this.panelTreeView.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Run

		/// <summary>
		/// Control.Refresh is overridden so that callers, including the menu handlers, can rebuild
		/// the tree. The rebuild is skipped until both handles exist, so a call before the control
		/// is shown only repaints.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh ();
			if(this.Created && this.treeView1.Created)
			{
				LoadData();
			}
		}

		#region Functions
		/// <summary>
		/// Clears the tree and builds one root node with four children. They are added in the order
		/// macro (2), configuration (4), mail binding (6) and instances (5), because the instances
		/// node is added after the mail node. Each child's Tag is "demoaccount|N", separated by a
		/// pipe and not a dot. Their image indexes are 25 and 5, and the root's is 15, and
		/// TreeViewClick has no branch for these, so selecting them only resets the toolbar to 10.
		/// </summary>
		private void LoadData()
		{
			// Clearing and expanding nodes would otherwise raise AfterSelect and AfterExpand and
			// open views halfway through the rebuild.
			bCurrentAction=true;
			this.treeView1.Nodes.Clear();
			System.String strAccountID="demoaccount";
			TreeNode rootNode = new TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00156"));//所有账套
			rootNode.Tag="000000000000000000";
			rootNode.ImageIndex=15;
			rootNode.SelectedImageIndex=15; 

			TreeNode flowItemTempNode = new TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.001900"));//宏
			flowItemTempNode.Tag=strAccountID+"|"+2.ToString();
			flowItemTempNode.ImageIndex = 25;
			flowItemTempNode.SelectedImageIndex = 25;
			rootNode.Nodes.Add(flowItemTempNode);

			TreeNode flowItemNode = new TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00150"));//流程配置
			flowItemNode.Tag=strAccountID+"|"+4.ToString();
			flowItemNode.ImageIndex = 5;
			flowItemNode.SelectedImageIndex = 5; 
			rootNode.Nodes.Add(flowItemNode);

			TreeNode flowNodelistMain = new TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00179"));//流程实例
			flowNodelistMain.Tag=strAccountID+"|"+5.ToString();
			flowNodelistMain.ImageIndex = 5;
			flowNodelistMain.SelectedImageIndex = 5; 

			TreeNode flowSendMailNodelistMain = new TreeNode(ProcessResourceManager.GetString("U8.WF.Admin.sendmailusernotfound.001"));//邮件绑定
			flowSendMailNodelistMain.Tag=strAccountID+"|"+6.ToString();
			flowSendMailNodelistMain.ImageIndex = 5;
			flowSendMailNodelistMain.SelectedImageIndex = 5; 
			rootNode.Nodes.Add(flowSendMailNodelistMain);
			rootNode.Nodes.Add(flowNodelistMain);
			// The root is expanded before it is added, so it appears already open.
			rootNode.Expand();
			this.treeView1.Nodes.Add(rootNode);

			bCurrentAction=false;
		} 

		/// <summary>刷新已发布的节点，包括文本内容和图片内容</summary>
		private void RefreshReleasedNode(string strAccountID, string strYear, string strFlowID)
		{
			// Looks up the released name and version and builds the label "Name(Version)", for
			// example "Leave(3)". It then walks down the tree: the top-level node whose Tag equals
			// the account id, then its child "account.year", then that child's release folder
			// "account.year..1". In that folder it renames the node keyed "account.year.flow.1".
			// With account "acc", year "yr" and flow "f7", the folder key is "acc.yr..1" and the
			// node key is "acc.yr.f7.1".
			bool bFind = false;
			bool bNameFind = false;
			//已发布的流程名称版本————流程定义界面右上角显示的流程名称版本
			string strReleaseFlowName="";
			string strReleaseVersion="";
			bool b=FlowModel.GetReleaseProcessNameAndVersion(LoginInfo.getWFConString(),strAccountID,strYear,strFlowID,ref strReleaseFlowName, ref strReleaseVersion);
			
			string strReleaseProcessDisplayName=strReleaseFlowName+"("+strReleaseVersion+")";
			string strKey1,strKey2;
			strKey1 = strAccountID+"."+strYear+".."+1.ToString();
			strKey2 = strAccountID+"."+strYear+"."+strFlowID+"."+1.ToString();

			TreeNode accountNode = new TreeNode();
			TreeNode yearNode = new TreeNode();
			TreeNode releaseFolderNode = new TreeNode();
			foreach (TreeNode tempAccountNode in this.treeView1.Nodes)
			{
				if (tempAccountNode.Tag.ToString().Equals(strAccountID))
				{
					accountNode = tempAccountNode;
					break;
				}
			}
			if (accountNode.Tag.ToString().Equals(strAccountID))
			{
				foreach(TreeNode tempYearNode in accountNode.Nodes)
				{
					if (tempYearNode.Tag.ToString().Equals(strAccountID+"."+strYear))
					{
						yearNode = tempYearNode;
						break;
					}
				}
			}
			if (yearNode.Tag.ToString().Equals(strAccountID+"."+strYear))
			{
				foreach(TreeNode tempReleaseFolderNode in yearNode.Nodes)
				{
					if (tempReleaseFolderNode.Tag.ToString().Equals(strAccountID+"."+strYear+".."+1.ToString()))
					{
						releaseFolderNode = tempReleaseFolderNode;
						break;
					}
				}
			}
			if (releaseFolderNode.Tag.ToString().Equals(strAccountID+"."+strYear+".."+1.ToString()))
			{
				if  (CompareTag(releaseFolderNode,strKey2,strReleaseProcessDisplayName))
				{
					return;
				}
			}
			
		}

		/// <summary>
		/// A depth-first, pre-order search that renames the first node whose Tag text equals key
		/// and then stops. It calls ToString on every visited Tag, so each node in the subtree
		/// needs a non-null Tag.
		/// </summary>
		private bool CompareTag(TreeNode treeNode, string key,string displayname)
		{
			if(treeNode.Tag.ToString()==key)
			{
				treeNode.Text = displayname;
				return true;
			}
			else
			{
				foreach(TreeNode temp in treeNode.Nodes)
				{
					if( CompareTag(temp,key,displayname) )
						return true;
				}
				return false;
			}
		}

	

		/// <summary>GetFlowNode</summary>
		private TreeNode GetFlowNode(string accountID,string year,TreeNode flowNode)
		{
			// Passes 0 as the fourth argument to FlowModel.GetFlowNode, where GetReleasedFlowNode
			// passes 1. The includeDEL setting is passed through in both.
			return UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowNode(
									accountID,
									year,
									flowNode,0, includeDEL);
		}

        /// <summary>GetReleasedFlowNode</summary>
        private TreeNode GetReleasedFlowNode(string accountID,string year,TreeNode flowNode)
		{
			return UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowNode(
									accountID,
									year,
									flowNode, 1, includeDEL);

        }
		private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}
		#endregion

		#endregion
		/// <summary>
		/// A right-click selects the node under the cursor, works out which lifecycle items to show
		/// and opens the menu. Any other button switches the host form's toolbar to match the
		/// flow's release status and hides Open.
		/// </summary>
		private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			
			//显示选中的节点
			TreeNode focusNode = this.treeView1.GetNodeAt(e.X,e.Y);
			if(e.Button ==System.Windows.Forms.MouseButtons.Right)//判断鼠标右键
			{
				menuItemOpen.Enabled=true;
				menuItemOpen.Visible=true;
				if(focusNode==null)
				{
					menuItemOpen.Enabled=true;
					menuItemOpen.Visible=true;
				}
				else
				{
					menuItemFlowModelPuse.Enabled=false;
					menuItemFlowModelPuse.Visible=false;
					menuItemFlowModelRestart.Enabled=false;
					menuItemFlowModelRestart.Visible=false;
					menuItemFlowModelRelease.Enabled=false;
					menuItemFlowModelRelease.Visible=false;
					menuItemFlowModelCancle.Enabled=false;
					menuItemFlowModelCancle.Visible=false;
					menuItemFlowModelDel.Enabled=false;
					menuItemFlowModelDel.Visible=false;
					// The node under the cursor must become the selected node, because every menu
					// click handler acts on treeView1.SelectedNode and not on the click position.
					treeView1.SelectedNode=focusNode;
					if(focusNode.ImageIndex==19 || focusNode.ImageIndex==18)//流程文件夹 以发布状态流程模型文件夹
					{
						menuItemFlowModelPuse.Enabled=false;
						menuItemFlowModelPuse.Visible=false;
						menuItemFlowModelRestart.Enabled=false;
						menuItemFlowModelRestart.Visible=false;
						menuItemFlowModelRelease.Enabled=false;
						menuItemFlowModelRelease.Visible=false;
						menuItemFlowModelCancle.Enabled=false;
						menuItemFlowModelCancle.Visible=false;
						menuItemFlowModelDel.Enabled=false;
						menuItemFlowModelDel.Visible=false;
					}	
					if(focusNode.ImageIndex==1)//流程模型
					{		
						if (focusNode != null&& focusNode.Tag != null)
						{
							// A tag ending in ".1" marks the current version. For "acc.yr.f7.1",
							// Split gives four parts, so acc, yr and f7 are passed to
							// GetFlowModelStatus.
							if(focusNode.Tag.ToString().EndsWith("."+ 1.ToString()))//当前版本流程模型
							{
								menuItemFlowModelRelease.Enabled=false;
								menuItemFlowModelRelease.Visible=false;
								//获取用户选择的key值
								string accID = "";
								string year = "";
								string flowid = "";
								string[] folderTags = focusNode.Tag.ToString().Split('.');
								// A tag with fewer than four segments leaves every lifecycle item
								// hidden.
								if(folderTags.Length>3)
								{                            
									accID = folderTags[0];
									year = folderTags[1];
									flowid = folderTags[2];
									int releaseStatus = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelStatus(LoginInfo.getWFConString(),accID,year,flowid);
									// Each status shows its own set of items. Status 2, and any
									// value not listed here, leaves them all hidden.
									switch (releaseStatus)
									{
										case -1://从取消发布状态
											menuItemFlowModelPuse.Enabled=true;
											menuItemFlowModelPuse.Visible=true;
											menuItemFlowModelRestart.Enabled=true;
											menuItemFlowModelRestart.Visible=true;
											menuItemFlowModelCancle.Enabled=true;
											menuItemFlowModelCancle.Visible=true;
											break;
										case 0://发布状态
											menuItemFlowModelPuse.Enabled=true;
											menuItemFlowModelPuse.Visible=true;
											menuItemFlowModelCancle.Enabled=true;
											menuItemFlowModelCancle.Visible=true;
											break;
										case 1://未发布状态
											menuItemFlowModelRestart.Enabled=true;
											menuItemFlowModelRestart.Visible=true;
											menuItemFlowModelCancle.Enabled=true;
											menuItemFlowModelCancle.Visible=true;
											break;
										case 2://已禁用
											menuItemFlowModelPuse.Enabled=false;
											menuItemFlowModelPuse.Visible=false;
											menuItemFlowModelRestart.Enabled=false;
											menuItemFlowModelRestart.Visible=false;
											menuItemFlowModelRelease.Enabled=false;
											menuItemFlowModelRelease.Visible=false;
											menuItemFlowModelCancle.Enabled=false;
											menuItemFlowModelCancle.Visible=false;
											break;
									}
								}
							}
							else//发布版本流程模型
							{
								menuItemFlowModelPuse.Enabled=false;
								menuItemFlowModelPuse.Visible=false;
								menuItemFlowModelRestart.Enabled=false;
								menuItemFlowModelRestart.Visible=false;
								menuItemFlowModelRelease.Enabled=false;
								menuItemFlowModelRelease.Visible=false;
								menuItemFlowModelCancle.Enabled=false;
								menuItemFlowModelCancle.Visible=false;
							}
							// This check runs after the branches above. A tag ending in ".0"
							// therefore always ends with Release as the only visible lifecycle
							// item.
							if(focusNode.Tag.ToString().EndsWith("."+ 0.ToString()))
							{
								//获取用户选择的key值
								menuItemFlowModelRelease.Enabled=true;
								menuItemFlowModelRelease.Visible=true;	
								menuItemFlowModelPuse.Enabled=false;
								menuItemFlowModelPuse.Visible=false;
								menuItemFlowModelRestart.Enabled=false;
								menuItemFlowModelRestart.Visible=false;	
								menuItemFlowModelCancle.Enabled=false;
								menuItemFlowModelCancle.Visible=false;
							}
						}
					}
				}
				// The click point is relative to the tree, but the menu is placed relative to this
				// control. Adding 40 covers the height of panelTitle above the tree.
				contextMenu1.Show(this,new Point(e.X,e.Y+40));
			}
			else
			{
				//获取用户选择的key值
				string accID = "";
				string year = "";
				string flowid = "";
				if (focusNode != null && focusNode.Tag != null)
				{
					string[] folderTags = focusNode.Tag.ToString().Split('.');
					if(folderTags.Length>3)
					{
						accID = folderTags[0];
						year = folderTags[1];
						flowid = folderTags[2];
						// An empty third segment, as in "acc.yr..1", means the node is a folder
						// and not a flow, so the folder toolbar code 24 is used.
						if(flowid!="")
						{
							int releaseStatus = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelStatus(
								LoginInfo.getWFConString(),accID,year,flowid);
							switch(releaseStatus)
							{
								case 0://已发布
									// A released current version gets its own toolbar, and any
									// other released version gets toolbar 15, the same as the
									// disabled states.
									if (focusNode.Tag.ToString().EndsWith("."+ 1.ToString()))//当前版本
									{
										if((AdminMain)this.ParentForm!=null)
										{
											((AdminMain)this.ParentForm).ToolBarVisible(TreeViewNodeType.FlowModelReleasedCurrent);
										}
									}
									else
									{
										((AdminMain)this.ParentForm).ToolBarVisible(15);
									}
									break;
								case 1://未发布
									if((AdminMain)this.ParentForm!=null)
									{
										((AdminMain)this.ParentForm).ToolBarVisible(14);
									}
									break;
								case 2://已禁用
									if((AdminMain)this.ParentForm!=null)
									{
										((AdminMain)this.ParentForm).ToolBarVisible(15);
									}
									break;
								case -1://发布禁用
									if((AdminMain)this.ParentForm!=null)
									{
										((AdminMain)this.ParentForm).ToolBarVisible(15);
									}
									break;
							}
						}
						else
						{
							if((AdminMain)this.ParentForm!=null)
							{
								((AdminMain)this.ParentForm).ToolBarVisible(24);
							}

						}
					}				
				}
				
				// Open is hidden after a non-right click, so it appears only when the right-click
				// path sets it again.
				menuItemOpen.Enabled=false;
				menuItemOpen.Visible=false;		
				
			}
			
		}

		/// <summary>
		/// For folder nodes (image 18 or 19), expanding sets the selected icon to 18, expands the
		/// parent and expands every descendant. The collapsed branch sets 19.
		/// </summary>
		private void treeView1_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( bCurrentAction )
				return;

			treeView1.SelectedNode= e.Node;

			if(e.Node.ImageIndex==19 || e.Node.ImageIndex==18) //流程文件夹
			{
				if(e.Node.IsExpanded)
				{
					e.Node.SelectedImageIndex = 18;
					if( e.Node.Parent != null )
					{
						e.Node.Parent.Expand();
					}
					e.Node.ExpandAll();
				}
				else 
				{
					e.Node.SelectedImageIndex = 19;
				}
			}  
		}
		/// <summary>
		/// Uses the same logic as AfterExpand. After a collapse IsExpanded is false, so in practice
		/// it sets the selected icon back to 19.
		/// </summary>
		private void treeView1_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( bCurrentAction )
				return;
			
			treeView1.SelectedNode = e.Node;

			if(e.Node.ImageIndex == 19 || e.Node.ImageIndex == 18) //流程文件夹
			{
				if(e.Node.IsExpanded)
				{
					e.Node.SelectedImageIndex = 18;
					if (e.Node.Parent != null)
					{
						e.Node.Parent.Expand();
					}
					e.Node.ExpandAll();
				}
				else 
				{
					e.Node.SelectedImageIndex = 19;
				}
			}
		}
		/// <summary>
		/// Folder nodes get the same icon handling as on expand. A flow model node (image 1) takes
		/// its flow id from its own tag and its folder key from its parent's tag, and shows that
		/// folder's FlowFolderList. Any other node is passed to TreeViewClick.
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if( bCurrentAction )
				return;
			treeView1.SelectedNode = e.Node;

			if(e.Node.ImageIndex==19 || e.Node.ImageIndex==18) //流程文件夹   图标改变
			{
				if(e.Node.IsExpanded)
				{
					if(e.Node.Parent != null)
					{
						e.Node.Parent.Expand();
					}
					e.Node.SelectedImageIndex = 18;
					e.Node.ExpandAll();
				}
				else 
				{
					e.Node.SelectedImageIndex = 19;
				}
            }
			//若当前节点已经切换成流程模型节点，展示流程模型内容
			TreeNode focusNode = treeView1.SelectedNode;
			if(focusNode.ImageIndex==1)//流程模型
			{
				//获取流程ID
				string strSelectFlowID="";
				string[] flowTags = focusNode.Tag.ToString().Split('.');
				strSelectFlowID = flowTags[2];
				SelectFlowID=strSelectFlowID;
				
				//获取文件夹
				focusNode=focusNode.Parent;
				string accID = "";
				string year = "";
				string flowid = "";
				int version =0;
				string[] folderTags = focusNode.Tag.ToString().Split('.');
				accID = folderTags[0];
				year = folderTags[1];
				flowid = folderTags[2];
				// The fourth segment of the parent tag must be numeric, or Convert.ToInt32 throws
				// a FormatException.
				version=Convert.ToInt32(folderTags[3]);
			
					
				// If the workplace already shows the same folder, only its SelectFlowID is
				// updated. Unlike TreeViewClick, this path does not call ShowProcessModel.
				if(Agency.GetWorkPlace().CurrentControl is FlowFolderList)
				{
				
					FlowFolderList fme = (FlowFolderList)Agency.GetWorkPlace().CurrentControl;
					fme.SelectFlowID=SelectFlowID;
					if(!fme.CheckFlowFolderListType(accID,year,flowid,version))
					{
						FlowFolderList flowFolderList= new FlowFolderList(accID,year,flowid,version);
						flowFolderList.Dock = DockStyle.Fill;
						flowFolderList.Show();
						Agency.GetWorkPlace().Refresh(flowFolderList);
						
					}
				}
				else
				{
					FlowFolderList flowFolderList= new FlowFolderList(accID,year,flowid,version);					
					flowFolderList.Dock= DockStyle.Fill;
					flowFolderList.Show();
					Agency.GetWorkPlace().Refresh(flowFolderList);
				}

			}
			else TreeViewClick(focusNode);
			
		}

		#region 
		/// <summary>active</summary>
		public void Active()
		{
			// Handlers are suppressed while this runs. If nothing is selected, the first root node
			// is selected and dispatched through TreeViewClick. With an empty tree, an
			// AccountYearList is shown. Exceptions go only to debug output, and the finally block
			// always clears the flag.
			bCurrentAction=true;
			treeView1.Select();
			try
			{
				TreeNode selecteNode = this.treeView1.SelectedNode;
				if (selecteNode == null)
				{
					if(treeView1.Nodes.Count > 0)
					{
						selecteNode = this.treeView1.Nodes[0];
						this.treeView1.SelectedNode = selecteNode;
					}
				}

				if(selecteNode!=null)
				{
					this.TreeViewClick(selecteNode);
				}
				else
				{
					AccountYearList accountYearList =new AccountYearList();
					accountYearList.Dock= DockStyle.Fill;
					accountYearList.Show();
					Agency.GetWorkPlace().Refresh(accountYearList);
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e.Message.ToString());
			}
			finally
			{
				bCurrentAction=false;
			}
		}
		#endregion

		#region
		/// <summary>
		/// Here bCurrentAction is false, so Expand also raises AfterExpand before the node is
		/// dispatched.
		/// </summary>
		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			focusNode.Expand();
			TreeViewClick(focusNode);
		}

	
		/// <summary>
		/// Resets the toolbar to code 10, then checks the node's ImageIndex in a series of separate
		/// if statements, each of which parses the tag and puts a new view into the workplace. The
		/// flow model branch reassigns node to its parent, so the later checks for 14, 12 and 11
		/// test the parent's image index.
		/// </summary>
		private void TreeViewClick(TreeNode node)
		{
			Agency.ToolBarVisible(10);

			// The root folder branch passes includeDEL to FlowFolderList. The 18/19 folder branch
			// below does not.
			if(node.ImageIndex==7 ||node.ImageIndex==6) //流程根文件夹
			{																	
				string accId="";
				string year="";
				string flowId="";
				int version=0;
				
				string[] folderTags = node.Tag.ToString().Split('.');
				accId=folderTags[0];
				year=folderTags[1];
				flowId=folderTags[2];
				version=Convert.ToInt32( folderTags[3]);
				
				FlowFolderList flowFolderList= new FlowFolderList(accId,year,flowId,version,includeDEL);
				flowFolderList.Dock= DockStyle.Fill;
				flowFolderList.Show();
				Agency.GetWorkPlace().Refresh(flowFolderList);
			}

			if(node.ImageIndex==18 ||node.ImageIndex==19) //流程文件夹  ,判断发布图片改变图片大小
			{																	
				string accId="";
				string year="";
				string flowId="";
				int version=0;
				
				string[] folderTags = node.Tag.ToString().Split('.');
				accId=folderTags[0];
				year=folderTags[1];
				flowId=folderTags[2];
				version=Convert.ToInt32( folderTags[3]);
				
				FlowFolderList flowFolderList= new FlowFolderList(accId,year,flowId,version);
				flowFolderList.Dock= DockStyle.Fill;
				flowFolderList.Show();
				Agency.GetWorkPlace().Refresh(flowFolderList);
			}

			//若当前节点已经切换成流程模型节点，展示流程模型内容

			if(node.ImageIndex==1)//流程模型
			{
				
				//获取流程ID
				string strSelectFlowID="";
				string[] flowTags = node.Tag.ToString().Split('.');
				strSelectFlowID = flowTags[2];
				SelectFlowID=strSelectFlowID;
				
				
				//获取文件夹
				node=node.Parent;
				string accId="";
				string year="";
				string flowId="";
				int version=0;
				
				string[] folderTags = node.Tag.ToString().Split('.');
				accId=folderTags[0];
				year=folderTags[1];
				flowId=folderTags[2];
				version=Convert.ToInt32( folderTags[3]);

				// Version 1 selects the released toolbar and Version "current". Any other version
				// selects the unreleased toolbar and an empty Version.
				if(version==1)
				{
					Agency.ToolBarVisible(TreeViewNodeType.FlowModelReleased);

				}
				else
				{
					Agency.ToolBarVisible(TreeViewNodeType.FlowModelUnrelease);
				}
				// If the workplace already shows the folder with this key, that list is reused and
				// only switches the displayed model. Otherwise a new list is built and replaces
				// it.
				if(Agency.GetWorkPlace().CurrentControl is FlowFolderList)
				{	//判断当前工作区中的列表 显示的账套文件夹是否当前操作的用户账套文件夹
					if(((FlowFolderList)Agency.GetWorkPlace().CurrentControl).CheckFlowFolderListType(accId,year,flowId,version))
					{
						if(version==1)
						{
							((FlowFolderList)Agency.GetWorkPlace().CurrentControl).Version="current";
						}
						else
						{
							((FlowFolderList)Agency.GetWorkPlace().CurrentControl).Version="";
						}
						((FlowFolderList)Agency.GetWorkPlace().CurrentControl).ShowProcessModel(strSelectFlowID);
					}
					else//不是的话刷新工作区
					{
						FlowFolderList flowFolderList= new FlowFolderList(accId,year,flowId,version);
						flowFolderList.Dock= DockStyle.Fill;
						flowFolderList.Show();
						if(version==1)
						{
							flowFolderList.Version="current";
						}
						else
						{
							flowFolderList.Version="";
						}
						// The model is chosen before the list is handed to the workplace, so the
						// list is first shown with the model already selected.
						flowFolderList.ShowProcessModel(strSelectFlowID);
						Agency.GetWorkPlace().Refresh(flowFolderList);
					}
				}
				else
				{
					FlowFolderList flowFolderList= new FlowFolderList(accId,year,flowId,version);					
					flowFolderList.Dock= DockStyle.Fill;
					flowFolderList.Show();
					if(version==1)
					{
						flowFolderList.Version="current";
					}
					else
					{
						flowFolderList.Version="";
					}
					flowFolderList.ShowProcessModel(strSelectFlowID);
					Agency.GetWorkPlace().Refresh(flowFolderList);
				}

			}

			if(node.ImageIndex==14)//流程实例
			{
				FlowInstanceList flowInstance= new FlowInstanceList();
				flowInstance.Dock= DockStyle.Fill;
				flowInstance.Show();
				Agency.GetWorkPlace().Refresh(flowInstance);
			}
			// Only the first two tag segments are used here. For tag "acc.yr", an AccountList is
			// opened for acc and yr with the fixed third argument 1.
			if(node.ImageIndex==12)//某一年
			{
				string accId="";
				string year="";
				string flowId="";
				int version=0;
				
				//获取文件夹
				string[] folderTags = node.Tag.ToString().Split('.');
				accId=folderTags[0];
				year=folderTags[1];
				
				AccountList accountList= new AccountList(accId,year,1);
				accountList.Dock= DockStyle.Fill;
				accountList.Show();
				Agency.GetWorkPlace().Refresh(accountList);
                
			}
			// Only the account segment is read, and an AccountYearList is opened with the fixed
			// second argument 1.
			if(node.ImageIndex==11)//年点
			{
				string accId="";

				//获取文件夹
				string[] folderTags = node.Tag.ToString().Split('.');
				accId=folderTags[0];
				
				AccountYearList accountYearList= new AccountYearList(accId,1);
				accountYearList.Dock= DockStyle.Fill;
				accountYearList.Show();
				Agency.GetWorkPlace().Refresh(accountYearList);
                
			}
		}
		
		#endregion

		#region 删除
		/// <summary>
		/// The selected tag needs four segments, with a numeric fourth one. If GetFlowModelForBool
		/// returns false, a message is shown, the tree is rebuilt and nothing is deleted. Otherwise
		/// the user confirms, CanDeletePublishModel must allow the delete, and version 0 passes
		/// false while any other version passes true. On success, the tree returned by
		/// Agency.GetFlowModelTreeView and the workplace are both reloaded.
		/// </summary>
		private void menuItemFlowModelDel_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			//获取用户选择的key值
			string accID = "";
			string year = "";
			string flowid = "";
			string[] folderTags = focusNode.Tag.ToString().Split('.');
			accID = folderTags[0];
			year = folderTags[1];
			flowid = folderTags[2];
			int version=Convert.ToInt32(folderTags[3]);
			//判断是否业务类型挂接流程实例
			if(!FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(),flowid))
			{
				MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"),ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
				Refresh();
				return;
			}
			if(MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.ConfirmDelete"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.confirmDeleteOrNot"), 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) 
				==DialogResult.Yes)
			{
				//删除流程
				bool b = false;
				if(UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.CanDeletePublishModel(LoginInfo.getWFConString(), flowid))
				{
					if (version == 0)
						b = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.DeletePublishModel(LoginInfo.getWFConString(),flowid,false);
					else
						b = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.DeletePublishModel(LoginInfo.getWFConString(),flowid,true);
				}
				else
				{
					MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.NotDelete"),ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.delfail"));
					return;
				}
				if(b)
				{
					Agency.GetFlowModelTreeView().Refresh();
					Agency.GetWorkPlace().Reload();
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// Unlike delete, release, restart and pause, this path skips the GetFlowModelForBool check
		/// and goes straight to confirmation. Cancel, or a false result from CancelPublish, leaves
		/// the tree unchanged.
		/// </summary>
		private void menuItemFlowModelCancle_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			//获取用户选择的key值
			string accID = "";
			string year = "";
			string flowid = "";
			string[] folderTags = focusNode.Tag.ToString().Split('.');
			accID = folderTags[0];
			year = folderTags[1];
			flowid = folderTags[2];
			if(MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00299"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00300"), 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) 
				==DialogResult.Yes)
			{
				bool b = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.CancelPublish(LoginInfo.getWFConString(),accID,year,flowid);
				if(b)
				{
					Agency.GetFlowModelTreeView().Refresh();
					Agency.GetWorkPlace().Reload();
				}
			}		
		}
		#endregion

		#region 
		/// <summary>
		/// After the GetFlowModelForBool check, the released process id is looked up with the
		/// login's account and year rather than the node's. If instances already exist, a
		/// VoucherList dialog lists them, and the release goes ahead only on Yes. Any other result
		/// returns without releasing.
		/// </summary>
		private void menuItemFlowModelRelease_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			//获取用户选择的key值
			string accID = "";
			string year = "";
			string flowid = "";
			string[] folderTags = focusNode.Tag.ToString().Split('.');
			accID = folderTags[0];
			year = folderTags[1];
			flowid = folderTags[2];
			
			//判断是否业务类型挂接流程实例
			if(!FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(),flowid))
			{
				MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"),ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
				Refresh();
				return;
			}

			string strReleaseProcessPDID = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetReleaseProcessPDID(LoginInfo.getWFConString(),LoginInfo.getAccID(),LoginInfo.getYear(),flowid);	
			List<WFInstance> instances = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowInstance.GetExistInstance(LoginInfo.getWFConString(), strReleaseProcessPDID,LoginInfo.getYear(), LoginInfo.getAccID());
			bool bRelease = false;
			if(instances.Count>0)
			{
				Dictionary<string, string> dictCfg = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowInstance.GetCfgFromAuditBizObjects(LoginInfo.getWFConString(),instances[0].VoucherType);
				VoucherList voucherList = new VoucherList();
				voucherList.FlowID=flowid;
				voucherList.Inst=instances;
				voucherList.Cfg=dictCfg;
				voucherList.ShowDialog();
				if(voucherList.DialogResult==DialogResult.Yes)
					bRelease = ReleaseProcess(flowid, accID, year);
				else
					return;
			}
			else
			{
				bRelease = ReleaseProcess(flowid, accID, year);
			}
			
			if(bRelease)
			{
				Dictionary<string,string> dictReleaseInfo=new Dictionary<string,string>();
				// JudgeReleaseProcess fills the dictionary read through the "flowname" and
				// "version" keys. If it returns false after a successful release, no message is
				// shown and the tree is not rebuilt.
				if( FlowModel.JudgeReleaseProcess(ref dictReleaseInfo,LoginInfo.getWFConString(),accID,year,flowid) )
				{
					String strCaption = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
					String strMessage = String.Format(ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00399"), dictReleaseInfo["flowname"], dictReleaseInfo["version"]);
					DialogResult dr = MessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					// The released node is removed before LoadData rebuilds the tree, and then the
					// workplace and toolbar are reset.
					focusNode.Remove();
					LoadData();
					Agency.GetWorkPlace().Reload();
					Agency.ToolBarVisible(10);
				}
			}
			else
			{
				String strCaption = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
				String strMessage = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
				DialogResult dr = MessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Publishes permissions before the data model. If permission publishing fails, it logs,
		/// shows a warning and returns false without publishing the model. Otherwise the result is
		/// whatever PublishDataModel returns for this flow, account, year and application server.
		/// </summary>
		private bool ReleaseProcess(string strFlowID,string strAccountID,string strYear)
		{
			String OLEConn = FlowModel.GetOLEConnctionStr(LoginInfo.getAccountConstring());
			string strWFConn = LoginInfo.getWFConString();
			bool isSuccess=AuthManager.PublishAuth(strFlowID, "demo", OLEConn, strWFConn);
			//权限发布成功,发布模版
			if(!isSuccess)
			{			
				ConsoleLogHelper.LogInfo("权限发布失败");
				String strCaption = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
				String strMessage = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
				DialogResult dr = MessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager pmmm = new UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager(LoginInfo.getU8Login());
			return pmmm.PublishDataModel(strFlowID,strAccountID,strYear,LoginInfo.getAppServer());
		}

		#endregion

		#region 重新启用和发布
		/// <summary>
		/// Passes the same GetFlowModelForBool check as delete, then asks for confirmation and
		/// calls ReusePublish. Both views are reloaded only when that call returns true.
		/// </summary>
		private void menuItemFlowModelRestart_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			//获取用户选择的key值
			string accID = "";
			string year = "";
			string flowid = "";
			string[] folderTags = focusNode.Tag.ToString().Split('.');
			accID = folderTags[0];
			year = folderTags[1];
			flowid = folderTags[2];
			//判断是否业务类型挂接流程实例
			if(!FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(),flowid))
			{
				MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"),ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
				Refresh();
				return;
			}
			if(MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00295"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00296"), 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) 
				==DialogResult.Yes)
			{
				bool b = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.ReusePublish(LoginInfo.getWFConString(),accID,year,flowid);
				if(b)
				{

					Agency.GetFlowModelTreeView().Refresh();
					Agency.GetWorkPlace().Reload();
				}
			}		
		}
		#endregion

		#region 暂停使用和发布
		/// <summary>
		/// Follows the same check, confirm and reload steps as restart, but calls PausePublish.
		/// </summary>
		private void menuItemFlowModelPuse_Click(object sender, System.EventArgs e)
		{
			TreeNode focusNode = treeView1.SelectedNode;
			//获取用户选择的key值
			string accID = "";
			string year = "";
			string flowid = "";
			string[] folderTags = focusNode.Tag.ToString().Split('.');
			accID = folderTags[0];
			year = folderTags[1];
			flowid = folderTags[2];
			//判断是否业务类型挂接流程实例
			if(!FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(),flowid))
			{
				MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"),ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
				Refresh();
				return;
			}
			if(MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00293"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00294"), 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) 
				==DialogResult.Yes)
			{
				bool b = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.PausePublish(LoginInfo.getWFConString(),accID,year,flowid);
				if(b)
				{
					Agency.GetFlowModelTreeView().Refresh();
					Agency.GetWorkPlace().Reload();
				}
			}		
		}

		#endregion

		#region 搜索
		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			GoSearch();
		}
		/// <summary>
		/// Text that is empty or only whitespace is ignored. The untrimmed text is searched, so
		/// spaces around the term are part of what must match.
		/// </summary>
		private void GoSearch()
		{
			if (this.txtSearch.Text.Trim() != "")
			{
				CallRecursive(treeView1,txtSearch.Text);
			}
		}
		/// <summary>
		/// Uses Invoke so that a search started off the UI thread runs on the thread that owns the
		/// controls.
		/// </summary>
		private void ThreadTask_Search()
		{
			this.Invoke(new LayoutFactory.RunableDelegate(GoSearch));
		}

		/// <summary>
		/// Holds nodes that have already been matched and are skipped in later searches, so each
		/// Enter moves to the next match. For example, if two nodes contain "Leave", the first
		/// search selects the first and the second search selects the second. A third search finds
		/// nothing and asks whether to start again.
		/// </summary>
		List<TreeNode> SearchedNodes = new List<TreeNode>();
		/// <summary>
		/// Set by CompareRecursive once a match has been selected. It stops the rest of the
		/// traversal and is checked by CallRecursive to decide whether to report no match.
		/// </summary>
		bool IsFind = false;

		/// 查找指定TreeView控件中是否存在指定的值
		private void CompareRecursive(TreeNode treeNode,string key)
		{
			// A pre-order walk that highlights and selects the first node whose text contains key
			// and is not in SearchedNodes, then stops. Every node visited without matching is
			// painted white, which also clears the highlight of an earlier match, because that
			// node is now skipped.
			IsFind = false;
			AuditLogList.OutputDebugStringSendMailAdmin(treeNode.Text);
			if (FlowModelTreeView.CompareStrings(treeNode.Text, key) >= 0&&(SearchedNodes==null|| !SearchedNodes.Contains(treeNode)))
			{
				this.treeView1.Focus();
				this.treeView1.SelectedNode = treeNode;
				this.treeView1.SelectedNode.BackColor = Color.LightSteelBlue;		
				SearchedNodes.Add(treeNode);	
				IsFind = true;				
				return;
			}
			else
			{
				treeNode.BackColor = Color.White;
			}
			foreach(TreeNode tn in treeNode.Nodes)
			{
				if(IsFind)
					return;
				CompareRecursive(tn,key); 
			}
		}

		//返回第二个字符串在第一个字符串中的位置，不包含时为-1
		private static int CompareStrings(string str1, string str2) 
		{ 
			// Uses String.IndexOf(string), which is case-sensitive and culture-sensitive. An empty
			// key would return 0, but GoSearch never passes a blank one.
			return str1.IndexOf(str2); 
		} 

		//递归遍历方法 
		private void CallRecursive(TreeView treeView,string key) 
		{ 
			TreeNodeCollection nodeCollection = treeView.Nodes; 

			foreach (TreeNode n in nodeCollection) 
			{ 

				CompareRecursive(n,key); 
				
			} 
			// OK clears SearchedNodes, so the next search starts again from the top. Cancel keeps
			// the list, so the next search reports no match again.
			if(!IsFind)
			{
				DialogResult result = MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.SolutionManager.Search"),ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00190"),MessageBoxButtons.OKCancel);
				if(result==DialogResult.OK)
				{
					SearchedNodes.Clear();
				}
			}
		}
		#endregion

		#region panelTitle事件处理
		/// <summary>
		/// Keeps the search button 2 pixels from the right edge and stretches the text box. At a
		/// width of 360, the button's Left is 360-24-2 = 334 and the text box width is 360-24-10 =
		/// 326.
		/// </summary>
		private void panelTitle_Resize(object sender, System.EventArgs e)
		{
			btnSearch.Left=panelTitle.Width-btnSearch.Width-2;
			txtSearch.Width=panelTitle.Width-btnSearch.Width-10;
		}
		#endregion


	}
}
