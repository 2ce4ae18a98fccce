/*
 * Hosts an admin panel with one Infragistics tab whose page holds the settings control, and keeps
 * the workflow model and instance tree views alongside it so other code can reach all three
 * through the getters. Construction builds the layout, replaces the tab caption with a localized
 * string, and wires the Load handler and the F1 key handlers. Selecting the tab, or loading the
 * view, activates the settings control. The ThreadTask methods let a worker thread run each
 * child's Run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using System.Resources;

using log4net;
using SelsaRo.U8.Framework.Login;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public class AdminView : UserControl
    {

        public AdminView()
        {
            this.InitializeComponent();
            // Replaces the designer caption of the only tab with localized text;
            // InitializeComponent must run first so that Tabs[0] exists.
            this.ultraTabControl1.Tabs[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00143");       
            Load += new EventHandler(AdminView_Load);
            this.KeyUp += new KeyEventHandler(AdminView_KeyUp);
            // F1 is handled on both the view and the tab control, so help opens whether the key
            // comes up on the view or on the tab control.
            ultraTabControl1.KeyUp += new KeyEventHandler(ultraTabControl1_KeyUp);
        }

        void ultraTabControl1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        void AdminView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// Invoke blocks the caller until Run finishes on the thread that owns this control, so a
        /// background thread can start these loads without touching the child controls directly.
        /// </summary>
        public void ThreadTask_Model()
        {
            Invoke(new LayoutFactory.RunableDelegate(flowModelTreeView1.Run));
        }
        public void ThreadTask_Instance()
        {
            Invoke(new LayoutFactory.RunableDelegate(flowInstanceTreeView1.Run));
        }
        public void ThreadTask_Admin()
        {
            Invoke(new LayoutFactory.RunableDelegate(adminSetting1.Run));
            // Unlike Run, Active runs after Invoke returns, on the caller's own thread.
            adminSetting1.Active();
        }   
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
        Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControl1;
        Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private FlowInstanceTreeView flowInstanceTreeView1;
        private FlowModelTreeView flowModelTreeView1;
        private AdminSetting adminSetting1;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.flowInstanceTreeView1 = new FlowInstanceTreeView();
            this.flowModelTreeView1 = new FlowModelTreeView();
            this.ultraTabControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.adminSetting1 = new AdminSetting();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).BeginInit();
            this.ultraTabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.adminSetting1);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(268, 438);
            // 
            // flowInstanceTreeView1
            // 
            this.flowInstanceTreeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowInstanceTreeView1.Location = new System.Drawing.Point(0, 0);
            this.flowInstanceTreeView1.Name = "flowInstanceTreeView1";
            this.flowInstanceTreeView1.Size = new System.Drawing.Size(268, 438);
            this.flowInstanceTreeView1.TabIndex = 0;
            // 
            // ultraTabControl1
            // 
            this.ultraTabControl1.Controls.Add(this.ultraTabSharedControlsPage1);
            this.ultraTabControl1.Controls.Add(this.ultraTabPageControl1);
            this.ultraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.ultraTabControl1.Name = "ultraTabControl1";
            this.ultraTabControl1.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.ultraTabControl1.Size = new System.Drawing.Size(272, 464);
            this.ultraTabControl1.TabIndex = 27;
            ultraTab1.Key = "tabSetting";
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "日志";
            this.ultraTabControl1.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1});
            this.ultraTabControl1.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.ultraTabControl1_SelectedTabChanged);
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(268, 438);
            // 
            // adminSetting1
            // 
            this.adminSetting1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.adminSetting1.Location = new System.Drawing.Point(0, 0);
            this.adminSetting1.Name = "adminSetting1";
            this.adminSetting1.Size = new System.Drawing.Size(268, 438);
            this.adminSetting1.TabIndex = 0;
            // 
            // AdminView
            // 
            this.Controls.Add(this.ultraTabControl1);
            this.Name = "AdminView";
            this.Size = new System.Drawing.Size(272, 464);
            this.ultraTabPageControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).EndInit();
            this.ultraTabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.ultraTabControl1.Tabs[0].Selected = true;
        }

        private void ultraTabControl1_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            // The settings toolbar is shown on every tab change; only when tab 0 is selected is
            // the settings control also reactivated.
            Agency.ShowToolBar(DockViewType.Setting);
            if (ultraTabControl1.Tabs[0].Selected)
            {
                adminSetting1.Active();

            }
        }

        /// <summary>
        /// The settings control is refreshed only while its tab is selected.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            if (ultraTabControl1.Tabs[0].Selected)
            {
                adminSetting1.Refresh();

            }
        }

        public int GetStatus()
        {
            // Always reports status 0.
            return 0;
        }

        public AdminSetting GetAdminSetting()
        {
            return adminSetting1;
        }
        public FlowInstanceTreeView GetFlowInstanceTreeView()
        {
            return flowInstanceTreeView1;
        }
        public FlowModelTreeView GetFlowModelTreeView()
        {
            return flowModelTreeView1;
        }
        /// <summary>
        /// 特殊原因，只好加下了，不然，启动的时候，加载processAdmin,processModel自定义控件会莫名奇怪的空白界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdminView_Load(object sender, EventArgs e)
        {
            ultraTabControl1.Tabs[0].Selected = true;
            adminSetting1.Active();
        }
    }

}
