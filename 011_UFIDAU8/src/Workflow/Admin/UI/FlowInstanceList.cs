/*
 * Shows workflow process instances in a paged, read-only grid and lets the user open, abort or
 * resume the selected one. The constructor picks the mode: given an account, year and flow ID it
 * pages through every instance of that flow, while given an instance ID it hides the paging bar
 * and lists the instances related to that one. Every load goes through a FlowInstance fetch that
 * gets the paging fields by ref, then through ShowInstanceListToDataGrid, which rebuilds the grid
 * rows and stores each instance ID in the row Tag. Mouse and selection handlers copy that Tag into
 * SelectFlowID, which the open, abort, resume, pause and log actions read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using UFIDA.U8.Workflow.Admin.UI;
using UFIDA.U8.WorkFlow.Admin;
using System.Reflection;
using UFIDA.U8.WorkFlow.Admin.ProcessInstance;
using UFIDA.U8.Workflow.Common;
using peldavik.U8.SendMail;


namespace UFIDA.U8.Workflow.Admin.UI
{
	public class FlowInstanceList : System.Windows.Forms.UserControl
	{
		private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
		/// <summary>
		/// Performs the lookups and the paged instance queries; every load and paging path goes
		/// through it.
		/// </summary>
		private FlowInstance FlowInstanceFactory = new FlowInstance();	// Factory Object
		/// <summary>
		/// Created only by the two parameterised constructors, so DeleteInstance and
		/// ContinueInstance need one of those.
		/// </summary>
		private InstanceManager instanceManager = null;                 // instance manager object
		/// <summary>
		/// Status icons indexed by the numeric status code; GetFlowStatusBMP fills them and
		/// ShowInstanceListToDataGrid picks one per row.
		/// </summary>
		private System.Drawing.Bitmap[] BMPs;
		/// <summary>
		/// Instance ID of the selected row, taken from the row Tag; an empty string means nothing
		/// is selected and makes the action methods return early.
		/// </summary>
		private string SelectFlowID = "";
		private string Year = "";
		private string AccountID = "";
		private string ModelID = "";
		private ResultInfo msg = new ResultInfo();
		private Infragistics.Win.UltraWinGrid.UltraGridRow SelectGridRow = null;
		/// <summary>
		/// Last parsed status of a clicked row; it keeps its old value when the Status cell is
		/// empty.
		/// </summary>
		private int iStatus = 0;
		/// <summary>
		/// Passed as the filter to every paged query and never assigned in this class, so it stays
		/// an empty string.
		/// </summary>
		private string strFilter = "";
		private string EngineServerName = "";
		/// <summary>
		/// Engine session opened in the parameterised constructors; HangUpInstance and
		/// ContinueInstance call through it.
		/// </summary>
		private EngineProxy engineProxy;
		/// <summary>
		/// 必须的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip contextMenu1;
		private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
		private System.Windows.Forms.ToolStripMenuItem menuItemHangup;
		private System.Windows.Forms.ToolStripMenuItem menuItemDelete;
		private System.Windows.Forms.ToolStripMenuItem menuItemRun;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnLast;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnPriv;
		private System.Windows.Forms.Button btnFrist;
		private System.Windows.Forms.TextBox txtTurnPage;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtPagesize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnGo;

		//翻页机制中使用的，替代原本的翻页按钮，2005-12
		private int PageSize = 100;
		/// <summary>
		/// Page shown now; the paged fetch can change it by ref, and it is written to txtTurnPage
		/// and the page label after every load.
		/// </summary>
		private int CurPageNum = 1;
		private int PageNum;
		/// <summary>
		/// Page count from the last fetch; RefreshGrid rejects higher page numbers, and Next and
		/// Last do nothing once CurPageNum equals it.
		/// </summary>
		private int TotalPages = 1;
		private int TotalRecords;
		/// <summary>
		/// Set by ShowInstanceListToDataGrid to the ID of the first and last rows shown, then
		/// handed back by ref on the next paging call.
		/// </summary>
		private int CursorBegin = 0;
		private int CursorEnd = 0;
		private int EndCursorBegin = 0;
		private int EndCursorEnd = 0;
		/// <summary>
		/// Paging command sent with the next fetch; the code sets "Frist", "Back", "Next", "End" or
		/// "Jump" before each query.
		/// </summary>
		private string Action;
		private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
		private System.Windows.Forms.Panel panel2;

		/// <summary>
		/// Designer-only form: no instance manager, engine session or mouse handlers are set up,
		/// and isShowList stays true.
		/// </summary>
		public FlowInstanceList()
		{
			InitializeComponent();
			DisplayLocalized();
			// txtPagesize is read-only, so RefreshGrid always reads back this PageSize value.
			this.txtPagesize.Text = PageSize.ToString();
			// The first fetch after construction uses this command.
			this.Action = "Frist";

			BMPs = this.GetFlowStatusBMP();

			this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
		}

		/// <summary>
		/// List mode: stores the account, year and flow ID that every later paged query uses, and
		/// leaves loading to the Load event.
		/// </summary>
		public FlowInstanceList(string accountID, string year, string flowID)
		{
			InitializeComponent();
			DisplayLocalized();
			this.txtPagesize.Text = PageSize.ToString();
			this.Action = "Frist";

			this.AccountID = accountID;
			this.Year = year;
			this.ModelID = flowID;

			this.BMPs = this.GetFlowStatusBMP();

			this.instanceManager = new InstanceManager(LoginInfo.getWFConString());

			this.EngineServerName = this.FlowInstanceFactory.GetEngineServerName();
			string errorMsg = "";
			// The error text that comes back through errorMsg is not read.
			engineProxy = (EngineProxy)EngineProxy.LoginIn(LoginInfo.getU8Login(), this.EngineServerName, ref errorMsg);

			// Makes FlowInstanceList_Load load the paged list instead of a single instance.
			isShowList = true;

			this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			this.ultraGrid1.MouseDown +=new MouseEventHandler(ultraGrid1_MouseDown);
			this.ultraGrid1.DoubleClickRow +=new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
			this.ultraGrid1.DoubleClick +=new EventHandler(ultraGrid1_DoubleClick);
			this.ultraGrid1.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);
			this.ultraGrid1.AfterSelectChange +=new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);

			// All context menu entries start hidden; ultraGrid1_MouseDown shows the ones that fit
			// the status of the right-clicked row.
			this.menuItemOpen.Visible = false;
			this.menuItemHangup.Visible = false;
			this.menuItemDelete.Visible= false;
			this.menuItemRun.Visible = false;

            // F1 is handled both on the grid and on the control itself, because the grid keeps
            // focus while the user works in it.
            this.ultraGrid1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraGrid1_KeyUp);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FlowInstanceList_KeyUp);
		}
        private void FlowInstanceList_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }
        private void ultraGrid1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }
        /// <summary>
        /// Single-instance mode: hides the paging bar, since the related-instance query takes no
        /// paging fields, and keeps the ID so Load can show it.
        /// </summary>
        public FlowInstanceList(string PIID)
		{
			InitializeComponent();
			DisplayLocalized();
			this.txtPagesize.Text = PageSize.ToString();
			this.panel1.Visible = false;

			this.BMPs = this.GetFlowStatusBMP();

			this.instanceManager = new InstanceManager(LoginInfo.getWFConString());

			this.EngineServerName = this.FlowInstanceFactory.GetEngineServerName();
			string errorMsg = "";
			engineProxy = (EngineProxy)EngineProxy.LoginIn(LoginInfo.getU8Login(), this.EngineServerName, ref errorMsg);

			// Makes the Load handler call ShowInstanceList(PIID) directly on the UI thread instead
			// of starting the background thread.
			isShowList = false;		// 显示指定实例

			// Kept here only until Load reads it; ShowInstanceList(PIID) clears it again before
			// filling the grid.
			this.SelectFlowID = PIID;

			this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			this.ultraGrid1.MouseDown +=new MouseEventHandler(ultraGrid1_MouseDown);
			this.ultraGrid1.DoubleClickRow +=new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
			this.ultraGrid1.DoubleClick +=new EventHandler(ultraGrid1_DoubleClick);
			this.ultraGrid1.DoubleClickCell +=new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);
			this.ultraGrid1.AfterSelectChange +=new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);

			this.menuItemOpen.Visible = false;
			this.menuItemHangup.Visible = false;
			this.menuItemDelete.Visible= false;
			this.menuItemRun.Visible = false;
		}


		/// <summary>
		/// Must run after InitializeComponent, because it indexes columns by the names the designer
		/// code adds to band 0.
		/// </summary>
		private void DisplayLocalized()
		{
			this.btnGo.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00238");
			// The page label format takes two arguments; placeholder text fills it here until
			// ShowInstanceListToDataGrid puts in the current page and page count.
			this.label1.Text = string.Format(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00239"), "x", "y");
			this.label2.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00240");

			this.label3.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00241");
			this.btnFrist.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00242");
			this.btnPriv.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00243");
			this.btnNext.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00244");
			this.btnLast.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00245");

			this.menuItemOpen.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00053");
			this.menuItemHangup.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00098");
			this.menuItemDelete.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.Cancel");
            this.menuItemRun.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00008");

			this.ultraGrid1.DisplayLayout.Bands[0].Columns["Account"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00314");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["Year"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00315");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["createtime"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00341");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["StartPerformer"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00342");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["Status"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00343");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["Flag"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00344");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["mesinfo"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00345");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["VoucherType"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Workflow.ExtendFieldCaption.VoucherType");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["VoucherType"].MinWidth = 120;
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["VoucherId"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Workflow.ExtendFieldCaption.VoucherID");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["VoucherId"].MinWidth = 200;
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["VoucherCode"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Workflow.ExtendFieldCaption.VoucherCode");
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases designer components only on an explicit dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("VoucherType");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("VoucherId", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("VoucherCode");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Account");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Year");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("createtime");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("StartPerformer");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Status");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Flag");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("mesinfo");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowInstanceList));
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("VoucherType");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("VoucherId");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("VoucherCode");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Account");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Year");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("createtime");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("StartPerformer");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Status");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn9 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Flag");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn10 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("mesinfo");
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemHangup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRun = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnLast = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPriv = new System.Windows.Forms.Button();
            this.btnFrist = new System.Windows.Forms.Button();
            this.txtTurnPage = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPagesize = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnGo = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.contextMenu1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.ContextMenuStrip = this.contextMenu1;
            this.ultraGrid1.DataSource = this.ultraDataSource1;
            appearance1.BackColor = System.Drawing.Color.White;
            this.ultraGrid1.DisplayLayout.Appearance = appearance1;
            this.ultraGrid1.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridBand1.CardSettings.ShowCaption = false;
            ultraGridColumn1.Header.Caption = "单据类型";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 49;
            ultraGridColumn2.Header.Caption = "单据流水号";
            ultraGridColumn2.Header.VisiblePosition = 3;
            ultraGridColumn2.Width = 69;
            ultraGridColumn3.Header.Caption = "单据号";
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Width = 72;
            ultraGridColumn4.Header.Caption = "帐套";
            ultraGridColumn4.Header.VisiblePosition = 1;
            ultraGridColumn4.Hidden = true;
            ultraGridColumn4.Width = 66;
            ultraGridColumn5.Header.Caption = "年度";
            ultraGridColumn5.Header.VisiblePosition = 5;
            ultraGridColumn5.Hidden = true;
            ultraGridColumn6.Header.Caption = "发起时间";
            ultraGridColumn6.Header.VisiblePosition = 4;
            ultraGridColumn7.Header.Caption = "发起人";
            ultraGridColumn7.Header.VisiblePosition = 6;
            ultraGridColumn7.Width = 70;
            ultraGridColumn8.Header.Caption = "状态";
            ultraGridColumn8.Header.VisiblePosition = 7;
            ultraGridColumn8.Width = 43;
            ultraGridColumn9.Header.Caption = "标志";
            ultraGridColumn9.Header.VisiblePosition = 8;
            ultraGridColumn9.Width = 43;
            ultraGridColumn10.Header.Caption = "其它信息";
            ultraGridColumn10.Header.VisiblePosition = 9;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8,
            ultraGridColumn9,
            ultraGridColumn10});
            ultraGridBand1.GroupHeadersVisible = false;
            this.ultraGrid1.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGrid1.DisplayLayout.EmptyRowSettings.Style = Infragistics.Win.UltraWinGrid.EmptyRowStyle.ExtendFirstCell;
            this.ultraGrid1.DisplayLayout.GroupByBox.Hidden = true;
            this.ultraGrid1.DisplayLayout.GroupByBox.Prompt = " ";
            this.ultraGrid1.DisplayLayout.GroupByBox.ShowBandLabels = Infragistics.Win.UltraWinGrid.ShowBandLabels.None;
            this.ultraGrid1.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
            this.ultraGrid1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGrid1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(685, 431);
            this.ultraGrid1.TabIndex = 1;
            // 
            // contextMenu1
            // 
            this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemOpen,
            this.menuItemHangup,
            this.menuItemDelete,
            this.menuItemRun});
            this.contextMenu1.Name = "contextMenu1";
            this.contextMenu1.Size = new System.Drawing.Size(95, 92);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOpen.Image")));
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(94, 22);
            this.menuItemOpen.Text = "打开";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemHangup
            // 
            this.menuItemHangup.Image = ((System.Drawing.Image)(resources.GetObject("menuItemHangup.Image")));
            this.menuItemHangup.Name = "menuItemHangup";
            this.menuItemHangup.Size = new System.Drawing.Size(94, 22);
            this.menuItemHangup.Text = "挂起";
            this.menuItemHangup.Click += new System.EventHandler(this.menuItemHangup_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.menuItemDelete.Image = ((System.Drawing.Image)(resources.GetObject("menuItemDelete.Image")));
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.Size = new System.Drawing.Size(94, 22);
            this.menuItemDelete.Text = "删除";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemRun
            // 
            this.menuItemRun.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRun.Image")));
            this.menuItemRun.Name = "menuItemRun";
            this.menuItemRun.Size = new System.Drawing.Size(94, 22);
            this.menuItemRun.Text = "运行";
            this.menuItemRun.Click += new System.EventHandler(this.menuItemRun_Click);
            // 
            // ultraDataSource1
            // 
            this.ultraDataSource1.Band.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
            this.ultraDataSource1.Band.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraDataColumn9.DataType = typeof(System.Drawing.Bitmap);
            this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7,
            ultraDataColumn8,
            ultraDataColumn9,
            ultraDataColumn10});
            this.ultraDataSource1.Band.ReadOnly = Infragistics.Win.DefaultableBoolean.True;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnLast);
            this.panel1.Controls.Add(this.btnNext);
            this.panel1.Controls.Add(this.btnPriv);
            this.panel1.Controls.Add(this.btnFrist);
            this.panel1.Controls.Add(this.txtTurnPage);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.txtPagesize);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnGo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 431);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(685, 37);
            this.panel1.TabIndex = 2;
            // 
            // btnLast
            // 
            this.btnLast.Location = new System.Drawing.Point(605, 10);
            this.btnLast.Name = "btnLast";
            this.btnLast.Size = new System.Drawing.Size(75, 23);
            this.btnLast.TabIndex = 19;
            this.btnLast.Text = "末页";
            this.btnLast.UseVisualStyleBackColor = true;
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(524, 10);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 18;
            this.btnNext.Text = "下一页";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPriv
            // 
            this.btnPriv.Location = new System.Drawing.Point(443, 10);
            this.btnPriv.Name = "btnPriv";
            this.btnPriv.Size = new System.Drawing.Size(75, 23);
            this.btnPriv.TabIndex = 17;
            this.btnPriv.Text = "上一页";
            this.btnPriv.UseVisualStyleBackColor = true;
            this.btnPriv.Click += new System.EventHandler(this.btnPriv_Click);
            // 
            // btnFrist
            // 
            this.btnFrist.Location = new System.Drawing.Point(362, 10);
            this.btnFrist.Name = "btnFrist";
            this.btnFrist.Size = new System.Drawing.Size(75, 23);
            this.btnFrist.TabIndex = 16;
            this.btnFrist.Text = "首页";
            this.btnFrist.UseVisualStyleBackColor = true;
            this.btnFrist.Click += new System.EventHandler(this.btnFrist_Click);
            // 
            // txtTurnPage
            // 
            this.txtTurnPage.Location = new System.Drawing.Point(235, 10);
            this.txtTurnPage.Name = "txtTurnPage";
            this.txtTurnPage.Size = new System.Drawing.Size(40, 21);
            this.txtTurnPage.TabIndex = 15;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(188, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 14;
            this.label3.Text = "转到页";
            // 
            // txtPagesize
            // 
            this.txtPagesize.Location = new System.Drawing.Point(137, 10);
            this.txtPagesize.Name = "txtPagesize";
            this.txtPagesize.ReadOnly = true;
            this.txtPagesize.Size = new System.Drawing.Size(40, 21);
            this.txtPagesize.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(90, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 12;
            this.label2.Text = "页大小";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 12);
            this.label1.TabIndex = 11;
            this.label1.Text = "第x/x页";
            // 
            // btnGo
            // 
            this.btnGo.Location = new System.Drawing.Point(281, 10);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(75, 23);
            this.btnGo.TabIndex = 10;
            this.btnGo.Text = "确定";
            this.btnGo.UseVisualStyleBackColor = true;
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ultraGrid1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(685, 431);
            this.panel2.TabIndex = 3;
            // 
            // FlowInstanceList
            // 
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "FlowInstanceList";
            this.Size = new System.Drawing.Size(685, 468);
            this.Load += new System.EventHandler(this.FlowInstanceList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.contextMenu1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region event
		/// <summary>
		/// In list mode a background thread starts the load, so Load returns before the query has
		/// run.
		/// </summary>
		private void FlowInstanceList_Load(object sender, System.EventArgs e)
		{
			if (this.isShowList)
			{
				LayoutFactory.RunableDelegate showList = new LayoutFactory.RunableDelegate(ThreadTask_ShowList);
				System.Threading.ThreadStart start = new System.Threading.ThreadStart(showList.Invoke);
				System.Threading.Thread t = new System.Threading.Thread(start);
				t.IsBackground = true;
				t.Start();
			}
			else
			{
				// An empty ID, as after the designer constructor, leaves the grid empty.
				if (this.SelectFlowID != "")
				{
					this.ShowInstanceList(this.SelectFlowID);
				}
			}
		}

		/// <summary>
		/// Besides repainting, starts the same background reload as Load, whichever constructor was
		/// used.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			LayoutFactory.RunableDelegate showList = new LayoutFactory.RunableDelegate(ThreadTask_ShowList);
			System.Threading.ThreadStart start = new System.Threading.ThreadStart(showList.Invoke);
			System.Threading.Thread t = new System.Threading.Thread(start);
			t.IsBackground = true;
			t.Start();
		}

		#endregion
		/// <summary>
		/// Chosen by the constructor; it decides between the paged list and the single-instance
		/// view in FlowInstanceList_Load.
		/// </summary>
		private bool isShowList = true;

		/// <summary>
		/// Control.Invoke marshals ShowInstanceList back to the thread that owns the control, so
		/// the query and the grid update both run there and the worker thread only waits.
		/// </summary>
		private void ThreadTask_ShowList()
		{
			this.Invoke( new LayoutFactory.RunableDelegate(ShowInstanceList));
		}

		/// <summary>
		/// 显示流程实例列表
		/// </summary>
		private void ShowInstanceList()
		{
			// Clears the selection first, because the rows it pointed at are about to be replaced.
			this.SelectFlowID = "";
			this.SelectGridRow = null;
			string engineServerName = this.FlowInstanceFactory.GetEngineServerName();
			// If no definition ID is found for the account, year and flow, the method returns and
			// the grid keeps its old rows.
			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year, this.ModelID);

			if (modelID == null || modelID == "")
			{
				return;
			}
			else
			{
				// The paging fields go by ref, so the fetch can update the current page, page
				// count, record count and cursors that the grid display then shows.
				DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(engineServerName, this.AccountID, this.Year, modelID, strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
				this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
			}
		}

		public string GetModelID()
		{
			return this.ModelID;
		}

		/// <summary>
		/// 显示与指定实例ID相关的所有实例
		/// </summary>
		private void ShowInstanceList(string PIID)
		{
			this.SelectFlowID = "";
			this.SelectGridRow = null;
			string engineServerName = this.FlowInstanceFactory.GetEngineServerName();
			// An empty definition ID stops the method before ReadInstanceInfo, so AccountID, Year
			// and ModelID keep their old values.
			string modelID = this.FlowInstanceFactory.GetPDIDFromPIID(PIID);

			if (modelID == null || modelID == "")
			{
				return;
			}
			else
			{
				// Fills AccountID, Year and ModelID by ref from the instance, so
				// ShowProcessInstance and the paging handlers later use that instance's account
				// and year.
				FlowInstance.ReadInstanceInfo(LoginInfo.getWFConString(), PIID, ref this.AccountID, ref this.Year, ref this.ModelID);
				DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(engineServerName, PIID);
				this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
			}
		}

		/// <summary>
		/// 将获取的实例数据集列表显示在DataGird上
		/// </summary>
		private void ShowInstanceListToDataGrid(string accountID, string year, System.Data.DataSet InstancesList)
		{
			// Makes the bound data source read-only on each load, matching the band settings the
			// designer already applies.
			this.ultraDataSource1.ReadOnly = true;          // 数据对象处于只读状态

			Infragistics.Win.UltraWinDataSource.UltraDataBand band = this.ultraDataSource1.Band;
			band.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
			band.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			band.ReadOnly = Infragistics.Win.DefaultableBoolean.True;

			if (InstancesList.Tables.Count > 0)
			{
				// Setting one row first makes sure Rows[0] exists, so its ParentCollection can be
				// taken and resized to the table's row count.
				this.ultraDataSource1.Rows.SetCount(1);

				Infragistics.Win.UltraWinDataSource.UltraDataRow parentRow = this.ultraDataSource1.Rows[0];
				Infragistics.Win.UltraWinDataSource.UltraDataRowsCollection rows = parentRow.ParentCollection;

				System.Data.DataTable dt = InstancesList.Tables[0];
				rows.SetCount(dt.Rows.Count);

				// Row index into the data source; it follows the DataTable order, so the first and
				// last rows give the cursor bounds.
				int i = 0;

				foreach (System.Data.DataRow dr in dt.Rows)
				{
					if (i == 0)
						//设置记录列表集的起始边界ID号
						this.CursorBegin = System.Convert.ToInt32(dr["ID"]);

					rows[i]["Account"] = accountID;
					rows[i]["Year"] = year;
					rows[i]["VoucherType"] = dr["VoucherType"].ToString();
					rows[i]["VoucherId"] = dr["VoucherId"].ToString();
					rows[i]["VoucherCode"] = dr["VoucherCode"].ToString();
					rows[i]["createtime"] = dr["StartTime"].ToString();
					rows[i]["StartPerformer"] = dr["StartPerformer"].ToString();


					// Each code is shown with its own status. If reading the code throws, it
					// falls back to "0".
					string sFlag = "0";     // 内部使用数字代表实例状态
					try
					{
						sFlag = dr["FlagCode"].ToString();
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
						sFlag = "0";
					}

					rows[i]["Status"] = sFlag;
					// Maps the code to an icon: "2" gives BMPs[2], while a code of 7 or a negative
					// one falls back to BMPs[0].
					int iFlag = Convert.ToInt32(sFlag);
					rows[i]["Flag"] = this.BMPs[(iFlag >= 0 && iFlag < this.BMPs.Length) ? iFlag : 0];
					rows[i]["mesinfo"] = this.GetFlowStatusInfo(sFlag);

					// The instance ID lives only in the Tag, not in any visible column; the
					// double-click, mouse-down and selection handlers read it back from here.
					rows[i].Tag = dr["PIID"].ToString();

					i++;
					// True only on the last row, so CursorEnd gets the ID of the final row shown.
					// An empty table leaves both cursors unchanged.
					if (i == dt.Rows.Count)
						//设置记录列表集的终止边界ID号
						this.CursorEnd = System.Convert.ToInt32(dr["ID"]);
				}
			}
			// Runs even when the DataSet has no tables, so the page box and label always show the
			// current paging fields.
			this.txtTurnPage.Text = this.CurPageNum.ToString();
			this.label1.Text = string.Format(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00239"), CurPageNum.ToString(), TotalPages.ToString());

		}
		/// <summary>
		/// 根据实例状态码返回其状态信息
		/// </summary>
		private string GetFlowStatusInfo(string FlagCode)
		{
			// Codes "0" to "3" each get their own text; any other string, such as "5", gets the
			// default text.
			switch (FlagCode)
			{
				case "0":
					//正在运行
					return peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancetreeview.00353");
				case "1":
					//已挂起
					return peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012");
				case "2":
					//正常结束
					return peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00010");
				case "3":
					//非正常结束
					return peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.Cancel");
				default:
					//其它
					return peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00350");
			}
		}
		/// <summary>
		/// 返回不同状态的BMP图标
		/// </summary>
		private System.Drawing.Bitmap[] GetFlowStatusBMP()
		{
			// The slot order must match the status codes that ShowInstanceListToDataGrid uses as
			// indexes; a new status code needs a larger array.
			System.Drawing.Bitmap[] bmps = new System.Drawing.Bitmap[4];
			System.Drawing.Bitmap other = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.start.bmp");
			System.Drawing.Bitmap pause = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.resign.bmp");
			System.Drawing.Bitmap end = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.end.bmp");
			System.Drawing.Bitmap cancelled = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.status_cancelled.gif");

			// Slot 0 doubles as the icon for running instances and for any code outside 0 to 3.
			bmps[0] = other;
			bmps[1] = pause;
			bmps[2] = end;
			bmps[3] = cancelled;
			return bmps;	//根据实例状态返回实例对应的颜色指示
		}

		/// <summary>
		/// 初始化布局
		/// </summary>
		private void ultraGrid1_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// Runs every time the grid raises InitializeLayout, such as on data binding. It hides
			// empty rows and reapplies the localized captions, so they hold even after a layout
			// rebuild.
			e.Layout.EmptyRowSettings.ShowEmptyRows = false;

			e.Layout.Bands[0].Columns["Account"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00314");
			e.Layout.Bands[0].Columns["Year"].Header.Caption =peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00315");
            e.Layout.Bands[0].Columns["createtime"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00341");
            e.Layout.Bands[0].Columns["StartPerformer"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00342");
            e.Layout.Bands[0].Columns["Status"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00343");
			e.Layout.Bands[0].Columns["Flag"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00344");
			e.Layout.Bands[0].Columns["mesinfo"].Header.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstancelist.00345");
		}

		/// <summary>
		/// 打开流程实例视图
		/// </summary>
		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			// Uses the ID left by the last mouse-down or selection change; ShowProcessInstance
			// ignores an empty ID.
			this.ShowProcessInstance(this.SelectFlowID);
		}

		/// <summary>
		/// 挂起指定实例
		/// </summary>
		private void menuItemHangup_Click(object sender, System.EventArgs e)
		{		
		}

		/// <summary>
		/// Pauses the instance in SelectFlowID through the engine session opened at construction.
		/// </summary>
		public void HangUpInstance()
		{
			bool hangup = engineProxy.ProcessInstancePause(this.SelectFlowID);
		}
		/// <summary>
		/// 删除指定实例
		/// </summary>
		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			this.DeleteInstance();
		}

		/// <summary>
		/// Aborts the selected instance: the audit lock is released first, then the audit service
		/// proxy runs AbortProcess, and on success the current page is reloaded.
		/// </summary>
		public void DeleteInstance()
		{
			bool taged = false;
			if ((this.SelectFlowID == null) || (this.SelectFlowID == ""))
				return;
			try
			{
				// 如果该实例已经加资源锁，则需要解锁

				taged = this.instanceManager.InstanceAuditUnLock(this.SelectFlowID);

                // The audit service proxy is loaded by assembly and type name at run time, and
                // AbortProcess is called with the instance ID and the caller context.
                Assembly asEntity = Assembly.Load("UFIDA.U8.Audit.ServiceProxy");
                Type entityType = asEntity.GetType("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                object[] DeleteArgs = new object[] { this.SelectFlowID, LoginInfo.getCalledContext() };
                MethodInfo DeleteMethod = entityType.GetMethod("AbortProcess");
                object objEntity = Activator.CreateInstance(entityType);

                // Overwrites the unlock result; only the AbortProcess result decides whether the
                // success message and reload follow.
                taged = (bool)DeleteMethod.Invoke(objEntity, DeleteArgs);
				if (taged)
				{
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.tasklist.00176"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00184"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					this.RefreshGrid();
				}
			}
			catch (System.Exception eee)
			{
				// Exceptions from the reflected call arrive wrapped by MethodInfo.Invoke, so when
				// an inner exception exists, its message is the one logged and shown.
				if (eee.InnerException != null)
				{
					FlowAdminException.LogError(eee.Message, eee.InnerException);
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.tasklist.00177") + " \n " + eee.InnerException.Message);
				}
				else
				{
					FlowAdminException.LogError(eee.Message, eee);
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.tasklist.00177") + " \n " + eee.Message);
				}
			}
		}

		/// <summary>
		/// 恢复运行指定实例
		/// </summary>
		private void menuItemRun_Click(object sender, System.EventArgs e)
		{
			this.ContinueInstance();
		}

		/// <summary>
		/// Resumes a suspended instance by passing the ID of each row in its error message list to
		/// the engine session.
		/// </summary>
		public void ContinueInstance()
		{
			bool run = false;
			if ((this.SelectFlowID == null) || (this.SelectFlowID == ""))
				return;
			try
			{
				//取得当前实例的实例错误列表
				DataSet instanceErrorMessageList = this.instanceManager.GetInstanceErrorMessageList(this.SelectFlowID);    

				if (instanceErrorMessageList != null && instanceErrorMessageList.Tables.Count > 0)
				{
					DataTable errorTable = instanceErrorMessageList.Tables[0];

					// Each resume has its own try, so one failing row shows its error and the loop
					// goes on to the next.
					foreach (DataRow errorRow in errorTable.Rows)
					{
						string id = errorRow["ID"].ToString();

						try
						{
							run = this.engineProxy.ProcessInstanceResume(id);
						}
						catch (Exception ex)
						{
							FlowAdminException.LogError(ex.Message, ex);
							MessageBox.Show(ex.Message);
						}
					}
				}
			}
			catch (System.Exception eee)
			{
				FlowAdminException.LogError(eee.Message, eee);
			}
			// run holds the result of the last resume attempt only, so the grid reloads when that
			// final call returned true; with no error rows, it stays false.
			if (run)
				this.RefreshGrid();
		}
		/// <summary>
		/// 内容区中DataGrid的鼠标双击事件
		/// </summary>
		private void ultraGrid1_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
		{

		}

		/// <summary>
		/// Both the grid double-click and the cell double-click lead to the same handler, which
		/// works out the row from the element the mouse last entered.
		/// </summary>
		private void ultraGrid1_DoubleClick(object sender, EventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			GridDoubleClick(grid);
		}

		private void ultraGrid1_DoubleClickCell(object sender, Infragistics.Win.UltraWinGrid.DoubleClickCellEventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			GridDoubleClick(grid);
		}

		private void GridDoubleClick(Infragistics.Win.UltraWinGrid.UltraGrid grid)
		{
			// Sets toolbar code 20 before the row lookup, so it changes even when no row is found.
			Agency.ToolBarVisible(20);

			try
			{
				Infragistics.Win.UIElement uiElement = grid.DisplayLayout.UIElement.LastElementEntered;
				if (uiElement == null)
					return;

				Infragistics.Win.UltraWinGrid.RowUIElement rowunit;
				if (uiElement is Infragistics.Win.UltraWinGrid.RowUIElement)
					rowunit = (Infragistics.Win.UltraWinGrid.RowUIElement)uiElement;
				else
				{
					rowunit = (Infragistics.Win.UltraWinGrid.RowUIElement)uiElement.GetAncestor(typeof(Infragistics.Win.UltraWinGrid.RowUIElement));
				}

				if (rowunit == null)
					return;

				Infragistics.Win.UltraWinGrid.UltraGridRow row = (Infragistics.Win.UltraWinGrid.UltraGridRow)rowunit.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridRow));
				if (row == null)
					return;
				// A double-click on a resizable element, such as a column edge, is ignored so that
				// resizing does not open an instance.
				if (uiElement.AdjustableElementFromPoint(Control.MousePosition) != null)
					return;

				row.Selected = true;

				string flowID = "";
				try
				{
					// Rows whose data row has no Tag make the cast or ToString throw; the handler
					// then returns without opening anything.
					flowID = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)row.ListObject).Tag.ToString();
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex.Message);
					return;
				}

				this.SelectFlowID = flowID;
				//打开实例
				this.ShowProcessInstance(this.SelectFlowID);
			}
			catch (Exception er)
			{
				FlowAdminException.LogException(er);
			}
		}

		/// <summary>
		/// Picks the clicked row into SelectFlowID and SelectGridRow. On a right-click it sets
		/// which menu entries show, based on the row's status.
		/// </summary>
		private void ultraGrid1_MouseDown(object sender, MouseEventArgs e)
		{
			//判断被单击了grid对象中的哪一个元素

			this.SelectFlowID = "";
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			Point point = new Point(e.X, e.Y);

			try
			{
				Infragistics.Win.UIElement ui = grid.DisplayLayout.UIElement.ElementFromPoint(point);
				if (ui != null)
				{
					Type type = ui.GetContext().GetType();
					// Only row, cell and column contexts count as a click on an instance; anything
					// else hides Open, Run and Delete.
					if (type == typeof(Infragistics.Win.UltraWinGrid.UltraGridRow) || type == typeof(Infragistics.Win.UltraWinGrid.UltraGridCell) || type == typeof(Infragistics.Win.UltraWinGrid.UltraGridColumn))
					{
						//如果是单击grid上的row,cell等等，那么要显示实例的右菜单
						Infragistics.Win.UltraWinGrid.UltraGridRow row = null;
						if (type == typeof(Infragistics.Win.UltraWinGrid.UltraGridRow))
						{
							row = (Infragistics.Win.UltraWinGrid.UltraGridRow)ui.GetContext();
						}
						else
						{
							Infragistics.Win.UltraWinGrid.UltraGridCell cell = ui.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridCell)) as Infragistics.Win.UltraWinGrid.UltraGridCell;
							row = cell.Row;
						}
						this.SelectGridRow = row;
						row.Selected = true;

						//实例ID
						this.SelectFlowID = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)row.ListObject).Tag.ToString();

						Infragistics.Win.UltraWinGrid.RowSelectorUIElement rowSelector = ui.GetAncestor(typeof(Infragistics.Win.UltraWinGrid.RowSelectorUIElement)) as Infragistics.Win.UltraWinGrid.RowSelectorUIElement;

						//以下是显示菜单
						if (e.Button == MouseButtons.Right)
						{
							this.menuItemOpen.Visible = true;

							//get the status
							string status = row.Cells["Status"].Value.ToString();
							// The Status cell holds the code string from
							// ShowInstanceListToDataGrid; when it is empty, iStatus keeps the
							// value from the previous click.
							if (status != "")
							{
								try
								{
									this.iStatus = Convert.ToInt32(status);
								}
								catch (System.Exception eee)
								{
									System.Diagnostics.Debug.WriteLine(eee.Message.ToString());
									this.iStatus = 0;
								}
							}

							// Status 2 matches none of these three checks, so Run and Delete keep
							// the visibility the previous right-click gave them.
							if (this.iStatus == 0)//正在运行
							{
								this.menuItemRun.Visible = false;
								this.menuItemDelete.Visible = true;

							}
							if (this.iStatus == 3)//非正常结束，撤销
							{
								this.menuItemRun.Visible = false;
								this.menuItemDelete.Visible = true;

							}
							if (this.iStatus == 1)//已挂起
							{
								this.menuItemRun.Visible = true;
								this.menuItemDelete.Visible = true;

							}
						}
					}
					else
					{
						//如果是单击grid上的其它区域，不显示实例右菜单
						this.menuItemOpen.Visible = false;
						this.menuItemRun.Visible = false;
						this.menuItemDelete.Visible = false;
					}
				}

			}
			catch (Exception er)
			{

				System.Console.WriteLine(er.Message);
			}
		}

		/// <summary>
		/// 菜单中的打开
		/// </summary>
		public void Open()
		{
			if (this.SelectFlowID != "")
			{
				this.ShowProcessInstance(this.SelectFlowID);
			}
		}


		/// <summary>
		/// 菜单中的刷新
		/// </summary>
		public void UpdateInstance()
		{
		}

		/// <summary>
		/// 显示流程实例视图
		/// </summary>
		public void ShowProcessInstance(string strPIID)
		{
			// An empty ID opens nothing; otherwise the detail panel gets the account and year last
			// loaded into this control.
			if (strPIID == "")
				return;
			FlowInstanceInfo mppanel = new FlowInstanceInfo(this.AccountID, this.Year, strPIID);
			mppanel.Dock = DockStyle.Fill;
			mppanel.Show();
			// The new panel is handed to the shared work area, which shows it in place of this
			// list.
			Agency.GetWorkPlace().Refresh(mppanel);
		}

		/// <summary>
		/// Opens the engine log for the selected instance in the shared work area; with nothing
		/// selected it does nothing.
		/// </summary>
		public void ViewInstanceLog()
		{
			if (this.SelectFlowID != "")
			{
				EngineLogList eng = new EngineLogList(this.SelectFlowID);
				eng.Dock = DockStyle.Fill;
				eng.Show();
				Agency.GetWorkPlace().Refresh(eng);
			}
		}

		/// <summary>
		/// 改变实例操作指示栏功能
		/// </summary>
		private void ultraGrid1_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			ChangeToolBar(grid);
		}

		/// <summary>
		/// Works like the mouse-down handler but starts from the element the mouse last entered. It
		/// picks toolbar codes instead of menu entries, and status 2 shares code 20 with status 0.
		/// </summary>
		private void ChangeToolBar(Infragistics.Win.UltraWinGrid.UltraGrid grid)
		{
			// Cleared first, so a selection change that ends outside a row leaves no instance
			// selected.
			this.SelectFlowID = "";
			try
			{
				Infragistics.Win.UIElement uiElement = grid.DisplayLayout.UIElement.LastElementEntered;

				if (uiElement != null)
				{
					Type type = uiElement.GetContext().GetType();
					if (type == typeof(Infragistics.Win.UltraWinGrid.UltraGridRow) || type == typeof(Infragistics.Win.UltraWinGrid.UltraGridCell) || type == typeof(Infragistics.Win.UltraWinGrid.UltraGridColumn))
					{
						Infragistics.Win.UltraWinGrid.UltraGridRow row = null;
						if (type == typeof(Infragistics.Win.UltraWinGrid.UltraGridRow))
						{
							row = (Infragistics.Win.UltraWinGrid.UltraGridRow)uiElement.GetContext();
						}
						else
						{
							Infragistics.Win.UltraWinGrid.UltraGridCell cell = uiElement.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridCell)) as Infragistics.Win.UltraWinGrid.UltraGridCell;
							row = cell.Row;
						}
						this.SelectGridRow = row;
						row.Selected = true;

						//实例ID
						this.SelectFlowID = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)row.ListObject).Tag.ToString();

						Infragistics.Win.UltraWinGrid.RowSelectorUIElement rowSelector = uiElement.GetAncestor(typeof(Infragistics.Win.UltraWinGrid.RowSelectorUIElement)) as Infragistics.Win.UltraWinGrid.RowSelectorUIElement;

						//以下是显示菜单
						this.menuItemOpen.Visible = true;

						//get the status
						string status = row.Cells["Status"].Value.ToString();
						// An empty Status cell leaves iStatus as it was, so the toolbar follows
						// the earlier row's status.
						if (status != "")
						{
							try
							{
								this.iStatus = Convert.ToInt32(status);
							}
							catch (System.Exception eee)
							{
								System.Diagnostics.Debug.WriteLine(eee.Message.ToString());
								this.iStatus = 0;
							}
						}

						//工具栏
						if (this.iStatus == 0 || this.iStatus == 2)//正在运行或者是正常结束
						{
							Agency.ToolBarVisible(20);
						}
						if (this.iStatus == 3)//非正常结束，撤销
						{
							Agency.ToolBarVisible(21);
						}
						if (this.iStatus == 1)//已挂起
						{
							Agency.ToolBarVisible(22);
						}
					}
				}
			}
			catch (Exception er)
			{
				// Any failure in the row lookup is only written to the console; SelectFlowID then
				// stays empty.
				System.Console.WriteLine(er.Message);
			}
		}

		//翻页使用


		private void RefreshGrid()
		{
			//在函数最开始处，获取控制信息
			PageSize = System.Convert.ToInt32(this.txtPagesize.Text);

			//进入运行期才能得到总页数和总记录数，只有通过去获取当前记录列表集的起始ID和截止ID来判断端点状态
			try
			{
				// txtTurnPage is filled with CurPageNum after each load, so unless the user edited
				// it, the reload shows the same page again, as after an abort.
				PageNum = System.Convert.ToInt32(this.txtTurnPage.Text);
			}
			catch (System.Exception eee)
			{
				Console.WriteLine(eee.Message);
				return;
			}

			// Pages outside 1 to TotalPages are ignored: with 3 pages, typing 5 or 0 returns
			// without a query.
			if (PageNum < 1)
				return;
			if (PageNum > this.TotalPages)
				return;

			// "Jump" asks for the page number in PageNum rather than a step from the current
			// cursors.
			this.Action = "Jump";

			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year,this.ModelID);

			DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(this.EngineServerName, this.AccountID, this.Year, modelID, this.strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
			this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
		}
		/// <summary>
		/// 翻页，跳转至第n页的Button事件处理函数
		/// </summary>
		private void btnGo_Click(object sender, System.EventArgs e)
		{
			this.RefreshGrid();
		}
		/// <summary>
		/// 翻页，跳转至第1页的Button事件处理函数
		/// </summary>
		private void btnFrist_Click(object sender, System.EventArgs e)
		{
			// Already on page one, so no query is sent.
			if (this.CurPageNum <= 1)
				return;
			this.Action = "Frist";

			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year, this.ModelID);

			DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(this.EngineServerName, this.AccountID, this.Year, modelID, this.strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
			this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
		}
		/// <summary>
		/// 翻页，跳转至上一页的Button事件处理函数
		/// </summary>
		private void btnPriv_Click(object sender, System.EventArgs e)
		{
			// Already on page one, so no query is sent.
			if (this.CurPageNum <= 1)
				return;
			// "Back" steps one page back from the current page.
			this.Action = "Back";

			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year, this.ModelID);
			DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(this.EngineServerName, this.AccountID, this.Year, modelID, this.strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
			this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
		}
		/// <summary>
		/// 翻页，跳转至下一页的Button事件处理函数
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// On the last page, for example CurPageNum 2 of 2, no query is sent.
			if (this.CurPageNum == this.TotalPages)
				return;
			// "Next" steps one page forward from the current page.
			this.Action = "Next";

			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year, this.ModelID);

			DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(this.EngineServerName, this.AccountID, this.Year, modelID, this.strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
			this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);
		}

		/// <summary>
		/// 翻页，跳转至最后一页的Button事件处理函数
		/// </summary>
		private void btnLast_Click(object sender, System.EventArgs e)
		{
			// When the last page is already shown, no query is sent.
			if (this.CurPageNum == this.TotalPages)
				return;
			// "End" asks for the final page; the fetch updates CurPageNum by ref before the grid
			// shows it.
			this.Action = "End";

			string modelID = this.FlowInstanceFactory.GetPDIDFromWKID(this.AccountID, this.Year, this.ModelID);

			DataSet tempInstanceList = this.FlowInstanceFactory.GetAllRelateInstances(this.EngineServerName, this.AccountID, this.Year, modelID, this.strFilter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
			this.ShowInstanceListToDataGrid(AccountID, Year, tempInstanceList);

		}
	}
}
