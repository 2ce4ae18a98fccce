/*
 * Dialog that lists the data sources loaded through the shared ConfigFromXML, shows which code is
 * the default, and lets the user add, edit, delete or choose the default source. Toolbar buttons
 * and form buttons lead into MenuCommand or their own handlers, which call the BO and then rebuild
 * the list with refreshDataSource. Each edit sets IsChanged. When the form closes with IsChanged
 * set, the default code is handed to a SynTaskServicePara worker on a new thread. The list's check
 * boxes mark the default, and lvDataSourceCheckedByCode lets code uncheck rows that the ItemCheck
 * handler would otherwise keep checked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;

using SelsaRo.U8.Framework.DataSourceConfig.BO;
using System.Threading;
using selsaro.VariousTech.securityAndCreditIdentity;


namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
    public class ConnectionProfiles : System.Windows.Forms.Form
    {
        /// <summary>
        /// Map from code to DataSourceInfo, filled by refreshDataSource; its keys are the codes
        /// shown in the first column. It is handed to each FrmAddComplex dialog, and the Update
        /// command uses it to look up the selected row.
        /// </summary>
        internal System.Collections.Specialized.HybridDictionary code2DataSource;
        /// <summary>
        /// Set by every edit path and read on closing to decide whether the restart worker is
        /// started.
        /// </summary>
        private bool IsChanged;

        /// <summary>
        /// True while code changes check marks, so lvDataSource_ItemCheck lets a checked row be
        /// unchecked even when it is the only checked row.
        /// </summary>
        private bool lvDataSourceCheckedByCode =false;

        public ConnectionProfiles()
        {
            InitializeComponent();
            refreshDataSource();
            // refreshDataSource can pick a default and raise ItemCheck, which sets IsChanged, so
            // the flag is cleared once loading is done; ConnectionProfiles_Load clears it again.
            IsChanged = false;
        }

        /// <summary>
        /// Rebuilds the list view from the BO: it clears the rows, reloads code2DataSource, adds
        /// one row per entry and checks the row whose code equals the stored default. Subitems are
        /// added in the column order set in InitializeComponent: code, server, user, authentication
        /// text, timeout.
        /// </summary>
        private void refreshDataSource()
        {
            lvDataSourceCheckedByCode = false;
            string DefaultDataSource = SelsaRo.U8.Framework.DataSourceConfig.BO.ConfigFromXML.GetDefaultDataSource();
            this.txtDefault.Text = DefaultDataSource;
            this.lvDataSource.Items.Clear();
            code2DataSource = Common.CallDataSourceBO().GetConfigFromXML();
            foreach (DictionaryEntry de in code2DataSource)
            {
                DataSourceInfo ds = (DataSourceInfo)de.Value;
                ListViewItem li = new ListViewItem((string)de.Key);
                if (DefaultDataSource == (string)de.Key)
                {
                    li.Checked = true;
                }
                li.SubItems.Add(ds.ServerName);
                li.SubItems.Add(ds.UserName);            
                // The authentication column shows the localized Windows-trust string when
                // UseTrusted is true and the SQL string otherwise.
                li.SubItems.Add(ds.UseTrusted ? Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.WindowsTrusted") : Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.SQLTrusted"));
                li.SubItems.Add(ds.ConnectTimeout.ToString());
                this.lvDataSource.Items.Add(li);
            }
            // When no default is stored but sources exist, the first row becomes the default. For
            // example, rows A and B with an empty default leave A stored, shown in txtDefault and
            // checked.
            if (DefaultDataSource.Length == 0 && this.lvDataSource.Items.Count > 0)
            {
                Common.CallDataSourceBO().UpdateElement(this.lvDataSource.Items[0].Text);
                this.txtDefault.Text = this.lvDataSource.Items[0].Text;
                // Checking row 0 raises ItemCheck with CurrentValue Unchecked, so the handler also
                // runs its default branch for that row and unchecks any other row. The flag is
                // cleared afterwards so that later user clicks are guarded again.
                lvDataSourceCheckedByCode = true;
                this.lvDataSource.Items[0].Checked = true;
                lvDataSourceCheckedByCode = false;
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

        #region Windows Form

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lvDataSource;
        private System.Windows.Forms.ColumnHeader colCode;
        private System.Windows.Forms.ColumnHeader colServer;
        private System.Windows.Forms.ColumnHeader colUser;
        private System.Windows.Forms.ColumnHeader colTimeOut;
        private System.Windows.Forms.ColumnHeader colUseTrusted;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDefault;
        private System.Windows.Forms.ToolBarButton tBAdd;
        private System.Windows.Forms.ToolBarButton tBUpdate;
        private System.Windows.Forms.ToolBarButton tBDelete;
        private System.Windows.Forms.ToolBarButton tBDefault;
        private System.Windows.Forms.ToolBarButton tBExit;
        private System.Windows.Forms.ImageList img;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBar tB;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button cmdDelete;
        private System.Windows.Forms.Button cmdUpdate;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Designer layout. Each toolbar button carries a Tag string (Add, Update, Delete, Default,
        /// Exit) that tB_ButtonClick passes to MenuCommand; separators carry no Tag. Text, sizes
        /// and images come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionProfiles));
            this.lvDataSource = new System.Windows.Forms.ListView();
            this.colCode = new System.Windows.Forms.ColumnHeader();
            this.colServer = new System.Windows.Forms.ColumnHeader();
            this.colUser = new System.Windows.Forms.ColumnHeader();
            this.colUseTrusted = new System.Windows.Forms.ColumnHeader();
            this.colTimeOut = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDefault = new System.Windows.Forms.TextBox();
            this.tB = new System.Windows.Forms.ToolBar();
            this.tBAdd = new System.Windows.Forms.ToolBarButton();
            this.tBUpdate = new System.Windows.Forms.ToolBarButton();
            this.tBDelete = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.tBDefault = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.tBExit = new System.Windows.Forms.ToolBarButton();
            this.img = new System.Windows.Forms.ImageList(this.components);
            this.btnUpdate = new System.Windows.Forms.Button();
            this.cmdDelete = new System.Windows.Forms.Button();
            this.cmdUpdate = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lvDataSource
            // 
            this.lvDataSource.AccessibleDescription = null;
            this.lvDataSource.AccessibleName = null;
            resources.ApplyResources(this.lvDataSource, "lvDataSource");
            this.lvDataSource.BackgroundImage = null;
            this.lvDataSource.CheckBoxes = true;
            this.lvDataSource.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCode,
            this.colServer,
            this.colUser,
            this.colUseTrusted,
            this.colTimeOut});
            this.lvDataSource.Font = null;
            this.lvDataSource.FullRowSelect = true;
            this.lvDataSource.MultiSelect = false;
            this.lvDataSource.Name = "lvDataSource";
            this.lvDataSource.UseCompatibleStateImageBehavior = false;
            this.lvDataSource.View = System.Windows.Forms.View.Details;
            this.lvDataSource.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvDataSource_ItemCheck);
            this.lvDataSource.Click += new System.EventHandler(this.lvDataSource_Click);
            // 
            // colCode
            // 
            resources.ApplyResources(this.colCode, "colCode");
            // 
            // colServer
            // 
            resources.ApplyResources(this.colServer, "colServer");
            // 
            // colUser
            // 
            resources.ApplyResources(this.colUser, "colUser");
            // 
            // colUseTrusted
            // 
            resources.ApplyResources(this.colUseTrusted, "colUseTrusted");
            // 
            // colTimeOut
            // 
            resources.ApplyResources(this.colTimeOut, "colTimeOut");
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // txtDefault
            // 
            this.txtDefault.AccessibleDescription = null;
            this.txtDefault.AccessibleName = null;
            resources.ApplyResources(this.txtDefault, "txtDefault");
            this.txtDefault.BackgroundImage = null;
            this.txtDefault.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDefault.Font = null;
            this.txtDefault.Name = "txtDefault";
            this.txtDefault.ReadOnly = true;
            // 
            // tB
            // 
            this.tB.AccessibleDescription = null;
            this.tB.AccessibleName = null;
            resources.ApplyResources(this.tB, "tB");
            this.tB.BackgroundImage = null;
            this.tB.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tBAdd,
            this.tBUpdate,
            this.tBDelete,
            this.toolBarButton1,
            this.tBDefault,
            this.toolBarButton2,
            this.tBExit});
            this.tB.Font = null;
            this.tB.ImageList = this.img;
            this.tB.Name = "tB";
            this.tB.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tB_ButtonClick);
            // 
            // tBAdd
            // 
            resources.ApplyResources(this.tBAdd, "tBAdd");
            this.tBAdd.Name = "tBAdd";
            this.tBAdd.Tag = "Add";
            // 
            // tBUpdate
            // 
            resources.ApplyResources(this.tBUpdate, "tBUpdate");
            this.tBUpdate.Name = "tBUpdate";
            this.tBUpdate.Tag = "Update";
            // 
            // tBDelete
            // 
            resources.ApplyResources(this.tBDelete, "tBDelete");
            this.tBDelete.Name = "tBDelete";
            this.tBDelete.Tag = "Delete";
            // 
            // toolBarButton1
            // 
            resources.ApplyResources(this.toolBarButton1, "toolBarButton1");
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tBDefault
            // 
            resources.ApplyResources(this.tBDefault, "tBDefault");
            this.tBDefault.Name = "tBDefault";
            this.tBDefault.Tag = "Default";
            // 
            // toolBarButton2
            // 
            resources.ApplyResources(this.toolBarButton2, "toolBarButton2");
            this.toolBarButton2.Name = "toolBarButton2";
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tBExit
            // 
            resources.ApplyResources(this.tBExit, "tBExit");
            this.tBExit.Name = "tBExit";
            this.tBExit.Tag = "Exit";
            // 
            // img
            // 
            this.img.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("img.ImageStream")));
            this.img.TransparentColor = System.Drawing.Color.Transparent;
            this.img.Images.SetKeyName(0, "");
            this.img.Images.SetKeyName(1, "");
            this.img.Images.SetKeyName(2, "");
            this.img.Images.SetKeyName(3, "");
            this.img.Images.SetKeyName(4, "");
            // 
            // btnUpdate
            // 
            this.btnUpdate.AccessibleDescription = null;
            this.btnUpdate.AccessibleName = null;
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.BackgroundImage = null;
            this.btnUpdate.Font = null;
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // cmdDelete
            // 
            this.cmdDelete.AccessibleDescription = null;
            this.cmdDelete.AccessibleName = null;
            resources.ApplyResources(this.cmdDelete, "cmdDelete");
            this.cmdDelete.BackgroundImage = null;
            this.cmdDelete.Font = null;
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
            // 
            // cmdUpdate
            // 
            this.cmdUpdate.AccessibleDescription = null;
            this.cmdUpdate.AccessibleName = null;
            resources.ApplyResources(this.cmdUpdate, "cmdUpdate");
            this.cmdUpdate.BackgroundImage = null;
            this.cmdUpdate.Font = null;
            this.cmdUpdate.Name = "cmdUpdate";
            this.cmdUpdate.Click += new System.EventHandler(this.cmdUpdate_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.AccessibleDescription = null;
            this.pictureBox1.AccessibleName = null;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackgroundImage = null;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Font = null;
            this.pictureBox1.ImageLocation = null;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // ConnectionProfiles
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.tB);
            this.Controls.Add(this.txtDefault);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lvDataSource);
            this.Controls.Add(this.cmdDelete);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.cmdUpdate);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionProfiles";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConnectionProfiles_Closing);
            this.Load += new System.EventHandler(this.ConnectionProfiles_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Deletes every selected row, passing true to DeleteElement when that row's code matches
        /// the default shown in txtDefault. The list is then reloaded, and refreshDataSource
        /// promotes the first row whenever the stored default comes back empty.
        /// </summary>
        private void cmdDelete_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem li in this.lvDataSource.SelectedItems)
            {
                if (this.txtDefault.Text == li.Text)
                {
                    Common.CallDataSourceBO().DeleteElement(li.Text, true);
                }
                else
                {
                    Common.CallDataSourceBO().DeleteElement(li.Text, false);
                }
            }
            refreshDataSource();
            IsChanged = true;
        }

        /// <summary>
        /// Stores each selected row's code through UpdateElement and shows it in txtDefault, then
        /// reloads the list. Because MultiSelect is off, there is at most one such row.
        /// </summary>
        private void cmdUpdate_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem li in this.lvDataSource.SelectedItems)
            {
                Common.CallDataSourceBO().UpdateElement(li.Text);
                this.txtDefault.Text = li.Text;
            }
            refreshDataSource();
            IsChanged = true;
        }

        private void btnSetPassword_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Does the same as the toolbar Update button: it opens the edit dialog for the selected
        /// row.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            MenuCommand("Update");
        }

        /// <summary>
        /// 关闭之前重启应用服务器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionProfiles_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 为了提高速度，异步调用重启应用服务器并同步任务服务
            ThreadRestartService();
        }
        /// <summary>
        /// Starts the worker only when something changed. The default code is copied from
        /// txtDefault into the SynTaskServicePara object before the thread starts, so the worker
        /// reads a plain string and not the form's control. Exceptions thrown on the worker thread
        /// are handled inside SynTaskServicePara; this catch covers only creating and starting the
        /// thread.
        /// </summary>
        private void ThreadRestartService()
        {
            try
            {
                if (this.IsChanged)
                {
                   SynTaskServicePara Para = new SynTaskServicePara();
                   Para.DefaultCode =this.txtDefault.Text;
                    Thread MyThread = new Thread(new ThreadStart(Para.ThreadRestartService));
                    MyThread.Start();
                }

            }
            catch (Exception ex)
            {
                CustomMsgBox.ShowMsg(ex.Message);
            }
        }

        private void Repair64DataSource()
        {
        }

        /// <summary>
        /// Runs one command named by a toolbar Tag or passed in by a button handler. Any exception
        /// from the BO or the dialogs is shown in a message box and not passed on.
        /// </summary>
        private void MenuCommand(string command)
        {
            try
            {
                switch (command)
                {
                    case "Add":
                        {
                            FrmAddComplex fn = new FrmAddComplex();
                            fn.code2DataSource = code2DataSource;
                            if (fn.ShowDialog() == DialogResult.OK)
                            {
                                refreshDataSource();
                            }
                            // IsChanged is set whether the dialog returned OK or was cancelled;
                            // the list is reloaded only on OK.
                            IsChanged = true;
                            fn.Dispose();
                            break;
                        }
                    case "Update":
                        {
                            // Nothing happens when the list is empty. When rows exist but none is
                            // selected, a localized prompt is shown.
                            if (this.lvDataSource.Items.Count != 0)
                            {
                                if (this.lvDataSource.SelectedItems.Count == 0)
                                {
                                    CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.UnSeletedDsi1"));
                                }
                                else
                                {
                                    foreach (ListViewItem li in this.lvDataSource.SelectedItems)
                                    {
                                        // The row's code is the key into code2DataSource for the
                                        // entry the dialog edits.
                                        DataSourceInfo ds = (DataSourceInfo)code2DataSource[li.Text];
                                        FrmAddComplex fm = new FrmAddComplex(ds);
                                        fm.code2DataSource = code2DataSource;
                                        if (fm.ShowDialog() == DialogResult.OK)
                                        {
                                            refreshDataSource();
                                        }
                                        IsChanged = true;
                                        fm.Dispose();
                                    }
                                }
                            }
                            break;
                        }
                    case "Delete":
                        {
                            if (this.lvDataSource.Items.Count != 0)
                            {
                                if (this.lvDataSource.SelectedItems.Count == 0)
                                {
                                    CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.UnSeletedDsi2"));
                                }
                                else
                                {
                                    // Deletion needs a Yes in the confirmation box; the delete
                                    // itself works the same way as cmdDelete_Click.
                                    DialogResult dialogResult = MessageBox.Show(this, Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.IsDeleteDsi"), Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.MsgboxTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (dialogResult == DialogResult.Yes)
                                    {

                                        foreach (ListViewItem li in this.lvDataSource.SelectedItems)
                                        {
                                            if (this.txtDefault.Text == li.Text)
                                            {
                                                Common.CallDataSourceBO().DeleteElement(li.Text, true);
                                            }
                                            else
                                            {
                                                Common.CallDataSourceBO().DeleteElement(li.Text, false);
                                            }
                                        }
                                        refreshDataSource();
                                        IsChanged = true;
                                    }
                                }

                            }
                            break;
                        }
                    case "Default":
                        {
                            // Every checked row is stored through UpdateElement in turn, so the
                            // last one ends up in txtDefault. The ItemCheck handler normally keeps
                            // only one row checked. The list is not reloaded here.
                            foreach (ListViewItem li in this.lvDataSource.CheckedItems)
                            {
                                Common.CallDataSourceBO().UpdateElement(li.Text);
                                this.txtDefault.Text = li.Text;
                            }
                            IsChanged = true;
                            break;
                        }
                    case "Exit":
                        {
                            this.Close();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CustomMsgBox.ShowMsg(ex.Message);
            }
        }

        private void tB_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Dispatches on the Tag of the clicked button.
            MenuCommand(e.Button.Tag.ToString());
        }

        private void lvDataSource_Click(object sender, System.EventArgs e)
        {
           
        }

        /// <summary>
        /// Keeps a single row checked as the default. If the user checks row B while A is checked,
        /// B arrives with CurrentValue Unchecked, so B is stored and shown, and then A is unchecked
        /// under the flag. An attempt to uncheck the only checked row by hand is reverted to
        /// Checked.
        /// </summary>
        private void lvDataSource_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            //如果去中则取消，如果选中则取消其他项
            try
            {
                // While this event runs, the row's new state is not yet applied. If the row is
                // checked and is the only entry in CheckedItems, the user is trying to clear the
                // last default.
                if (e.CurrentValue == CheckState.Checked && this.lvDataSource.CheckedItems.Count == 1 &&!lvDataSourceCheckedByCode )
                {
                    e.NewValue = CheckState.Checked;
                    return;
                }

                if (e.CurrentValue == CheckState.Unchecked)
                {
                    Common.CallDataSourceBO().UpdateElement(this.lvDataSource.Items[e.Index].Text);
                    this.txtDefault.Text = this.lvDataSource.Items[e.Index].Text;
                    IsChanged = true;
                    lvDataSourceCheckedByCode = true ;
                    e.NewValue = CheckState.Checked;
                    // Unchecking A here raises a nested ItemCheck with CurrentValue Checked and a
                    // CheckedItems count of 1, because B's new state is not yet applied. If
                    // lvDataSourceCheckedByCode were not set, the guard above would force A back
                    // to Checked.
                    foreach (ListViewItem temp in this.lvDataSource.CheckedItems)
                    {
                        if (e.Index != temp.Index) temp.Checked = false; 
                    }
                    lvDataSourceCheckedByCode = false ;
                }
            }
            catch (System.Exception ex) { MessageBox.Show(ex.Message); }
        }

        private void ConnectionProfiles_Load( object sender,System.EventArgs e){
            // Clears IsChanged once the form has loaded.
            this.IsChanged = false;
        }
    }
}
