namespace UFIDA.U8.Workflow.Admin.UI
{
    partial class FlowFolderList
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource5;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ContextMenuStrip contextMenu1;
        private System.Windows.Forms.ToolStripMenuItem menuItemRelease;
        private System.Windows.Forms.ToolStripMenuItem menuItemStop;
        private System.Windows.Forms.ToolStripMenuItem menuItemRestory;
        private System.Windows.Forms.ToolStripMenuItem menuItemOldUse;
        private System.Windows.Forms.ToolStripMenuItem menuItemCancle;
        private System.Windows.Forms.ToolStripMenuItem menuItemDel;
        private Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
        private Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowName = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowName");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn Createtime = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Createtime");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowStatus = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowStatus");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn FlowNameEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowName");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn CreateEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Createtime");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn StatusEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowStatus");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowBill = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowBill");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowYear = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowYear");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowStartEvent = new Infragistics.Win.UltraWinGrid.UltraGridColumn("StartEvent");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowUseStatus = new Infragistics.Win.UltraWinGrid.UltraGridColumn("UseStatus");
        private Infragistics.Win.UltraWinGrid.UltraGridColumn FlowStatu = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Status");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn BillEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowBill");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn YearEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowYear");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn StartEvtEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("StartEvent");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn UseStatusEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("UseStatus");
        private Infragistics.Win.UltraWinDataSource.UltraDataColumn StatusdataEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Status");

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.appearance1 = new Infragistics.Win.Appearance();
            this.ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            this.FlowName = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowName");
            this.Createtime = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Createtime");
            this.FlowStatus = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowStatus");
            this.FlowBill = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowBill");
            this.FlowYear = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FlowYear");
            this.FlowStartEvent = new Infragistics.Win.UltraWinGrid.UltraGridColumn("StartEvent");
            this.FlowUseStatus = new Infragistics.Win.UltraWinGrid.UltraGridColumn("UseStatus");
            this.FlowStatu = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Status");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowFolderList));
            this.FlowNameEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowName");
            this.CreateEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Createtime");
            this.StatusEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowStatus");
            this.BillEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowBill");
            this.YearEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FlowYear");
            this.StartEvtEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("StartEvent");
            this.UseStatusEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("UseStatus");
            this.StatusdataEtx = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Status");
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemRelease = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRestory = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOldUse = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCancle = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDel = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraDataSource5 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.contextMenu1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource5)).BeginInit();
            this.SuspendLayout();
            // 
            // FlowName
            // 
            this.FlowName.Header.Caption = "模型名称";
            this.FlowName.Header.VisiblePosition = 0;
            this.FlowName.Width = 300;
            this.FlowName.AutoSizeMode = ((Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode)(Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.VisibleRows));
            // 
            // Createtime
            // 
            this.Createtime.Header.Caption = "创建时间";
            this.Createtime.Header.VisiblePosition = 1;
            this.Createtime.Width = 200;
            // 
            // FlowStatus
            // 
            this.FlowStatus.Header.Caption = "发布状态";
            this.FlowStatus.Header.VisiblePosition = 2;
            this.FlowStatus.Width = 62;
            // 
            // FlowBill
            // 
            this.FlowBill.Header.Caption = "归属帐套";
            this.FlowBill.Header.VisiblePosition = 3;
            // 
            // FlowYear
            // 
            this.FlowYear.Header.Caption = "归属年份";
            this.FlowYear.Header.VisiblePosition = 4;
            // 
            // FlowStartEvent
            // 
            this.FlowStartEvent.Header.Caption = "审批对象";
            this.FlowStartEvent.Header.VisiblePosition = 5;
            // 
            // FlowUseStatus
            // 
            this.FlowUseStatus.Header.Caption = "版本号";
            this.FlowUseStatus.Header.VisiblePosition = 6;
            // 
            // FlowStatu
            // 
            this.FlowStatu.Header.VisiblePosition = 7;
            this.FlowStatu.Hidden = true;
            // 
            // ultraGridBand1
            // 
            this.ultraGridBand1.Columns.AddRange(new object[] {
            this.FlowName,
            this.Createtime,
            this.FlowStatus,
            this.FlowBill,
            this.FlowYear,
            this.FlowStartEvent,
            this.FlowUseStatus,
            this.FlowStatu});
            this.ultraGridBand1.GroupHeadersVisible = false;
            this.ultraGridBand1.Header.Enabled = false;
            // 
            // StatusEtx
            // 
            this.StatusEtx.DataType = typeof(System.Drawing.Bitmap);
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.ultraGrid1.ContextMenuStrip = this.contextMenu1;
            this.ultraGrid1.DataSource = this.ultraDataSource5;
            // 
            // appearance1
            // 
            this.appearance1.BackColor = System.Drawing.Color.White;
            this.ultraGrid1.DisplayLayout.Appearance = this.appearance1;
            this.ultraGrid1.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            this.ultraGridBand1.CardSettings.ShowCaption = false;
            this.ultraGrid1.DisplayLayout.BandsSerializer.Add(this.ultraGridBand1);
            this.ultraGrid1.DisplayLayout.EmptyRowSettings.Style = Infragistics.Win.UltraWinGrid.EmptyRowStyle.ExtendFirstCell;
            this.ultraGrid1.DisplayLayout.GroupByBox.Hidden = true;
            this.ultraGrid1.DisplayLayout.GroupByBox.Prompt = " ";
            this.ultraGrid1.DisplayLayout.GroupByBox.ShowBandLabels = Infragistics.Win.UltraWinGrid.ShowBandLabels.None;
            this.ultraGrid1.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGrid1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(680, 336);
            this.ultraGrid1.TabIndex = 1;
            this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
            // 
            // contextMenu1
            // 
            this.contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemRelease,
            this.menuItemStop,
            this.menuItemRestory,
            this.menuItemOldUse,
            this.menuItemCancle,
            this.menuItemDel});
            this.contextMenu1.Name = "contextMenu1";
            this.contextMenu1.Size = new System.Drawing.Size(119, 114);
            // 
            // menuItemRelease
            // 
            this.menuItemRelease.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRelease.Image")));
            this.menuItemRelease.Name = "menuItemRelease";
            this.menuItemRelease.Size = new System.Drawing.Size(118, 22);
            this.menuItemRelease.Text = "发布";
            this.menuItemRelease.Click += new System.EventHandler(this.menuItemRelease_Click);
            // 
            // menuItemStop
            // 
            this.menuItemStop.Image = ((System.Drawing.Image)(resources.GetObject("menuItemStop.Image")));
            this.menuItemStop.Name = "menuItemStop";
            this.menuItemStop.Size = new System.Drawing.Size(118, 22);
            this.menuItemStop.Text = "暂停使用";
            this.menuItemStop.Click += new System.EventHandler(this.menuItemStop_Click);
            // 
            // menuItemRestory
            // 
            this.menuItemRestory.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRestory.Image")));
            this.menuItemRestory.Name = "menuItemRestory";
            this.menuItemRestory.Size = new System.Drawing.Size(118, 22);
            this.menuItemRestory.Text = "重新使用";
            this.menuItemRestory.Click += new System.EventHandler(this.menuItemRestory_Click);
            // 
            // menuItemOldUse
            // 
            this.menuItemOldUse.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOldUse.Image")));
            this.menuItemOldUse.Name = "menuItemOldUse";
            this.menuItemOldUse.Size = new System.Drawing.Size(118, 22);
            this.menuItemOldUse.Text = "版本替换";
            this.menuItemOldUse.Click += new System.EventHandler(this.menuItemOldUse_Click);
            // 
            // menuItemCancle
            // 
            this.menuItemCancle.Image = ((System.Drawing.Image)(resources.GetObject("menuItemCancle.Image")));
            this.menuItemCancle.Name = "menuItemCancle";
            this.menuItemCancle.Size = new System.Drawing.Size(118, 22);
            this.menuItemCancle.Text = "取消发布";
            this.menuItemCancle.Click += new System.EventHandler(this.menuItemCancle_Click);
            // 
            // menuItemDel
            // 
            this.menuItemDel.Image = ((System.Drawing.Image)(resources.GetObject("menuItemDel.Image")));
            this.menuItemDel.Name = "menuItemDel";
            this.menuItemDel.Size = new System.Drawing.Size(118, 22);
            this.menuItemDel.Text = "删除";
            this.menuItemDel.Click += new System.EventHandler(this.menuItemDel_Click);
            // 
            // ultraDataSource5
            // 
            this.ultraDataSource5.Band.Columns.AddRange(new object[] {
            this.FlowNameEtx,
            this.CreateEtx,
            this.StatusEtx,
            this.BillEtx,
            this.YearEtx,
            this.StartEvtEtx,
            this.UseStatusEtx,
            this.StatusdataEtx});
            // 
            // graphControl1
            // 
            graphControl1.AllowAddConnection = true;
            graphControl1.AllowAddShape = true;
            graphControl1.AllowDeleteConnection = false;
            graphControl1.AllowDeleteShape = true;
            graphControl1.AllowDrop = true;
            graphControl1.AllowMoveShape = true;
            graphControl1.AutomataPulse = 10;
            graphControl1.AutoScroll = true;
            graphControl1.BackgroundColor = System.Drawing.Color.White;
            graphControl1.BackgroundImagePath = null;
            graphControl1.BackgroundType = UFIDA.U8.Workflow.GraphLib.CanvasBackgroundType.FlatColor;
            graphControl1.CanDragConnection = false;
            graphControl1.ConnectionString = "";
            graphControl1.DefaultConnectionEnd = UFIDA.U8.Workflow.GraphLib.ConnectionEnd.RightFilledArrow;
            graphControl1.DefaultConnectionPath = "Default";
            graphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            graphControl1.DoTrack = false;
            graphControl1.EnableContextMenu = true;
            graphControl1.EnableLayout = false;
            graphControl1.EnableToolTip = true;
            graphControl1.ExtendDefineInfo = null;
            graphControl1.FileName = null;
            graphControl1.GradientBottom = System.Drawing.Color.White;
            graphControl1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            graphControl1.GradientTop = System.Drawing.Color.LightSteelBlue;
            graphControl1.GraphLayoutAlgorithm = UFIDA.U8.Workflow.GraphLib.GraphLayoutAlgorithms.SpringEmbedder;
            graphControl1.GridSize = 20;
            graphControl1.IsDirty = false;
            graphControl1.Location = new System.Drawing.Point(0, 336);
            graphControl1.Name = "graphControl1";
            graphControl1.RestrictToCanvas = true;
            graphControl1.ShowAutomataController = false;
            graphControl1.ShowGrid = false;
            graphControl1.Size = new System.Drawing.Size(680, 128);
            graphControl1.Snap = false;
            graphControl1.StopPaint = false;
            graphControl1.StopStartLayout = false;
            graphControl1.TabIndex = 2;
            graphControl1.Text = "graphControl1";
            graphControl1.Zoom = 1F;
            // 
            // splitter1
            // 
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 336);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(680, 3);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // FlowFolderList
            // 
            this.Controls.Add(graphControl1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.ultraGrid1);
            this.Name = "FlowFolderList";
            this.Size = new System.Drawing.Size(680, 464);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.contextMenu1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource5)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
