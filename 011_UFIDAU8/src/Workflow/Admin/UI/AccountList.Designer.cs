using System;
using System.Drawing;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;
using peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Summary description for AccountList.
    /// </summary>
    public class AccountList : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ListView listView1;
        private System.ComponentModel.IContainer components;
        private ImageList imageListMain;


        private string AccountID = "";
        private string Year = "";
        private int Type = 0;

        public AccountList()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        public AccountList(string accountID, string year, int iType)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            listView1.Items.Clear();
            Year = year;
            AccountID = accountID;
            Type = iType;

            string beginYear = "";

            ListViewItem item;

            item = new ListViewItem(new string[] { ProcessResourceManager.GetString("U8.WF.Admin.accountlist.00049") }, -1, System.Drawing.Color.Empty, System.Drawing.Color.White, null);
            item.Tag = accountID + "." + Year + "." + beginYear + "." + "1";
            item.ImageIndex = ImageKeyList.FlowUsed;
            item.StateImageIndex = ImageKeyList.FlowUsed;
            listView1.Items.Add(item);


            if (Type != 2)
            {
                item = new ListViewItem(new string[] { ProcessResourceManager.GetString("U8.WF.Admin.accountlist.00050") }, -1, System.Drawing.Color.Empty, System.Drawing.Color.White, null);
                item.Tag = accountID + "." + Year + "." + beginYear + "." + "0";
                item.ImageIndex = ImageKeyList.FlowNew;
                item.StateImageIndex = ImageKeyList.FlowNew;
                listView1.Items.Add(item);
            }

            listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(AccountList_KeyUp);
        }

        private void AccountList_KeyUp(object sender, KeyEventArgs e)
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

        /// <summary>
        /// Clean up any resources being used.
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("已发布流程", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("待发布流程", 1);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AccountList));
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.Checked = true;
            listViewItem2.StateImageIndex = 1;
            this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
						  listViewItem1,
						  listViewItem2});
            this.listView1.LargeImageList = this.imageListMain;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(360, 296);
            this.listView1.TabIndex = 0;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // imageListMain
            // 
            this.imageListMain.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // AccountList
            // 
            this.Controls.Add(this.listView1);
            this.Name = "AccountList";
            this.Size = new System.Drawing.Size(360, 296);
            this.ResumeLayout(false);

        }
        #endregion

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string AccountId = "";
            string Year = "";
            string iYear = "";

            int State = 0;

            if (listView1.SelectedItems != null && listView1.SelectedItems.Count > 0)
            {
                string[] strElements = listView1.SelectedItems[0].Tag.ToString().Split(new char[] { '.' });
                AccountId = strElements[0];
                Year = strElements[1];
                State = Convert.ToInt32(strElements[3]);
                if (Type == 2)
                {
                    FlowModelList flowModelList = new FlowModelList(AccountId, Year, iYear, Type);
                    flowModelList.Dock = DockStyle.Fill;
                    flowModelList.Show();
                    Agency.GetWorkPlace().Refresh(flowModelList);

                }
                else
                {
                    FlowFolderList flowFolderList = new FlowFolderList(AccountId, Year, iYear, State);
                    flowFolderList.Dock = DockStyle.Fill;
                    flowFolderList.Show();
                    Agency.GetWorkPlace().Refresh(flowFolderList);

                }
            }
        }
    }
}
