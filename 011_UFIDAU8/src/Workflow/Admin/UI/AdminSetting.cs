/*
 * Shows a navigation tree for log administration: a fixed branch of mail and audit log nodes, and
 * a server branch of registered engines with their live and archived logs plus a MOM server node,
 * with a search box above it. Selecting a node dispatches on its image index, builds the matching
 * view and hands it to the shared work place. Context-menu items start, stop or cancel engines and
 * archive, clear, refresh or export logs. Node tags carry 'name|type' strings that the handlers
 * split on '|'. Run must follow construction: it starts the background tree load, wires the tree
 * events and clears the flag that otherwise keeps clicks and searches inert.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.Engine;
using SelsaRo.U8.Framework.SecurityCommon;
using SelsaRo.U8.Framework.LoginContext;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public partial class AdminSetting : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ImageList imageListMain;
        /// <summary>
        /// Public so other code can reach the tree. Its top level holds the log branch and, once a
        /// background load has finished, the server branch kept in engineRoot.
        /// </summary>
        public System.Windows.Forms.TreeView treeView1;
        /// <summary>
        /// True from construction until Run finishes. While it is true, TreeViewClick and
        /// CallRecursive return at once, so selections made during setup open no view and searches
        /// do nothing.
        /// </summary>
        private bool IsInitialize;
        /// <summary>
        /// Replaced with a fresh dialog on every export, so a file name chosen for one export is
        /// not offered again for the next.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        /// <summary>
        /// One menu shared by every node. treeView1_MouseDown decides on each right-click which of
        /// its items are visible before showing it.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenu1;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngReg;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngCancle;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngStart;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngStop;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngLog;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem menuItemLogClear;
        private System.Windows.Forms.ToolStripMenuItem menuItemLogReflash;
        private System.Windows.Forms.ToolStripMenuItem menuItemLogExport;
        private System.Windows.Forms.ToolStripMenuItem menuItemMomRegister;
        private System.Windows.Forms.ToolStripMenuItem menuItemMoMCheck;
        private System.Windows.Forms.ToolStripMenuItem menuItemEngineInfo;
        private Panel panel1;
        private Button btnSearch;
        private TextBox textBox1;
        private Panel panel2;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Rows the current search has already visited, keyed by each row's UltraDataRow Tag.
        /// FindKey skips these, so repeated searches step forward through the matches. Most
        /// TreeViewClick branches replace it with an empty table, so a newly opened view starts its
        /// search from the top.
        /// </summary>
        private Hashtable selHash;
        /// <summary>
        /// Construction alone leaves the control inert: it builds and labels the controls and
        /// leaves IsInitialize true until Run is called.
        /// </summary>
        public AdminSetting()
        {
            // These start null. The background load fills them: LoadEngList sets engManager and
            // ThreadTask_Admin sets momManger, so handlers that read them depend on that load
            // having finished.
            engManager = null;
            momManger = null;
            msg = new UFIDA.U8.WorkFlow.Admin.ResultInfo();
            IsInitialize = true;
            selHash = new Hashtable();

            // Has to come before the caption assignments below, because it creates the menu items
            // they label. The localized resource texts then replace the designer's literal
            // captions.
            InitializeComponent();
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00164==>新建引擎注册
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00164==>新建引擎注册
            this.menuItemEngReg.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00164");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00107==>取消引擎注册
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00107==>取消引擎注册
            this.menuItemEngCancle.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00107");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00110==>启动
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00110==>启动
            this.menuItemEngStart.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00110");                    
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00112==>停止
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00112==>停止
            this.menuItemEngStop.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00112");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00168==>当前日志存档
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00168==>当前日志存档
            this.menuItemEngLog.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00168");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00053==>打开
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00053==>打开
            this.menuItemOpen.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00053");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00170==>清除日志
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00170==>清除日志
            this.menuItemLogClear.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00170");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00171==>刷新日志
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00171==>刷新日志
            this.menuItemLogReflash.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00171");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00172==>导出日志
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00172==>导出日志
            this.menuItemLogExport.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00172");                        
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00104==>注册
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00104==>注册
            this.menuItemMomRegister.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00104");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00108==>检测
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminmain.00108==>检测
            this.menuItemMoMCheck.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00108");
            #endregion
            #region U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00175==>属性
            //U8.WF.Admin.zh-CHS.resources: U8.WF.Admin.adminsetting.00175==>属性
            this.menuItemEngineInfo.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00175");
            #endregion

            // The engine register, cancel, start and stop items start hidden and disabled.
            // treeView1_MouseDown keeps them that way on every right-click, and Run also hides the
            // log items.
            this.menuItemOpen.Visible = false;
            this.menuItemEngReg.Visible = false;
            this.menuItemEngReg.Enabled = false;
            this.menuItemEngCancle.Enabled = false;
            this.menuItemEngCancle.Visible = false;
            this.menuItemEngStop.Enabled = false;
            this.menuItemEngStop.Visible = false;
            this.menuItemEngStart.Enabled = false;
            this.menuItemEngStart.Visible = false;

            // Only the search, help and resize handlers are wired here. The tree's selection,
            // mouse and expand events are wired in Run, so the tree triggers nothing before the
            // control is started.
            treeView1.KeyUp += new KeyEventHandler(treeView1_KeyUp);
            this.KeyUp += new KeyEventHandler(AdminSetting_KeyUp);
            this.panel1.Resize += new EventHandler(panel1_Resize);
            this.btnSearch.Click += new EventHandler(btnSearch_Click);
            this.textBox1.KeyUp += new KeyEventHandler(textBox1_KeyUp);
        }

        /// <summary>
        /// Pressing Enter in the box runs the same search as the button.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                GoSearch();
            }
        }
        private void GoSearch()
        {
            // Text made only of whitespace is ignored, but the untrimmed text is what gets
            // searched: typing ' abc' looks for ' abc' with its leading space.
            if (textBox1.Text.Trim() != "")
            {
                CallRecursive(treeView1, textBox1.Text);
            }
        }
        /// <summary>
        /// Despite the name, this does not recurse. It picks the grid of the view the work place is
        /// showing, based on the kind of the selected node, and runs FindKey on it.
        /// </summary>
        private void CallRecursive(TreeView treeView, string key)
        {
            // Nothing is searched before Run has completed, and nothing is searched without a
            // selected node.
            if (this.IsInitialize) return;

            TreeNode treeNode = treeView.SelectedNode;
            if (treeNode == null) return;
            if (treeNode.ImageIndex == ImageKeyList.Log)
            {
                #region 错误日志 错误类型详情列表


                // Log tags have the form 'server|type'. A tag without '|' makes arr[1] throw
                // IndexOutOfRangeException, and a non-numeric type makes Convert.ToInt32 throw
                // FormatException.
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string fullname = treeNode.Tag.ToString();
                string engineServerName = arr[0];
                int LogType = System.Convert.ToInt32(arr[1]);
                // Only the live type searches a grid. A history-typed log node reaches the empty
                // branch below and is not searched.
                if (LogType == EngineLogType.Living)
                {
                    // The cast requires the work place to be showing an EngineLogList. Any other
                    // current control raises InvalidCastException.
                    Infragistics.Win.UltraWinGrid.UltraGrid grid = ((EngineLogList)Agency.GetWorkPlace().CurrentControl).ultraGrid1;
                    FindKey(key, grid);
                }
                if (LogType == EngineLogType.History)
                {
                }
                #endregion
            }
            if (treeNode.ImageIndex == ImageKeyList.AuditLog)
            {
                #region  审计日志表格

                // Audit nodes search the grid of an AuditLogList. FindKey takes an UltraGrid, so
                // the ExtendedUltraGrid has to be usable as one.
                ExtendedUltraGrid grid = ((AuditLogList)Agency.GetWorkPlace().CurrentControl).ultraGrid1;
                FindKey(key, grid);
                #endregion
            }
            if (treeNode.ImageIndex == ImageKeyList.LogHistory)
            {
                #region   运行日志 统计信息；
                // An archived book is shown in an EngineLogList as well, so the same grid type is
                // searched.
                Infragistics.Win.UltraWinGrid.UltraGrid grid = ((EngineLogList)Agency.GetWorkPlace().CurrentControl).ultraGrid1;
                FindKey(key, grid);
                #endregion
            }
        }

        /// <summary>
        /// Works as a find-next with wrap-around. It selects the first row, not yet in selHash,
        /// that has a cell whose text contains the key, and records that row. When every unvisited
        /// row fails, it resets selHash and scans again from the top.
        /// </summary>
        private void FindKey(string key, Infragistics.Win.UltraWinGrid.UltraGrid grid)
        {
            // Clearing every selection first leaves at most one row selected when the search ends.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow gridRow in grid.Rows)
            {
                gridRow.Selected = false;
            }
            // notFound stays true until a match is found.
            bool notFound = true;

            #region
            // First pass: skip rows already visited, and stop at the first new row that has a
            // matching cell.
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow gridRow in grid.Rows)
            {
                // Rows not bound to an UltraDataRow are skipped in both passes, so they are never
                // selected.
                if (gridRow.ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow != null)
                {
                    // Hashtable rejects null keys, so each bound row needs a non-null Tag. Rows
                    // that share a Tag count as one visited row.
                    if (selHash.ContainsKey(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag))
                    {
                        continue;
                    }
                    foreach (Infragistics.Win.UltraWinGrid.UltraGridCell cell in gridRow.Cells)
                    {
                        if (cell.Value != null)
                        {
                            // string.Contains compares ordinally and is case-sensitive. A match in
                            // any one cell is enough to select the row.
                            if (cell.Value.ToString().Contains(key))
                            {
                                notFound = false;
                                break;
                            }
                        }
                    }
                    // notFound is shared by every row, so the first match ends the whole pass
                    // rather than only the cell loop.
                    if (!notFound)
                    {
                        if (!selHash.ContainsKey(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag))
                            selHash.Add(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag, gridRow);
                        gridRow.Selected = true;
                        break;
                    }
                }
            }
            #endregion

            #region
            // Wrap-around. With rows A, B and C, where A and C contain the key, successive
            // searches select A, then C. On the third, the first pass finds nothing new, so this
            // pass resets the table and selects A again. If no row matches at all, nothing is
            // selected and the table ends empty.
            if (notFound)
            {
                selHash = new Hashtable();
                foreach (Infragistics.Win.UltraWinGrid.UltraGridRow gridRow in grid.Rows)
                {
                    if (gridRow.ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow != null)
                    {
                        if (selHash.ContainsKey(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag))
                        {
                            continue;
                        }
                        foreach (Infragistics.Win.UltraWinGrid.UltraGridCell cell in gridRow.Cells)
                        {
                            if (cell.Value != null)
                            {
                                if (cell.Value.ToString().Contains(key))
                                {
                                    notFound = false;
                                    break;
                                }
                            }
                        }
                        if (!notFound)
                        {
                            if (!selHash.ContainsKey(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag))
                                selHash.Add(((Infragistics.Win.UltraWinDataSource.UltraDataRow)(gridRow.ListObject)).Tag, gridRow);
                            gridRow.Selected = true;
                            break;
                        }
                    }
                }
            }
            #endregion
        }

        private void btnSearch_Click(object sender, System.EventArgs e)
        {
            GoSearch();
        }

        private void panel1_Resize(object sender, EventArgs e)
        {
            // Pins the button 2 px from the panel's right edge and stretches the box up to it. For
            // a 184 px panel and a 24 px button, the button's Left becomes 158 and the box width
            // becomes 150. The box starts at x = 6, so it ends at 156, leaving a 2 px gap.
            this.btnSearch.Left = this.panel1.Width - this.btnSearch.Width - 2;
            this.textBox1.Width = this.panel1.Width - this.btnSearch.Width - 10;
        }

        /// <summary>
        /// F1 opens help topic "0". The tree has its own identical handler because key events go to
        /// the focused control.
        /// </summary>
        private void AdminSetting_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        private void treeView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// Finishes setup after construction. Call it once: each call attaches the tree handlers
        /// again.
        /// </summary>
        public void Run()
        {

            // The load runs on a background thread and posts the server branch later, so the tree
            // may still lack that branch when Run returns.
            LoadData();
            treeView1.MouseDown += new MouseEventHandler(treeView1_MouseDown);
            treeView1.AfterExpand += new TreeViewEventHandler(treeView1_AfterExpand);
            treeView1.AfterCollapse += new TreeViewEventHandler(treeView1_AfterCollapse);
            treeView1.AfterSelect += new TreeViewEventHandler(treeView1_AfterSelect);


            // The log items stay hidden until a right-click on a log node shows the ones that
            // apply.
            this.menuItemEngLog.Visible = false;
            this.menuItemOpen.Visible = false;
            this.menuItemLogClear.Visible = false;
            this.menuItemLogReflash.Visible = false;
            this.menuItemLogExport.Visible = false;
            this.menuItemMomRegister.Visible = false;
            this.menuItemMoMCheck.Visible = false;
            this.menuItemEngineInfo.Visible = false;

            // Cleared last, after the handlers are attached, so clicks and searches start working
            // only once the tree is fully wired.
            IsInitialize = false;
        }

        /// <summary>
        /// Besides repainting, this reloads the server branch in the background. After an archive
        /// or a clear, the reload rebuilds the list of archived books.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            LoadData();
        }

        /// <summary>
        /// The designer container owns the context menu and the image list, so disposing it
        /// releases both.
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
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("所有邮件发送记录");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("邮件发送成功日志");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("接受方邮箱账号不存在");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("邮件发送失败日志");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("日志管理系统", 15, 15, new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4});
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminSetting));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemEngReg = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEngCancle = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEngStart = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEngStop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEngLog = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemLogClear = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemLogReflash = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemLogExport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemMomRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemMoMCheck = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEngineInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSearch = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.contextMenu1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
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
            treeNode1.Name = "";
            treeNode1.Text = "所有邮件发送记录";
            treeNode2.Name = "";
            treeNode2.Text = "邮件发送成功日志";
            treeNode3.Name = "";
            treeNode3.Text = "接受方邮箱账号不存在";
            treeNode4.Name = "";
            treeNode4.Text = "邮件发送失败日志";
            treeNode5.ImageIndex = 15;
            treeNode5.Name = "";
            treeNode5.SelectedImageIndex = 15;
            treeNode5.Text = "日志管理系统";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode5});
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(184, 308);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect_1);
            // 
            // contextMenu1
            // 
            this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemEngReg,
            this.menuItemEngCancle,
            this.menuItemEngStart,
            this.menuItemEngStop,
            this.menuItemEngLog,
            this.menuItemOpen,
            this.menuItemLogClear,
            this.menuItemLogReflash,
            this.menuItemLogExport,
            this.menuItemMomRegister,
            this.menuItemMoMCheck,
            this.menuItemEngineInfo});
            this.contextMenu1.Name = "contextMenu1";
            this.contextMenu1.Size = new System.Drawing.Size(143, 268);
            // 
            // menuItemEngReg
            // 
            this.menuItemEngReg.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngReg.Image")));
            this.menuItemEngReg.Name = "menuItemEngReg";
            this.menuItemEngReg.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngReg.Text = "新建引擎注册";
            this.menuItemEngReg.Click += new System.EventHandler(this.menuItemEngReg_Click);
            // 
            // menuItemEngCancle
            // 
            this.menuItemEngCancle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngCancle.Image")));
            this.menuItemEngCancle.Name = "menuItemEngCancle";
            this.menuItemEngCancle.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngCancle.Text = "取消引擎注册";
            this.menuItemEngCancle.Click += new System.EventHandler(this.menuItemEngCancle_Click);
            // 
            // menuItemEngStart
            // 
            this.menuItemEngStart.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngStart.Image")));
            this.menuItemEngStart.Name = "menuItemEngStart";
            this.menuItemEngStart.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngStart.Text = "启动 ";
            this.menuItemEngStart.Click += new System.EventHandler(this.menuItemEngStart_Click);
            // 
            // menuItemEngStop
            // 
            this.menuItemEngStop.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngStop.Image")));
            this.menuItemEngStop.Name = "menuItemEngStop";
            this.menuItemEngStop.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngStop.Text = "停止";
            this.menuItemEngStop.Click += new System.EventHandler(this.menuItemEngStop_Click);
            // 
            // menuItemEngLog
            // 
            this.menuItemEngLog.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngLog.Image")));
            this.menuItemEngLog.Name = "menuItemEngLog";
            this.menuItemEngLog.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngLog.Text = "当前日志存档";
            this.menuItemEngLog.Click += new System.EventHandler(this.menuItemEngLog_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOpen.Image")));
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(142, 22);
            this.menuItemOpen.Text = "打开";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemLogClear
            // 
            this.menuItemLogClear.Image = ((System.Drawing.Image)(resources.GetObject("menuItemLogClear.Image")));
            this.menuItemLogClear.Name = "menuItemLogClear";
            this.menuItemLogClear.Size = new System.Drawing.Size(142, 22);
            this.menuItemLogClear.Text = "清除日志";
            this.menuItemLogClear.Click += new System.EventHandler(this.menuItemLogClear_Click);
            // 
            // menuItemLogReflash
            // 
            this.menuItemLogReflash.Image = ((System.Drawing.Image)(resources.GetObject("menuItemLogReflash.Image")));
            this.menuItemLogReflash.Name = "menuItemLogReflash";
            this.menuItemLogReflash.Size = new System.Drawing.Size(142, 22);
            this.menuItemLogReflash.Text = "刷新日志";
            this.menuItemLogReflash.Click += new System.EventHandler(this.menuItemLogReflash_Click);
            // 
            // menuItemLogExport
            // 
            this.menuItemLogExport.Image = ((System.Drawing.Image)(resources.GetObject("menuItemLogExport.Image")));
            this.menuItemLogExport.Name = "menuItemLogExport";
            this.menuItemLogExport.Size = new System.Drawing.Size(142, 22);
            this.menuItemLogExport.Text = "导出日志";
            this.menuItemLogExport.Click += new System.EventHandler(this.menuItemLogExport_Click);
            // 
            // menuItemMomRegister
            // 
            this.menuItemMomRegister.Image = ((System.Drawing.Image)(resources.GetObject("menuItemMomRegister.Image")));
            this.menuItemMomRegister.Name = "menuItemMomRegister";
            this.menuItemMomRegister.Size = new System.Drawing.Size(142, 22);
            this.menuItemMomRegister.Text = "注册";
            this.menuItemMomRegister.Click += new System.EventHandler(this.menuItemMomRegister_Click);
            // 
            // menuItemMoMCheck
            // 
            this.menuItemMoMCheck.Image = ((System.Drawing.Image)(resources.GetObject("menuItemMoMCheck.Image")));
            this.menuItemMoMCheck.Name = "menuItemMoMCheck";
            this.menuItemMoMCheck.Size = new System.Drawing.Size(142, 22);
            this.menuItemMoMCheck.Text = "检测";
            this.menuItemMoMCheck.Click += new System.EventHandler(this.menuItemMoMCheck_Click);
            // 
            // menuItemEngineInfo
            // 
            this.menuItemEngineInfo.Image = ((System.Drawing.Image)(resources.GetObject("menuItemEngineInfo.Image")));
            this.menuItemEngineInfo.Name = "menuItemEngineInfo";
            this.menuItemEngineInfo.Size = new System.Drawing.Size(142, 22);
            this.menuItemEngineInfo.Text = "属性";
            this.menuItemEngineInfo.Click += new System.EventHandler(this.menuItemEngineInfo_Click);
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
            this.imageListMain.Images.SetKeyName(22, "");
            this.imageListMain.Images.SetKeyName(23, "");
            this.imageListMain.Images.SetKeyName(24, "query.gif");
            this.imageListMain.Images.SetKeyName(25, "addtsk_tsk.gif");
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(184, 28);
            this.panel1.TabIndex = 1;
            // 
            // btnSearch
            // 
            this.btnSearch.ImageIndex = 24;
            this.btnSearch.ImageList = this.imageListMain;
            this.btnSearch.Location = new System.Drawing.Point(96, 4);
            this.btnSearch.Margin = new System.Windows.Forms.Padding(0);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(24, 24);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(6, 4);
            this.textBox1.Margin = new System.Windows.Forms.Padding(0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(72, 21);
            this.textBox1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.treeView1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 28);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(184, 308);
            this.panel2.TabIndex = 2;
            // 
            // AdminSetting
            // 
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "AdminSetting";
            this.Size = new System.Drawing.Size(184, 336);
            this.contextMenu1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// The server branch added by the last completed load. The next load removes it before
        /// adding its replacement, and AdminTreeViewRefresh adds it back after clearing the tree.
        /// It is read and written only on the UI thread.
        /// </summary>
        private TreeNode engineRoot;
        /// <summary>
        /// Builds, off the UI thread, the application server's node (3) with its engines (2 running,
        /// 4 stopped), each with its living log (5, "engine|0") and its archived books (17,
        /// "engine|book" under a group node 19), and the MOM server's node (22); the tree takes it
        /// on the UI thread, in place of the one built before.
        /// </summary>
        private void ThreadTask_Admin()
        {
            // The whole branch is built detached from the tree, and the swap is posted only after
            // the build succeeds. If anything throws, the exception is logged and the tree keeps
            // its previous server branch.
            try
            {
                // Assigned here, on the background thread. MOMInfoShow and MomReg use this
                // instance afterwards.
                momManger = new UFIDA.U8.WorkFlow.Admin.MOM.MOMServerManager(LoginInfo.getWFConString());
                // The root is tagged with the app server name. The server-group branch of
                // TreeViewClick does not read this tag.
                TreeNode root = new TreeNode(LoginInfo.getAppServer(), ImageKeyList.EngineGroup, ImageKeyList.EngineGroup);
                root.Tag = LoginInfo.getAppServer();
                // LoadEngList also replaces engManager, and GetEngineBroker below relies on that
                // new instance, so the list has to be loaded first.
                foreach (string name in LoadEngList())
                {
                    // Each engine node starts with the stopped image and has its name as its tag.
                    // Start, stop, cancel and properties all read that tag as the engine name.
                    TreeNode eng = new TreeNode(name, ImageKeyList.EngineStop, ImageKeyList.EngineStop);
                    eng.Tag = name;
                    // The loader receives the node together with the engine's broker. Any result
                    // text from the broker lookup lands in the msg field, which MomReg later
                    // appends to its warning.
                    new TreeNodeLoader(eng, engManager.GetEngineBroker(name, ref msg)).Show();
                    TreeNode living = new TreeNode("当前日志", ImageKeyList.Log, ImageKeyList.Log);
                    // The '|0' suffix marks the live log. treeView1_MouseDown offers archive and
                    // refresh only for tags ending in '|0', and LogArchive parses the 0 as the log
                    // type.
                    living.Tag = name + "|0";
                    TreeNode books = new TreeNode("存档日志", ImageKeyList.FolderClose, ImageKeyList.FolderClose);
                    // The group's tag is the bare engine name with no '|'. The folder branch of
                    // TreeViewClick passes it whole to EngineLogHistory.
                    books.Tag = name;
                    // Each archived book is tagged 'engine|bookID'. The handlers pass the book ID
                    // on as a string and do not parse it as a number. An engine with no books
                    // keeps an empty group.
                    foreach (EngineLogBook book in new EngineLogBookManager(LoginInfo.getWFConString(), name).GetHistoryLogBooksIDList(ref msg))
                        books.Nodes.Add(new TreeNode(book.LogBookName, ImageKeyList.LogHistory, ImageKeyList.LogHistory) { Tag = name + "|" + book.LogBookID });
                    eng.Nodes.AddRange(new TreeNode[] { living, books });
                    root.Nodes.Add(eng);
                }
                // The MOM node's text is a resource label, a space and the default MOM server
                // name. Its empty tag is never split.
                root.Nodes.Add(new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.loginobjectsg.00001") + " " + momManger.GetDefaultMOMServerName(), ImageKeyList.MomServer, ImageKeyList.MomServer) { Tag = "" });
                // The TreeView must be changed on the thread that created it, so the swap is
                // marshalled there. The build above touches no control.
                BeginInvoke(new LayoutFactory.RunableDelegate(delegate
                {
                    // Removing the previous branch first means only one server branch remains,
                    // however often LoadData runs, because these posted swaps run one at a time.
                    if (engineRoot != null) engineRoot.Remove();
                    engineRoot = root;
                    treeView1.Nodes.Add(root);
                }));
            }
            catch (Exception exp)
            {
                FlowAdminException.LogException(exp);
            }
        }
        /// <summary>
        /// Rebuilds the log branch from localized resources, replacing the designer's nodes. Each
        /// child is tagged 'bishop|&lt;log type&gt;', and the server branch is kept if a load has
        /// already produced it.
        /// </summary>
        private void AdminTreeViewRefresh()
        {
            // 'bishop' becomes the first tag field. The log branches of TreeViewClick pass it to
            // AuditLogList as the server name.
            string BishopNodeGuid = "bishop";

            // Clearing removes every top-level node, including the server branch, which is added
            // back at the end.
            this.treeView1.Nodes.Clear();

            TreeNode RootTreeNode = new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00156"));//日志管理系统
            // The root carries the Sys image, so selecting it opens the app server's EngineLog.
            // That branch does not read this tag.
            RootTreeNode.Tag = "000000000000000000";
            RootTreeNode.ImageIndex = ImageKeyList.Sys;
            RootTreeNode.SelectedImageIndex = ImageKeyList.Sys;

            //审计日志
            TreeNode AuditNode = new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.001900"));
            // The audit node alone carries the AuditLog image, so TreeViewClick and CallRecursive
            // route it to the audit handling rather than the log handling.
            AuditNode.Tag = BishopNodeGuid + "|" + EngineLogType.audtList.ToString();
            AuditNode.ImageIndex = ImageKeyList.AuditLog;
            AuditNode.SelectedImageIndex = ImageKeyList.AuditLog;

            RootTreeNode.Nodes.Add(AuditNode);
            //邮件发送成功日志
            TreeNode SuccessTreeNode = new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00150"));
            // Success node: kind 5, type 4.
            SuccessTreeNode.Tag = BishopNodeGuid + "|" + EngineLogType.mailsuccess.ToString();
            // The mail nodes share the Log image. TreeViewClick tells them apart only by the
            // number after '|'.
            SuccessTreeNode.ImageIndex = ImageKeyList.Log;
            SuccessTreeNode.SelectedImageIndex = ImageKeyList.Log;

            RootTreeNode.Nodes.Add(SuccessTreeNode);

            //邮件发送失败日志
            TreeNode FailedTreeNode = new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00179"));
            // Failed node: kind 5, type 5. It is added after the unknown-address node, so it is the
            // last child.
            FailedTreeNode.Tag = BishopNodeGuid + "|" + EngineLogType.mailfailed.ToString();
            FailedTreeNode.ImageIndex = ImageKeyList.Log;
            FailedTreeNode.SelectedImageIndex = ImageKeyList.Log;

            //邮箱账号不存在
            TreeNode UserNameInvalidTreeNode = new TreeNode(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.sendmailusernotfound.001"));
            UserNameInvalidTreeNode.Tag = BishopNodeGuid + "|" + EngineLogType.usernofound.ToString();
            UserNameInvalidTreeNode.ImageIndex = ImageKeyList.Log;
            UserNameInvalidTreeNode.SelectedImageIndex = ImageKeyList.Log;

            RootTreeNode.Nodes.Add(UserNameInvalidTreeNode);

            // The child order is audit, success, unknown address, failed. Active relies on the audit
            // node being the first child.
            RootTreeNode.Nodes.Add(FailedTreeNode);
            RootTreeNode.Expand();
            this.treeView1.Nodes.Add(RootTreeNode);
            // Before the first background load finishes, engineRoot is null and the tree holds
            // only the log branch.
            if (engineRoot != null) this.treeView1.Nodes.Add(engineRoot);

        }
        /// <summary>
        /// Each call starts a new thread. Overlapping loads are tolerated because each one swaps
        /// engineRoot on the UI thread in turn.
        /// </summary>
        private void LoadData()
        {
            LayoutFactory.RunableDelegate runT_Admin = new LayoutFactory.RunableDelegate(ThreadTask_Admin);
            ThreadStart ts = new ThreadStart(runT_Admin);
            System.Threading.Thread t = new System.Threading.Thread(ts);
            // A background thread does not keep the process alive if the window closes mid-load.
            t.IsBackground = true;
            t.Start();
        }

        private void menuItemEngReg_Click(object sender, System.EventArgs e)
        {
            EngineReg();
        }
        /// <summary>
        /// Reloads the server branch whatever the dialog returned, so a newly registered engine
        /// appears once the load finishes.
        /// </summary>
        public void EngineReg()
        {
            EngineRegister engineRegisterFrom = new EngineRegister();
            DialogResult result = engineRegisterFrom.ShowDialog();
            LoadData();
        }

        private void menuItemEngCancle_Click(object sender, System.EventArgs e)
        {
            EngCancle();
        }
        /// <summary>
        /// Requires a selected node: SelectedNode is dereferenced without a check. Only running or
        /// stopped engine nodes are handled, and any other kind does nothing.
        /// </summary>
        public void EngCancle()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Engine || treeNode.ImageIndex == ImageKeyList.EngineStop)
            {
                string engineServerName = treeNode.Tag.ToString();
                // The prompt is built from two resource strings placed around the engine name.
                DialogResult rdialogResult = System.Windows.Forms.MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00181")
                   + engineServerName + peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00182"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00183"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (rdialogResult == DialogResult.Yes)
                {
                    UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engineAdmin = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
                    UFIDA.U8.WorkFlow.Admin.ResultInfo msg = engineAdmin.WriteOffEngine(engineServerName);
                    if (msg.Result)
                    {
                        // On success only this node is removed. The tree is not reloaded, so the
                        // engine's log nodes leave with it.
                        treeView1.SelectedNode.Remove();
                    }
                    else
                    {
                        MessageBox.Show(msg.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00184"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }

        }

        private void menuItemEngStart_Click(object sender, System.EventArgs e)
        {
            EngStart();
        }
        /// <summary>
        /// Requires a selected engine node, running or stopped. Its tag is the engine name used to
        /// fetch a fresh broker.
        /// </summary>
        public void EngStart()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Engine || treeNode.ImageIndex == ImageKeyList.EngineStop)
            {
                string engineServerName = treeNode.Tag.ToString();
                UFIDA.U8.WorkFlow.Admin.ResultInfo msg = new UFIDA.U8.WorkFlow.Admin.ResultInfo();
                UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engineAdmin = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
                string Retstr = "";
                UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker broker = engineAdmin.GetEngineBroker(engineServerName, ref msg);
                // The call runs on the UI thread, so the window waits for it. Retstr receives the
                // broker's text, which is shown on failure.
                if (broker.EngineStart(ref Retstr))
                {
                    treeNode.ImageIndex = ImageKeyList.Engine;
                    treeNode.SelectedImageIndex = ImageKeyList.Engine;
                }
                else
                {
                    // A failed start marks the node as stopped even if it was showing as running.
                    treeNode.ImageIndex = ImageKeyList.EngineStop;
                    treeNode.SelectedImageIndex = ImageKeyList.EngineStop;
                    string Titel = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                    string Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00186");
                    System.Windows.Forms.MessageBox.Show(this, Caption + "\n" + Retstr, Titel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }

        }

        private void menuItemEngStop_Click(object sender, System.EventArgs e)
        {
            EngStop();
        }
        /// <summary>
        /// Runs only for a running engine (kind 2). The icon is set to 4 on success and left at 2
        /// on failure, and the broker's text is appended to the error caption.
        /// </summary>
        public void EngStop()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Engine)
            {
                string engineServerName = treeNode.Tag.ToString();
                UFIDA.U8.WorkFlow.Admin.ResultInfo msg = new UFIDA.U8.WorkFlow.Admin.ResultInfo();
                UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engineAdmin = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
                UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker broker = engineAdmin.GetEngineBroker(engineServerName, ref msg);
                string Retstr = "";
                if (broker.EngineStop(ref Retstr))
                {
                    treeNode.ImageIndex = ImageKeyList.EngineStop;
                    treeNode.SelectedImageIndex = ImageKeyList.EngineStop;
                }
                else
                {
                    treeNode.ImageIndex = ImageKeyList.Engine;
                    treeNode.SelectedImageIndex = ImageKeyList.Engine;
                    string Titel = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                    string Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00188") + Retstr;
                    System.Windows.Forms.MessageBox.Show(this, Caption, Titel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// Archiving is followed by a full reload, so the new book appears under the engine's
        /// archive group.
        /// </summary>
        private void menuItemEngLog_Click(object sender, System.EventArgs e)
        {
            LogArchive();
            Agency.GetAdminSetting().Refresh();
        }
        /// <summary>
        /// Expects a selected node whose tag is 'engine|number', such as a live log's 'name|0'. The
        /// number is parsed as the log type.
        /// </summary>
        public void LogArchive()
        {
            TreeNode treeNode = treeView1.SelectedNode;

            String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
            string engineServerName = arr[0];
            int LogType = System.Convert.ToInt32(arr[1]);
            // Passes an empty second argument and the KeepInArchive action. The resulting list
            // replaces whatever the work place was showing.
            EngineLogList LogList = new EngineLogList(engineServerName, "", LogType, EngineLogAction.KeepInArchive);
            LogList.Dock = System.Windows.Forms.DockStyle.Fill;
            LogList.Show();
            Agency.GetWorkPlace().Refresh(LogList);
        }
        /// <summary>
        /// Opens a default view. With nothing selected it uses the first child of the first
        /// top-level node. With a top-level node selected it uses the first top-level node. The
        /// chosen node's image and tag are then overwritten so that TreeViewClick takes the log
        /// branch with type 2.
        /// </summary>
        public void Active()
        {
            TreeNode activeNode = treeView1.SelectedNode;
            if (activeNode == null)
            {
                // Requires the tree to have at least one top-level node with a child, otherwise
                // the indexer throws.
                activeNode = treeView1.Nodes[0];
                activeNode = activeNode.Nodes[0];
            }
            else
            {
                if (activeNode.Parent == null) activeNode = treeView1.Nodes[0];
            }

            // Both changes stay on the node, so later clicks and right-clicks treat it as a log
            // node tagged 'bishop|2'.
            activeNode.ImageIndex = ImageKeyList.Log;
            activeNode.Tag = "bishop|2";
            if (activeNode != null)
                TreeViewClick(activeNode);
        }
        /// <summary>
        /// Dispatches on the node's image index through separate if statements, each of which
        /// builds a view, docks it and hands it to the work place. Most branches also switch the
        /// toolbar and reset selHash. Any exception is shown in a message box and is not rethrown.
        /// </summary>
        private void TreeViewClick(System.Windows.Forms.TreeNode node)
        {
            try
            {
                if (IsInitialize) return;
                if (node.ImageIndex == ImageKeyList.Sys)
                {
                    #region 日志管理系统
                    Agency.ToolBarVisible(TreeViewNodeType.Engine);
                    selHash = new Hashtable();
                    string ServerName =LoginInfo.getAppServer();

                    EngineLog logformframform = new EngineLog(ServerName);
                    logformframform.Dock = System.Windows.Forms.DockStyle.Fill;
                    logformframform.Show();
                    Agency.GetWorkPlace().Refresh(logformframform);
                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.EngineGroup)
                {
                    #region 服务器节点
                    // A server node with engine children and one without select different toolbar
                    // sets.
                    if (node.Nodes.Count > 0)
                    {
                        Agency.ToolBarVisible(TreeViewNodeType.EngineGroupCancel);
                    }
                    else
                    {
                        Agency.ToolBarVisible(TreeViewNodeType.EngineGroup);
                    }

                    // Uses engManager from the last LoadEngList, so it reflects the engines known
                    // at the last load.
                    EngineList processserversettingcontrol = new EngineList(engManager);
                    selHash = new Hashtable();
                    processserversettingcontrol.Dock = System.Windows.Forms.DockStyle.Fill;
                    processserversettingcontrol.Show();
                    Agency.GetWorkPlace().Refresh(processserversettingcontrol);

                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.Engine)
                {
                    #region 当前服务器节点


                    Agency.ToolBarVisible(TreeViewNodeType.Engine);
                    // For engine nodes, the tag is the engine name, built in ThreadTask_Admin.
                    string ServerName = node.Tag.ToString();
                    EngineLog logformframe = new EngineLog(ServerName);
                    logformframe.Dock = System.Windows.Forms.DockStyle.Fill;
                    logformframe.Show();
                    Agency.GetWorkPlace().Refresh(logformframe);
                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.EngineStop)
                {
                    #region 未启动服务器节点


                    Agency.ToolBarVisible(TreeViewNodeType.EngineStop);
                    string ServerName = node.Tag.ToString();
                    EngineLog logformframe = new EngineLog(ServerName);
                    selHash = new Hashtable();
                    logformframe.Dock = System.Windows.Forms.DockStyle.Fill;
                    logformframe.Show();
                    Agency.GetWorkPlace().Refresh(logformframe);
                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.Log)
                {
                    #region  日志管理系统
                    SelsaRo.U8.Framework.SecurityCommon.UserContext userContext = LoginInfo.getU8Login();
                    String LocalServer = System.Environment.MachineName;
                    EngineLog logformframemain = new EngineLog(LocalServer);
                    // Log tags split into the server field and a numeric type, and the type
                    // chooses among the four mail and audit lists below.
                    String[] arr = node.Tag.ToString().Split(new char[] { '|' });
                    selHash = new Hashtable();

                    string fullname = node.Tag.ToString();
                    string engineServerName = arr[0];
                    string LogType = arr[1];
                    int LogTypeInt = System.Convert.ToInt32(arr[1]);


                    if (LogTypeInt == EngineLogType.mailsuccess)
                    {
                        AuditLogList auditList = new AuditLogList(engineServerName, LogType, EngineLogType.mailsuccess, "");
                        auditList.Dock = System.Windows.Forms.DockStyle.Fill;
                        auditList.Show();
                        Agency.GetWorkPlace().Refresh(auditList);
                    }
                    if (LogTypeInt == EngineLogType.mailfailed)
                    {
                        AuditLogList auditList = new AuditLogList(engineServerName, LogType, EngineLogType.mailfailed, "");
                        auditList.Dock = System.Windows.Forms.DockStyle.Fill;
                        auditList.Show();
                        Agency.GetWorkPlace().Refresh(auditList);
                    }
                    if (LogTypeInt == EngineLogType.usernofound)
                    {
                        AuditLogList auditList = new AuditLogList(engineServerName, LogType, EngineLogType.usernofound, "");
                        auditList.Dock = System.Windows.Forms.DockStyle.Fill;
                        auditList.Show();
                        Agency.GetWorkPlace().Refresh(auditList);
                    }
                    if (LogTypeInt == EngineLogType.audtList)
                    {
                        AuditLogList auditList = new AuditLogList(engineServerName, LogType, EngineLogType.audtList, "");
                        auditList.Dock = System.Windows.Forms.DockStyle.Fill;
                        auditList.Show();
                        Agency.GetWorkPlace().Refresh(auditList);
                        // The audit type also rebuilds the log branch on the registered settings
                        // control, which clears and refills the whole tree.
                        Agency.GetAdminSetting().AdminTreeViewRefresh();
                    }


                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.AuditLog)
                {
                    #region  审计日志

                    Agency.ToolBarVisible(TreeViewNodeType.AuditLog);
                    String[] arr = node.Tag.ToString().Split(new char[] { '|' });
                    selHash = new Hashtable();
                    string _fullname = node.Tag.ToString();


                    string engineServerName = arr[0];
                    string LogType = arr[1];

                    // The second tag field is passed on as text, along with the audit list
                    // constant.
                    AuditLogList logList = new AuditLogList(engineServerName, LogType, EngineLogType.audtList, "");
                    logList.Dock = System.Windows.Forms.DockStyle.Fill;
                    logList.Show();
                    Agency.GetWorkPlace().Refresh(logList);

                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.LogHistory)
                {
                    #region 运行日志节点

                    Agency.ToolBarVisible(TreeViewNodeType.HistoryLogArchive);
                    selHash = new Hashtable();
                    String[] arr = node.Tag.ToString().Split(new char[] { '|' });
                    string fullname = node.Tag.ToString();
                    string engineServerName = arr[0];
                    string LogType = arr[1];

                    // The book ID from the tag selects which archived book the list loads.
                    EngineLogList logList = new EngineLogList(engineServerName, LogType, EngineLogType.History, "");
                    logList.Dock = System.Windows.Forms.DockStyle.Fill;
                    logList.Show();
                    Agency.GetWorkPlace().Refresh(logList);
                    #endregion
                }
                if (node.ImageIndex == ImageKeyList.FolderClose)
                {
                    // The archived books of an engine (its group node's tag).
                    EngineLogHistory history = new EngineLogHistory(node.Tag.ToString());
                    history.Dock = System.Windows.Forms.DockStyle.Fill;
                    // This branch does not call Show or change the toolbar; the history view goes
                    // straight to the work place.
                    Agency.GetWorkPlace().Refresh(history);
                }
                if (node.ImageIndex == ImageKeyList.MomServer)
                {
                    #region 通讯参数
                    Agency.ToolBarVisible(TreeViewNodeType.MomServer);
                    // Type 0 is passed here, while the check menu passes 1.
                    MOMInfoShow(0);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                CommonAppUtility.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Re-runs the click dispatch for the current selection.
        /// </summary>
        private void menuItemOpen_Click(object sender, System.EventArgs e)
        {
            TreeViewClick(treeView1.SelectedNode);
        }

        private void menuItemLogClear_Click(object sender, System.EventArgs e)
        {
            LogClear();
        }
        /// <summary>
        /// Expects a selected node. Live or typed log nodes parse their type as a number, while
        /// archived books pass the book ID as text. Both ask for confirmation before the list is
        /// created with the Clear action.
        /// </summary>
        public void LogClear()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Log)
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                int LogType = System.Convert.ToInt32(arr[1]);
                DialogResult dr = System.Windows.Forms.MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00189"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00190"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    EngineLogList LogList = new EngineLogList(engineServerName, "", LogType, EngineLogAction.Clear);
                    LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                    LogList.Show();
                    Agency.GetWorkPlace().Refresh(LogList);
                }
            }
            if (treeNode.ImageIndex == ImageKeyList.LogHistory) //运行日志
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                string LogType = arr[1];
                DialogResult dr = System.Windows.Forms.MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00189"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00190"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    EngineLogList LogList = new EngineLogList(engineServerName, LogType, EngineLogType.History, EngineLogAction.Clear);
                    LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                    LogList.Show();
                    Agency.GetWorkPlace().Refresh(LogList);
                    // Only archived books trigger a reload, so the book list in the tree is
                    // rebuilt after clearing.
                    Agency.GetAdminSetting().Refresh();
                }
            }

        }

        /// <summary>
        /// Reopens the selected log with the Show action, using the same tag parsing as LogClear,
        /// without asking for confirmation.
        /// </summary>
        private void menuItemLogReflash_Click(object sender, System.EventArgs e)
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Log)
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                int LogType = System.Convert.ToInt32(arr[1]);
                EngineLogList LogList = new EngineLogList(engineServerName, "", LogType, EngineLogAction.Show);
                LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                LogList.Show();
                Agency.GetWorkPlace().Refresh(LogList);
            }
            if (treeNode.ImageIndex == ImageKeyList.LogHistory) //运行日志
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                string LogType = arr[1];
                EngineLogList LogList = new EngineLogList(engineServerName, LogType, EngineLogType.History, EngineLogAction.Show);
                LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                LogList.Show();
                Agency.GetWorkPlace().Refresh(LogList);
            }
        }

        private void menuItemLogExport_Click(object sender, System.EventArgs e)
        {
            LogExport();
        }
        /// <summary>
        /// Asks for a target file, then opens the list with the chosen file name passed where the
        /// other calls pass an action. OverwritePrompt asks before an existing file is replaced.
        /// </summary>
        public void LogExport()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Log)
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                int LogType = System.Convert.ToInt32(arr[1]);

                saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.DefaultExt = "*.log|*.LOG";
                saveFileDialog1.Filter = "*.log|*.LOG";
                saveFileDialog1.OverwritePrompt = true;
                DialogResult dr = saveFileDialog1.ShowDialog();
                EngineLogList LogList = new EngineLogList(engineServerName, "", LogType, saveFileDialog1.FileName);
                LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                LogList.Show();
                Agency.GetWorkPlace().Refresh(LogList);
            }
            if (treeNode.ImageIndex == ImageKeyList.LogHistory) //运行日志
            {
                String[] arr = treeNode.Tag.ToString().Split(new char[] { '|' });
                string engineServerName = arr[0];
                string LogType = arr[1];

                saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.DefaultExt = "*.log|*.LOG";
                saveFileDialog1.Filter = "*.log|*.LOG";
                saveFileDialog1.OverwritePrompt = true;
                DialogResult dr = saveFileDialog1.ShowDialog();
                EngineLogList LogList = new EngineLogList(engineServerName, LogType, EngineLogType.History, saveFileDialog1.FileName);
                LogList.Dock = System.Windows.Forms.DockStyle.Fill;
                LogList.Show();
                Agency.GetWorkPlace().Refresh(LogList);
            }
        }

        /// <summary>
        /// Right-clicking selects the node under the cursor, sets which menu items are visible for
        /// that node kind, then shows the menu. Other buttons only hide the properties item.
        /// </summary>
        private void treeView1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //清空菜单项的需用
            menuItemEngineInfo.Visible = false;
            if (e.Button == MouseButtons.Right)
            {
                TreeNode nodeAt = treeView1.GetNodeAt(e.X, e.Y);
                if (nodeAt != null)
                {
                    this.menuItemEngCancle.Enabled = false;
                    this.menuItemEngCancle.Visible = false;
                    this.menuItemEngStop.Enabled = false;
                    this.menuItemEngStop.Visible = false;
                    this.menuItemEngStart.Enabled = false;
                    this.menuItemEngStart.Visible = false;

                    menuItemEngineInfo.Visible = false;
                    // Changing the selection fires AfterSelect, so a right-click also opens the
                    // node's view when the control is visible.
                    treeView1.SelectedNode = nodeAt;

                    // Every branch hides and disables the register item, so it stays unavailable
                    // whatever node is clicked.
                    if (nodeAt.ImageIndex == ImageKeyList.EngineGroup)
                    {
                        if (nodeAt.Nodes.Count > 0)
                        {
                            this.menuItemEngReg.Enabled = false;
                            this.menuItemEngReg.Visible = false;
                        }
                        else
                        {
                            this.menuItemEngReg.Enabled = false;
                            this.menuItemEngReg.Visible = false;
                        }
                    }
                    else
                    {
                        this.menuItemEngReg.Enabled = false;
                        this.menuItemEngReg.Visible = false;
                    }
                    // Only the MOM node shows the check item, and the register item stays hidden
                    // for it too.
                    if (nodeAt.ImageIndex == ImageKeyList.MomServer)
                    {
                        menuItemMomRegister.Visible = false;
                        menuItemMoMCheck.Visible = true;
                    }
                    else
                    {
                        menuItemMomRegister.Visible = false;
                        menuItemMoMCheck.Visible = false;
                    }

                    // && binds tighter than ||, so this reads (a Log node whose tag ends in '|0')
                    // or an archived book. 'bishop|10' does not end in '|0', so mail and audit
                    // nodes fall to the else branch.
                    if (nodeAt.ImageIndex == ImageKeyList.Log && nodeAt.Tag.ToString().EndsWith("|0") || nodeAt.ImageIndex == ImageKeyList.LogHistory)
                    {
                        #region 处理右键菜单
                        {
                            String[] arr = nodeAt.Tag.ToString().Split(new char[] { '|' });
                            string engineServerName = arr[0];
                            string LogType = arr[1];
                            // Live logs get archive, refresh, clear and export, while archived
                            // books get clear and export only.
                            if (nodeAt.Tag.ToString().EndsWith("|0"))
                            {
                                menuItemEngLog.Visible = true;
                                menuItemLogReflash.Visible = true;
                            }
                            else
                            {
                                menuItemEngLog.Visible = false;
                                menuItemLogReflash.Visible = false;
                            }

                            menuItemLogClear.Visible = true;
                            menuItemLogExport.Visible = true;
                        }
                        #endregion

                    }
                    else
                    {
                        menuItemEngLog.Visible = false;
                        menuItemLogClear.Visible = false;
                        menuItemLogReflash.Visible = false;
                        menuItemLogExport.Visible = false;
                    }
                }
                // On empty space the menu still opens. Every item keeps the visibility set by the
                // previous right-click, except properties, which is hidden.
                contextMenu1.Show(this, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Selects the expanded node, which runs AfterSelect. Folder nodes switch their selected
        /// image to open. Expanding a folder also expands its parent and every descendant.
        /// </summary>
        private void treeView1_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == ImageKeyList.FolderClose || e.Node.ImageIndex == ImageKeyList.FolderOpen)
            {
                if (e.Node.IsExpanded)
                {
                    e.Node.SelectedImageIndex = ImageKeyList.FolderOpen;
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
                else
                {
                    e.Node.SelectedImageIndex = ImageKeyList.FolderClose;
                }
            }
        }

        /// <summary>
        /// Shares the expand logic. After a collapse IsExpanded is false, so a folder ends with the
        /// closed selected image.
        /// </summary>
        private void treeView1_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == ImageKeyList.FolderClose || e.Node.ImageIndex == ImageKeyList.FolderOpen)
            {
                if (e.Node.IsExpanded)
                {
                    e.Node.SelectedImageIndex = ImageKeyList.FolderOpen;
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.ExpandAll();
                }
                else
                {
                    e.Node.SelectedImageIndex = ImageKeyList.FolderClose;
                }
            }
        }

        #region 通讯参数
        /// <summary>
        /// The type is handed to MOMInfo: 0 when the MOM node is clicked, 1 from the check item.
        /// Relies on momManger, which the background load creates.
        /// </summary>
        private void MOMInfoShow(int type)
        {
            MOMInfo momInfo = new MOMInfo(type);

            momInfo.txtMomName.Text = momManger.GetDefaultMOMServerName();
            momInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            momInfo.Show();
            Agency.GetWorkPlace().Refresh(momInfo);
        }
        /// <summary>
        /// Returns the engine names in the order the manager lists its brokers, and returns an
        /// empty list when that list is null or empty. As a side effect it replaces engManager,
        /// which other methods read.
        /// </summary>
        private System.Collections.ArrayList LoadEngList()
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
            System.Collections.ArrayList _list = engManager.GetRegisterEngineList();
            if (_list != null && _list.Count > 0)
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker broker = (UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker)_list[i];
                    list.Add(broker.EngineServerName);
                }
            }
            return list;
        }
        private void menuItemMomRegister_Click(object sender, System.EventArgs e)
        {
            MomReg();
        }
        public void MomReg()
        {
            // This local manager shadows the field, so the engine check uses a fresh engine list
            // and leaves the field unchanged.
            UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
            System.Collections.ArrayList engnameList = engManager.GetRegisterEngineList();
            if (engnameList == null || engnameList.Count == 0)
            {
                // Appends the msg field's text, left by the last load's broker and book lookups.
                System.Windows.Forms.MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00193") + msg.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00194"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // The dialog receives the default MOM server name from the manager the background
                // load created.
                MOMRegister momReg = new MOMRegister(momManger.GetDefaultMOMServerName());
                DialogResult result = momReg.ShowDialog();
            }
        }
        private void menuItemMoMCheck_Click(object sender, System.EventArgs e)
        {
            MoMCheck();
        }
        /// <summary>
        /// Opens the same MOM view as a node click, but with type 1.
        /// </summary>
        public void MoMCheck()
        {
            MOMInfoShow(1);
        }

        /// <summary>
        /// Folder nodes get their open or closed selected image and, when expanded, open their
        /// parent and all descendants. The node's view opens only while the control is visible, so
        /// selections made while it is hidden build nothing.
        /// </summary>
        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            treeView1.SelectedNode = e.Node;
            if (e.Node.ImageIndex == ImageKeyList.FolderClose || e.Node.ImageIndex == ImageKeyList.FolderOpen)
            {
                if (e.Node.IsExpanded)
                {
                    if (e.Node.Parent != null)
                    {
                        e.Node.Parent.Expand();
                    }
                    e.Node.SelectedImageIndex = ImageKeyList.FolderOpen;
                    e.Node.ExpandAll();

                }
                else
                {
                    e.Node.SelectedImageIndex = ImageKeyList.FolderClose;
                }
            }
            TreeNode selectedNode = treeView1.SelectedNode;
            if (this.Visible)
            {
                TreeViewClick(selectedNode);
            }
        }

        private void menuItemEngineInfo_Click(object sender, System.EventArgs e)
        {
            this.EngineInfo();
        }
        /// <summary>
        /// Shows the properties dialog modally for a selected engine node, running or stopped, and
        /// does nothing for other kinds.
        /// </summary>
        public void EngineInfo()
        {
            TreeNode treeNode = treeView1.SelectedNode;
            if (treeNode.ImageIndex == ImageKeyList.Engine || treeNode.ImageIndex == ImageKeyList.EngineStop)
            {
                string engineServerName = treeNode.Tag.ToString();

                EngineInfo engineInfo = new EngineInfo(engineServerName);

                DialogResult result = engineInfo.ShowDialog();

            }

        }

        #endregion

        /// <summary>
        /// Wired by the designer in addition to the AfterSelect handler that Run attaches. This one
        /// has no body.
        /// </summary>
        private void treeView1_AfterSelect_1(object sender, TreeViewEventArgs e)
        {

        }

    }
}
