/*
 * Builds the admin's main window from a menu strip, three flow-layout tool bars, the left pane
 * docked by UltraDockManager and a work area that fills the rest. Every menu entry and tool is
 * made through Menu, Tool or Bar, which record it by key so later code can enable, disable or show
 * it by that key. ShowToolBar picks the one visible bar, ToolBarVisible enables tools by tree node
 * kind, and SetWindowsMenuButtonEnable toggles the instance windows. Agency is created before the
 * controls are built, and closing the form logs out and disposes Agency.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using ResManager = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// The admin's main window: the log tree (AdminLeft with AdminView) in a dock pane on the left,
    /// the work area (AdminWorkPlace) filling the rest, and the menus and tools named by
    /// ButtonKeyList, each wired to the method this version has for it.
    /// </summary>
    public class AdminMain : Form
    {
        public AdminLeft adminLeft;
        public AdminWorkPlace adminWorkPlace;
        public UltraDockManager ultraDockManager1;
        public ToolStripMenuItem treeViewStateButtonTool;
        private AdminView adminView;
        private MenuStrip mainMenu;
        /// <summary>
        /// Tool bars by tab key; ShowToolBar makes exactly the bar with the matching key visible
        /// and hides all others.
        /// </summary>
        private readonly Dictionary<string, ToolStrip> toolBars = new Dictionary<string, ToolStrip>();
        /// <summary>
        /// Every menu entry and tool by key, for enabling by key; a repeated key keeps only the
        /// last item added.
        /// </summary>
        private readonly Dictionary<string, ToolStripItem> tools = new Dictionary<string, ToolStripItem>();
        /// <summary>
        /// Item collections of the tool bars, so that Tool can tell a bar from a menu.
        /// </summary>
        private readonly List<ToolStripItemCollection> barItems = new List<ToolStripItemCollection>();

        // The node kinds that ToolBarVisible receives, with the engine, MOM and log tools each enables (the mail
        // tools act on whatever mail list is open).
        private static readonly Dictionary<int, string[]> barTools = new Dictionary<int, string[]>
        {
            { TreeViewNodeType.EngineGroup, new[] { ButtonKeyList.btnEngineReg } },
            { TreeViewNodeType.Engine, new[] { ButtonKeyList.btnStop, ButtonKeyList.btnEngineRegCancle, ButtonKeyList.btnSeeView, ButtonKeyList.btnDel, ButtonKeyList.btnExport, ButtonKeyList.btnRefresh } },
            { TreeViewNodeType.HistoryLogArchive, new[] { ButtonKeyList.btnDel, ButtonKeyList.btnExport, ButtonKeyList.btnRefresh } },
            { TreeViewNodeType.MomServer, new[] { ButtonKeyList.btnRegMom, ButtonKeyList.btnCheck } },
            { TreeViewNodeType.EngineStop, new[] { ButtonKeyList.btnStart, ButtonKeyList.btnEngineRegCancle, ButtonKeyList.btnSeeView } },
            { TreeViewNodeType.EngineGroupCancel, new[] { ButtonKeyList.btnEngineReg, ButtonKeyList.btnEngineRegCancle } },
            { TreeViewNodeType.AuditLog, new[] { ButtonKeyList.btnRefresh, ButtonKeyList.btnExport } },
        };

        public AdminMain()
        {
            // The panes call back through Agency while they are built.
            Agency.CreateAgency(this);
            // Load is wired after the controls exist, so AdminMain_Load can start the left pane's
            // work once the form is shown.
            InitializeComponent();
            Load += new EventHandler(AdminMain_Load);
        }

        private void InitializeComponent()
        {
            this.Text = ResManager.GetString("U8.WF.Admin.adminmain.00148");
            this.Size = new System.Drawing.Size(1024, 720);
            this.StartPosition = FormStartPosition.CenterScreen;

            mainMenu = new MenuStrip();
            mainMenu.Name = ButtonKeyList.mnuMenu;
            ToolStripMenuItem file = Menu(mainMenu.Items, ButtonKeyList.munPopupMenuFile, "File");
            Tool(file.DropDownItems, ButtonKeyList.mnuFileOption, "Option", delegate { new AuditActionSetting().ShowDialog(this); });
            Tool(file.DropDownItems, ButtonKeyList.munFileExit, "Exit", delegate { Close(); });
            ToolStripMenuItem action = Menu(mainMenu.Items, ButtonKeyList.mnuAction, "Action");
            Tool(action.DropDownItems, ButtonKeyList.mnuCheck, "Check", delegate { Setting().MoMCheck(); });
            Tool(action.DropDownItems, ButtonKeyList.mnuAuditActionSetting, "Audit actions", delegate { new AuditActionSetting().ShowDialog(this); });
            Tool(action.DropDownItems, ButtonKeyList.mnuDataCompress, "Data compress", delegate { new DataCompress(LoginInfo.getWFConString()).ShowDialog(this); });
            ToolStripMenuItem window = Menu(mainMenu.Items, ButtonKeyList.mnuWindow, "Window");
            treeViewStateButtonTool = (ToolStripMenuItem)Tool(window.DropDownItems, ButtonKeyList.mnuTreeView, "Tree view", delegate { Agency.GetAgency().ShowWindow(ViewType.TreeView); });
            treeViewStateButtonTool.CheckOnClick = true;
            treeViewStateButtonTool.Checked = true;
            Tool(window.DropDownItems, ButtonKeyList.btnInstanceVar, "Instance variables", delegate { Agency.GetAgency().ShowWindow(ViewType.InstanceVariable); });
            Tool(window.DropDownItems, ButtonKeyList.btnInstanceTime, "Instance time", delegate { Agency.GetAgency().ShowWindow(ViewType.InstanceTime); });
            ToolStripMenuItem help = Menu(mainMenu.Items, ButtonKeyList.mnuHelp, "Help");
            Tool(help.DropDownItems, ButtonKeyList.mnuHelpDoc, "Help", delegate { Agency.ShowHelp("0"); });
            Tool(help.DropDownItems, ButtonKeyList.mnuAbout, "About", delegate { new AboutHelp().ShowDialog(this); });

            // One tool bar per tab of the left pane (ShowToolBar picks it by the tab's key).
            ToolStrip setting = Bar(ButtonKeyList.tabSetting);
            Tool(setting.Items, ButtonKeyList.btlGoBack, "Back", delegate { adminWorkPlace.GoBack(); });
            Tool(setting.Items, ButtonKeyList.btlGoForward, "Forward", delegate { adminWorkPlace.GoForward(); });
            Tool(setting.Items, ButtonKeyList.btnRefresh, "Refresh", delegate { adminWorkPlace.Reload(); });
            Tool(setting.Items, ButtonKeyList.btnEngineReg, "Register", delegate { Setting().EngineReg(); });
            Tool(setting.Items, ButtonKeyList.btnEngineRegCancle, "Deregister", delegate { Setting().EngCancle(); });
            Tool(setting.Items, ButtonKeyList.btnStart, "Start", delegate { Setting().EngStart(); });
            Tool(setting.Items, ButtonKeyList.btnStop, "Stop", delegate { Setting().EngStop(); });
            Tool(setting.Items, ButtonKeyList.btnSeeView, "Properties", delegate { Setting().EngineInfo(); });
            Tool(setting.Items, ButtonKeyList.btnRegMom, "MOM", delegate { Setting().MomReg(); });
            Tool(setting.Items, ButtonKeyList.btnCheck, "Check", delegate { Setting().MoMCheck(); });
            Tool(setting.Items, ButtonKeyList.btnArchive, "Archive", delegate { Setting().LogArchive(); Setting().Refresh(); });
            Tool(setting.Items, ButtonKeyList.btnDel, "Clear", delegate { Setting().LogClear(); });
            Tool(setting.Items, ButtonKeyList.btnExport, "Export", delegate { Setting().LogExport(); });
            Tool(setting.Items, ButtonKeyList.btnReTaskSend, "Resend", delegate { AuditList(l => l.ReSendMails(MailTable())); });
            Tool(setting.Items, ButtonKeyList.btnDelLog, "Delete", delegate { AuditList(l => DeleteMails(l)); });
            // AuditLogList's other mail-log commands have no key of their own in ButtonKeyList.
            Tool(setting.Items, "btnReSetResend", "Edit and resend", delegate { AuditList(l => l.ReSetResendMailSelect(MailTable())); });
            Tool(setting.Items, "btnDelAllLogs", "Delete all", delegate { AuditList(l => DeleteAllMails(l)); });
            Tool(setting.Items, ButtonKeyList.btnIntranet, "Audit test", delegate { new AuditTest().ShowDialog(this); });
            Tool(setting.Items, ButtonKeyList.btnInternet, "Audit test (internet)", delegate { new AuditTest { isInternet = true }.ShowDialog(this); });
            Tool(setting.Items, ButtonKeyList.btnExit, "Exit", delegate { Close(); });

            ToolStrip flow = Bar(ButtonKeyList.tabFlowView);
            Tool(flow.Items, ButtonKeyList.btnEffect, "Publish", delegate { adminWorkPlace.Effect(); });
            Tool(flow.Items, ButtonKeyList.btnNoEffect, "Withdraw", delegate { adminWorkPlace.NoEffect(); });
            Tool(flow.Items, ButtonKeyList.btnUseOld, "Use old", delegate { adminWorkPlace.UseOld(); });
            Tool(flow.Items, ButtonKeyList.btnModeReuse, "Resume", delegate { adminWorkPlace.Reuse(); });
            Tool(flow.Items, ButtonKeyList.btnDelModel, "Delete model", delegate { adminWorkPlace.DelModel(); });
            Tool(flow.Items, ButtonKeyList.btnCallDesigner, "Designer", delegate { CallDesigner(); });

            ToolStrip instance = Bar(ButtonKeyList.tabFlowInstanceView);
            Tool(instance.Items, ButtonKeyList.btnView, "Open", delegate { adminWorkPlace.Open(); });
            Tool(instance.Items, ButtonKeyList.btnHangup, "Hang up", delegate { adminWorkPlace.Hangup(); });
            Tool(instance.Items, ButtonKeyList.btnRun, "Continue", delegate { adminWorkPlace.Run(); });
            Tool(instance.Items, ButtonKeyList.btnDelete, "Delete", delegate { adminWorkPlace.Delete(); });
            Tool(instance.Items, ButtonKeyList.btnUpdateInstance, "Update", delegate { adminWorkPlace.UpdateInstance(); });
            Tool(instance.Items, ButtonKeyList.btnInstanceLog, "Instance log", delegate { adminWorkPlace.InstanceLog(); });
            Tool(instance.Items, ButtonKeyList.btnReload, "Reload", delegate { adminWorkPlace.Reload(); });

            adminWorkPlace = new AdminWorkPlace();
            adminWorkPlace.Dock = DockStyle.Fill;
            adminLeft = new AdminLeft();
            adminLeft.Width = 260;
            adminView = new AdminView();
            adminLeft.Refresh(adminView);
            // Archive acts on the live log only (tag "server|0"), where the tree's right-click menu offers it.
            tools[ButtonKeyList.btnArchive].Enabled = false;
            GetAdminSetting().treeView1.AfterSelect += delegate (object s, TreeViewEventArgs e)
            {
                tools[ButtonKeyList.btnArchive].Enabled = e.Node.Tag != null && e.Node.Tag.ToString().EndsWith("|0");
            };

            this.Controls.Add(adminWorkPlace);
            ultraDockManager1 = new UltraDockManager();
            ultraDockManager1.HostControl = this;
            ultraDockManager1.DockControls(new Control[] { adminLeft }, DockedLocation.DockedLeft, ChildPaneStyle.VerticalSplit);
            foreach (ToolStrip bar in toolBars.Values)
                this.Controls.Add(bar);
            this.Controls.Add(mainMenu);
            this.MainMenuStrip = mainMenu;
            ShowToolBar(ButtonKeyList.tabSetting);
            SetWindowsMenuButtonEnable(false);
        }

        private ToolStripMenuItem Menu(ToolStripItemCollection items, string key, string text)
        {
            // When the resource lookup returns the key itself, nothing is mapped and the fallback
            // text is used; e.g. an unmapped key for the Action menu shows "Action".
            ToolStripMenuItem item = new ToolStripMenuItem(ResManager.GetString(key) == key ? text : ResManager.GetString(key));
            item.Name = key;
            items.Add(item);
            tools[key] = item;
            return item;
        }

        private ToolStripItem Tool(ToolStripItemCollection items, string key, string text, EventHandler click)
        {
            // Items added to a tool bar become buttons and all others menu entries; tool texts are
            // fixed, not looked up.
            ToolStripItem item = barItems.Contains(items) ? (ToolStripItem)new ToolStripButton(text) : new ToolStripMenuItem(text);
            item.Name = key;
            item.Click += delegate (object s, EventArgs e)
            {
                // An exception from a command is logged and shown in a message box, so it does not
                // leave the click handler.
                try { click(s, e); }
                catch (Exception exp) { FlowAdminException.LogException(exp); MessageBox.Show(exp.Message); }
            };
            items.Add(item);
            tools[key] = item;
            return item;
        }

        private ToolStrip Bar(string key)
        {
            ToolStrip bar = new ToolStrip();
            bar.Name = key;
            // Flow layout wraps the tools onto further rows when the window is narrower than the
            // bar.
            bar.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolBars[key] = bar;
            barItems.Add(bar.Items);
            return bar;
        }

        private AdminSetting Setting()
        {
            return GetAdminSetting();
        }

        private void AuditList(Action<AuditLogList> act)
        {
            // Mail commands do nothing unless the work area currently shows an AuditLogList.
            AuditLogList list = adminWorkPlace.CurrentControl as AuditLogList;
            if (list != null) act(list);
        }

        // The mail table behind the selected log node ("server|type", see AdminSetting).
        private string MailTable()
        {
            TreeNode node = GetAdminSetting().treeView1.SelectedNode;
            // A node without a tag, or a tag without a '|', yields an empty type and so
            // "alltable".
            string[] tag = node == null || node.Tag == null ? new string[0] : node.Tag.ToString().Split('|');
            switch (tag.Length > 1 ? tag[1] : "")
            {
                // E.g. tag "srv|5" splits to {"srv","5"} and maps to the failed-mail table.
                case "4": return "SendMailSuccessMessageTable";
                case "5": return "SendMailFailedMessageTable";
                case "6": return "SendMailUserNotFoundMessageTable";
                default: return "alltable";
            }
        }

        private void DeleteMails(AuditLogList list)
        {
            string table = MailTable();
            // The "alltable" case deletes across all mail tables instead of one.
            if (table == "alltable") list.DeleteALLTableLogs();
            else list.DeleteLogs(table);
        }

        // Delete all success or all failed mails (the list of the selected node).
        private void DeleteAllMails(AuditLogList list)
        {
            string table = MailTable();
            // For any other table, including "alltable", nothing is deleted.
            if (table == "SendMailSuccessMessageTable") list.DeleteAllSuccessLogs();
            else if (table == "SendMailFailedMessageTable") list.DeleteAllFailedLogs();
        }

        private void AdminMain_Load(object sender, EventArgs e)
        {
            adminLeft.ThreadTask_Admin();
        }

        /// <summary>
        /// Mono's WinForms refreshes every control when its form is disabled (as ShowDialog does), and the panes
        /// override Refresh to reload their data (AuditLogList even replaces itself in the work area, which
        /// refreshes again): under Mono the change is not handed on to the panes.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Type.GetType returns null on runtimes other than Mono, so there the base handler
            // runs as usual.
            if (Type.GetType("Mono.Runtime") == null)
                base.OnEnabledChanged(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The base handler runs first; then the sign-in is ended and Agency is released, so
            // Agency is unusable afterwards.
            base.OnFormClosed(e);
            LoginInfo.LogOut();
            Agency.Dispose();
        }

        public AdminWorkPlace getAdminWorkPlace()
        {
            return adminWorkPlace;
        }

        public AdminSetting GetAdminSetting()
        {
            return adminView.GetAdminSetting();
        }

        public FlowInstanceTreeView GetFlowInstanceTreeView()
        {
            return adminView.GetFlowInstanceTreeView();
        }

        public FlowModelTreeView GetFlowModelTreeView()
        {
            return adminView.GetFlowModelTreeView();
        }

        /// <summary>
        /// The designer is a separate program; this version of the admin has no way to host it.
        /// </summary>
        public void CallDesigner()
        {
            MessageBox.Show(this, ResManager.GetString("U8.WF.Admin.adminmain.calldesigner"), Text);
        }

        public void SetWindowsMenuButtonEnable(bool enable)
        {
            ToolStripItem item;
            // TryGetValue means a missing key is skipped instead of throwing.
            if (tools.TryGetValue(ButtonKeyList.btnInstanceVar, out item)) item.Enabled = enable;
            if (tools.TryGetValue(ButtonKeyList.btnInstanceTime, out item)) item.Enabled = enable;
        }

        public void ShowToolBar(string key)
        {
            foreach (KeyValuePair<string, ToolStrip> bar in toolBars)
                bar.Value.Visible = bar.Key == key;
        }

        public void ToolBarVisible(int type)
        {
            string[] keys;
            // A node kind not in barTools leaves every tool's state as it was.
            if (!barTools.TryGetValue(type, out keys)) return;
            // E.g. for an Engine node btnStop and btnDel become enabled while btnEngineReg and
            // btnStart are disabled; keys that are in no group, such as btnArchive, are not
            // touched.
            foreach (string[] group in barTools.Values)
                foreach (string key in group)
                    tools[key].Enabled = Array.IndexOf(keys, key) >= 0;
        }

        /// <summary>
        /// Opens the main window after the sign-in; when called from a running program (the
        /// designer) the window is shown without starting a second message loop.
        /// </summary>
        public static void RunApplication(bool newLoop)
        {
            AdminMain form = new AdminMain();
            // With newLoop false and a message loop already running on this thread, Show is used,
            // because a nested Application.Run would start a second loop.
            if (newLoop || !Application.MessageLoop)
                Application.Run(form);
            else
                form.Show();
        }
    }
}
