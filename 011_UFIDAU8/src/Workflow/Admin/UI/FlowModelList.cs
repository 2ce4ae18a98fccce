/*
 * A Windows Forms user control that lists folder and flow entries in a ListView and opens the next
 * view when an entry is selected. One constructor fills the list from the children of a tree node,
 * another from items returned by FlowInstance.GetTopListViewItem. Selecting a folder entry (image
 * 19) builds a new FlowModelList for that node, and selecting a flow entry (image 1) opens a
 * FlowInstanceList; either view is handed to Agency.GetWorkPlace().Refresh. Pressing F1 on the
 * control or on its list calls Agency.ShowHelp.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI.Contraller;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// FlowModelList 是 Workflow 工作流系统的流程管理界面。
    /// </summary>
    public class FlowModelList : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.Windows.Forms.ListView listView1;
        /// <summary>
        /// Owns the image list created in InitializeComponent, so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageListMain;
        private Bitmap[] BMPs;

        private string Kind = "";
        private string Year = "";
        private string AccountID = "";

        /// <summary>
        /// Stays at 2 only with the parameterless constructor; the other constructors overwrite it
        /// and pass it on to any nested FlowModelList.
        /// </summary>
        private int Type = 2;

        // 控件的初始化构造函数
        public FlowModelList()
        {
            InitializeComponent();
        }

        public FlowModelList(string accountID, string year,TreeNode node,int iType)
        {
            // InitializeComponent must run first, because ShowListView and the KeyUp hookups use
            // listView1, which it creates.
            this.InitializeComponent();

            this.AccountID = accountID;
            this.Year = year;
            this.Type = iType;

            // Replaces the designer's single placeholder item with the node's children.
            this.ShowListView(node);
            this.listView1.KeyUp += new KeyEventHandler(this.listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(FlowModelList_KeyUp);
        }

        /// <summary>
        /// Handles the control itself; listView1_KeyUp repeats it so F1 works whichever of the two
        /// has focus.
        /// </summary>
        private void FlowModelList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }
        private void listView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }
        public FlowModelList(string accountID, string year,string kind,int iType)
        {
            this.InitializeComponent();

            this.AccountID = accountID;
            this.Year = year;
            this.Kind = kind;
            this.Type = iType;

            // Clears the placeholder item first; if the fetch returns null or an empty list, the
            // view stays empty.
            this.listView1.Items.Clear();
            FlowInstance flow = new FlowInstance();
            ArrayList topItems = flow.GetTopListViewItem(accountID,year,kind);

            if (topItems != null && topItems.Count > 0)
            {
                foreach (ListViewItem lvItem in topItems)
                {
                    this.listView1.Items.Add(lvItem);
                }
            }
            this.listView1.KeyUp += new KeyEventHandler(this.listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(FlowModelList_KeyUp);
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

	

        #region 初始化控件

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器 
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlowModelList));
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("目录", 18)});
            this.listView1.LargeImageList = this.imageListMain;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(384, 264);
            this.listView1.SmallImageList = this.imageListMain;
            this.listView1.TabIndex = 0;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // imageListMain
            // 
            this.imageListMain.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FlowModelList
            // 
            this.Controls.Add(this.listView1);
            this.Name = "FlowModelList";
            this.Size = new System.Drawing.Size(384, 264);
            this.ResumeLayout(false);

        }
        #endregion

        private void ShowListView(TreeNode node)
        {
            this.listView1.Items.Clear();
            string accountID="";
            string year="";
            string kind="";
            int folderID=0;
            // The tag is read as dot-separated text whose first two parts are account and year; a
            // tag with fewer than two parts throws IndexOutOfRangeException, and a null tag throws
            // NullReferenceException.
            string[] r = node.Tag.ToString().Split('.');
            accountID = r[0];
            year = r[1];

            if (node.Nodes != null && node.Nodes.Count > 0)
            {
                foreach (TreeNode subNode in node.Nodes)
                {
                    // Children with image 18 or 19 become folder entries, always shown with image
                    // 19, and keep the TreeNode itself as their Tag so a selection can drill into
                    // its children.
                    if (subNode.ImageIndex == 18 || subNode.ImageIndex == 19)
                    {
                        ListViewItem lvItem = new ListViewItem( new string[] { subNode.Text }, -1, Color.Empty, Color.White, null);
                        lvItem.Tag = subNode;
                        lvItem.ImageIndex = 19;
                        this.listView1.Items.Add(lvItem);
                    }
                    else if (subNode.ImageIndex == 1)
                    {
                        ListViewItem lvItem = new ListViewItem(new string[] { subNode.Text }, -1, Color.Empty, Color.White, null);
                        // Flow entries keep only the tag text, which
                        // listView1_SelectedIndexChanged later splits into parts.
                        lvItem.Tag = subNode.Tag.ToString();
                        lvItem.ImageIndex = 1;
                        this.listView1.Items.Add(lvItem);
                    }
                    else
                    {
                        System.Console.WriteLine("111");
                    }
                }
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView lv = (ListView)sender;
            if (lv.SelectedItems != null && lv.SelectedItems.Count > 0)
            {
                // The item's image index, set in ShowListView, decides its kind: 19 for a folder
                // and 1 for a flow.
                if (lv.SelectedItems[0].ImageIndex == 19)
                {
                    // The cast relies on folder entries storing a TreeNode as their Tag; the new
                    // list reuses this control's account, year and Type rather than the values in
                    // the node's tag.
                    FlowModelList fl = new FlowModelList(this.AccountID, this.Year, (TreeNode)lv.SelectedItems[0].Tag, this.Type);
                    fl.Dock = DockStyle.Fill;
                    fl.Show();
                    Agency.GetWorkPlace().Refresh(fl);
                }
                else if (lv.SelectedItems[0].ImageIndex == 1)
                {
                    string accountID = "";
                    string year = "";
                    string kind = "";
                    int folderID = 0;
                    // The tag is expected as account.year.kind.folder; for example "A.B.C.5" gives
                    // kind "C" and folderID 5, while a non-numeric fourth part makes
                    // Convert.ToInt32 throw FormatException.
                    string[] r = lv.SelectedItems[0].Tag.ToString().Split('.');
                    accountID = r[0];
                    year = r[1];
                    kind = r[2];
                    folderID = Convert.ToInt32(r[3]);
                 
                    // Only account, year and kind are passed to the instance list.
                    FlowInstanceList fm = new FlowInstanceList(accountID,year,kind);
                    fm.Dock = DockStyle.Fill;
                    fm.Show();
                    Agency.GetWorkPlace().Refresh(fm);
                }
                else
                {
                    System.Console.WriteLine("111");
                }
            }

        }
    }
}
