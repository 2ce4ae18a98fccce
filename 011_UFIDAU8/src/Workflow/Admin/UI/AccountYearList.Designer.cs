using System;
using System.Collections;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Summary description for AccountYearList.
    /// </summary>
    public class AccountYearList : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ListView listView1;
        private System.ComponentModel.IContainer components;
        private ImageList imageListMain;


        private string AccountID = "";
        private int Type = 0;

        public AccountYearList()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        public AccountYearList(string accountID, int iType)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            AccountID = accountID;

            string year = "";
            string endYear = "";
            Type = iType;

            //调用后台方法
            ArrayList arraylist = ProcessModelManager.GetAccountYearList(LoginInfo.getAppConstring(), AccountID, "");

            if (arraylist != null && arraylist.Count > 0)
            {
                foreach (AccountInfo accountInfoTemp in arraylist)
                {
                    year = (accountInfoTemp).Year;
                    endYear = (accountInfoTemp).EndYear;
                    ListViewItem item = new ListViewItem(new string[] { string.Format("{0}-{1}", year, endYear) }, -1, System.Drawing.Color.Empty, System.Drawing.Color.White, null);
                    item.Tag = AccountID + "." + year;

                    item.ImageIndex = ImageKeyList.Year;
                    item.StateImageIndex = ImageKeyList.Year;
                    listView1.Items.Add(item);
                }
            }

            listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(AccountYearList_KeyUp);
        }

        private void AccountYearList_KeyUp(object sender, KeyEventArgs e)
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AccountYearList));
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.LargeImageList = this.imageListMain;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(304, 312);
            this.listView1.TabIndex = 0;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // imageListMain
            // 
            this.imageListMain.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // AccountYearList
            // 
            this.Controls.Add(this.listView1);
            this.Name = "AccountYearList";
            this.Size = new System.Drawing.Size(304, 312);
            this.ResumeLayout(false);

        }
        #endregion

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string itemAccountId = "";
            string year = "";

            if (listView1.SelectedItems != null && listView1.SelectedItems.Count > 0)
            {
                string[] strElements = listView1.SelectedItems[0].Tag.ToString().Split(new char[] { '.' });
                itemAccountId = strElements[0];
                year = strElements[1];

                if (Type == 2)
                {
                    AccountList accountList = new AccountList(itemAccountId, year, Type);
                    accountList.Dock = DockStyle.Fill;
                    accountList.Show();
                    Agency.GetWorkPlace().Refresh(accountList);
                }
                else
                {
                    AccountList accountList = new AccountList(itemAccountId, year, Type);
                    accountList.Dock = DockStyle.Fill;
                    accountList.Show();
                    Agency.GetWorkPlace().Refresh(accountList);
                }
            }
        }
    }
}
