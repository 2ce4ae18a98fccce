/*
 * Shows one running workflow instance: a read-only diagram of its process model with each
 * activity's state and the executed path marked, a docked list of start time, initiator, status
 * and account, and a grid of the instance's variables. The constructors store the account, year
 * and definition/instance IDs, then LoadData reads the start details and flag, logs into the
 * engine, resolves the design version and calls ShowInstModel. ShowInstModel fetches the process,
 * fills the grid, writes the model to a temporary file, opens it in the diagram, marks states and
 * path, then deletes the file. The diagram control is a static field shared by every
 * FlowInstanceInfo, so each constructor must create it before InitializeComponent, which
 * configures it and adds it to Controls. DisplayLocalized also needs InitializeComponent to have
 * run first, because it indexes the designer's panes and list items.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;

using UFIDA.U8.Workflow.GraphLib;
using UFIDA.U8.Workflow.GraphLib.UI;
using UFIDA.U8.Workflow.Engine.Implement;
using UFIDA.U8.Workflow.Engine.Common.Definition;
using UFIDA.U8.Workflow.Designtime.Process.Node;

using UFIDA.U8.Workflow.Admin.UI.Contraller;
using UFIDA.U8.Workflow.Admin.Contraller;

namespace UFIDA.U8.Workflow.Admin.UI 
{
	/// <summary>
	/// Summary description for FlowInstanceInfo.
	/// </summary>
	public partial class FlowInstanceInfo : UserControl
	{
		private Infragistics.Win.UltraWinDock.UltraDockManager ultraDockManager1;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _FlowInstanceInfoUnpinnedTabAreaLeft;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _FlowInstanceInfoUnpinnedTabAreaRight;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _FlowInstanceInfoUnpinnedTabAreaTop;
		private Infragistics.Win.UltraWinDock.UnpinnedTabArea _FlowInstanceInfoUnpinnedTabAreaBottom;
		private Infragistics.Win.UltraWinDock.AutoHideControl _FlowInstanceInfoAutoHideControl;
		private System.Windows.Forms.Panel FlowInstanceInfo_Fill_Panel;    
		/// <summary>
		/// This control is static, so every FlowInstanceInfo shares one diagram. Each constructor
		/// creates it only if it is null and then clears it. Dispose of the instance hosting it sets
		/// it back to null, so the next instance builds a new one.
		/// </summary>
		private static GraphControl graphControl1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.DataGrid dataGrid1;    
		private System.ComponentModel.IContainer components;

		private LayoutFactory.RunableDelegate LayoutDel=null;

		/// <summary>
		/// The process fetched by ShowInstModel; PopulateGrid, SetNoTimeActivity and the
		/// pause/resume/stop/kill wrappers all read it, so they need a successful fetch first.
		/// </summary>
		private Process currentProc = null;
		private UFIDA.U8.Workflow.Common.EngineProxy engineProxy = null;
		private UFIDA.U8.Workflow.Admin.Contraller.ReleaseContraller rController = null;
		private ProcessMgrAgent pmAgent = null;
		private Infragistics.Win.UltraWinDock.DockableWindow dockableWindow1;        
		private Infragistics.Win.UltraWinDock.DockableWindow dockableWindow2;
		private Infragistics.Win.UltraWinDock.WindowDockingArea windowDockingArea2;
		ModelWriter mWriter;
    
		/// <summary>
		/// Pulse this control subscribes to for status-image changes; set once in ShowInstModel and
		/// unhooked in Dispose.
		/// </summary>
		ActivityStatusShowPulse _pulse=null;
		private string AccountID = "";
		private string Year = "";
		private string PDID = "";
		private string PIID = "";
		/// <summary>
		/// Holds the design version after LoadData; ShowInstModel passes it as text to pick the
		/// model file.
		/// </summary>
		private int Version = 0;		
		/// <summary>
		/// Builds the control without an instance: no IDs are set and LoadData is not called, so
		/// the diagram stays empty.
		/// </summary>
		public FlowInstanceInfo()
		{
			if(graphControl1==null)
			{
				graphControl1 = new GraphControl();
			}
			InitializeComponent();
			// The shared diagram may still hold shapes from an earlier instance, so it is cleared
			// after the designer code has attached it.
			graphControl1.Clear();
			DisplayLocalized();
			rController = new ReleaseContraller(LoginInfo.getWFOleConString());
			pmAgent = new ProcessMgrAgent();        
			//设置流程图控件的只读属性	
			graphControl1.Locked = true;
			InitGraphControl(graphControl1);                                                                    
			mWriter = new ModelWriter();
			this.Resize += new EventHandler(FlowInstanceInfo_Resize);
			this.KeyUp += new KeyEventHandler(FlowInstanceInfo_KeyUp);
			graphControl1.KeyUp += new KeyEventHandler(graphControl1_KeyUp);
			this.listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
			this.dataGrid1.KeyUp += new KeyEventHandler(dataGrid1_KeyUp);
		}

		/// <summary>
		/// Looks up the definition ID from the instance ID, then loads and draws the instance;
		/// LoadData later replaces the FlowInstance created here.
		/// </summary>
		public FlowInstanceInfo(string accountID,string year,string piID)
		{
			if(graphControl1==null)
			{
				graphControl1 = new GraphControl();
			}
			InitializeComponent();    
			graphControl1.Clear();
			DisplayLocalized();                       
			AccountID = accountID;
			Year = year;
			PIID = piID;
			engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login(),LoginInfo.getAppServer(),LoginInfo.getDBuserID(),LoginInfo.getDBPassword());            
			flowInstanceProxy = new FlowInstance();
			PDID = flowInstanceProxy.GetPDIDFromPIID(PIID);            
			InitGraphControl(graphControl1);                                                
			LoadData();
			this.Resize += new EventHandler(FlowInstanceInfo_Resize);
			this.KeyUp += new KeyEventHandler(FlowInstanceInfo_KeyUp);
			graphControl1.KeyUp += new KeyEventHandler(graphControl1_KeyUp);
			this.listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
			this.dataGrid1.KeyUp += new KeyEventHandler(dataGrid1_KeyUp);
		}

		/// <summary>
		/// Same as the three-argument constructor, but the caller supplies the definition ID, so no
		/// lookup from the instance ID is made.
		/// </summary>
		public FlowInstanceInfo(string accountID,string year,string pdID,string piID)
		{
			if(graphControl1==null)
			{
				graphControl1 = new GraphControl();
			}
			InitializeComponent();    
			graphControl1.Clear();
			DisplayLocalized();                       
			AccountID = accountID;
			Year = year;
			PDID = pdID;
			PIID = piID;
			engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login(),LoginInfo.getAppServer(),LoginInfo.getDBuserID(),LoginInfo.getDBPassword());
			InitGraphControl(graphControl1);                                                
			LoadData();
			this.Resize += new EventHandler(FlowInstanceInfo_Resize);
			this.KeyUp += new KeyEventHandler(FlowInstanceInfo_KeyUp);
			graphControl1.KeyUp += new KeyEventHandler(graphControl1_KeyUp);
			this.listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
			this.dataGrid1.KeyUp += new KeyEventHandler(dataGrid1_KeyUp);
		}        

		/// <summary>
		/// All four KeyUp handlers do the same thing: on F1 they call Agency.ShowHelp with "0".
		/// KeyUp goes to the focused control, so each child that can take focus gets its own
		/// handler.
		/// </summary>
		private void dataGrid1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		private void graphControl1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		private void FlowInstanceInfo_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		/// <summary>
		/// Replaces the designer's hard-coded labels with resource strings. It indexes Panes[0],
		/// Panes[1] and Items[0] to Items[3], so it depends on the designer adding two panes and
		/// four list items. AllowClose is false, so the panes' own close buttons are disabled;
		/// ShowListView and ShowDataGrid toggle them from code.
		/// </summary>
		private void DisplayLocalized()
		{            

			this.ultraDockManager1.DockAreas[0].Panes[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00318");
			this.ultraDockManager1.DockAreas[0].Panes[0].Settings.AllowClose =  Infragistics.Win.DefaultableBoolean.False  ;
			this.ultraDockManager1.DockAreas[0].Panes[1].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00319");
			this.ultraDockManager1.DockAreas[0].Panes[1].Settings.AllowClose =  Infragistics.Win.DefaultableBoolean.False  ;
			this.columnHeader1.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00316");
			this.columnHeader2.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00317");   
			this.listView1.Items[0].SubItems[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00310");
			this.listView1.Items[1].SubItems[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00311");
			this.listView1.Items[2].SubItems[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00313");
			this.listView1.Items[3].SubItems[0].Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00314");   
		}

		/// <summary>
		/// 覆盖基类Refresh方法
		/// </summary>
		public override void Refresh ()
		{
			base.Refresh ();
			// Recreates the shared diagram if a disposed instance has set the static field back to
			// null.
			if(graphControl1==null)
			{
				graphControl1 = new GraphControl();
			}
			graphControl1.Clear();                

			InitGraphControl(graphControl1);                                                
			// Reloads from the stored IDs, so the process, grid and diagram states are fetched
			// again.
			LoadData();

			InitGraphControl(graphControl1);    
		}

		/// <summary>
		/// Steps run in a fixed order: ReadInstanceInfo fills StartTime, StartPerformer and iFlag
		/// by reference; the version is resolved; the engine login sets engineProxy; ShowInstModel
		/// comes last because it uses all of these.
		/// </summary>
		private void LoadData()
		{                                
			FlowInstance.ReadInstanceInfo(LoginInfo.getWFConString(),PIID,ref StartTime,ref StartPerformer,ref iFlag);
			// A flag of 1 shows toolbar item 21 and later makes the variable-value column
			// read-only.
			if(iFlag==1)
			{
				Agency.ToolBarVisible(21);
			}
			flowInstanceProxy = new FlowInstance();
			string serverName = flowInstanceProxy.GetEngineServerName();                       
			// Version first holds the instance's runtime version, then is overwritten with the
			// matching design version, so only the design version is kept.
			Version = FlowInstance.GetVersionFromPIID(LoginInfo.getWFConString(),PIID);
			//获得流程实例的设计态版本
			Version = FlowInstance.GetDesignVersionFromVersion(LoginInfo.getWFConString(),PDID,Version.ToString());
         
			//以当前用户身份登录
			string strError = "";
            // engineProxy is what ShowInstModel and the instance control wrappers call through.
            engineProxy   = (UFIDA.U8.Workflow.Common.EngineProxy)UFIDA.U8.Workflow.Common.EngineProxy.LoginIn(LoginInfo.getU8Login(),serverName,ref strError);
			//初始化当前用户角色个性化定义                        
			rController = new ReleaseContraller(LoginInfo.getWFOleConString());
			pmAgent = new ProcessMgrAgent();                        
			//设置流程图控件的只读属性	
			graphControl1.Locked = true;                                            			
			mWriter = new ModelWriter();   
			ShowInstModel(PDID,PIID);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Unsubscribing drops the pulse's reference to this control, so later pulses no longer
			// invalidate its diagram.
			if(_pulse != null)
			{
				_pulse.StatusImageChanged -= new EventHandler(_pulse_StatusImageChanged);
				_pulse = null;
			}
			// The field is cleared even when disposing is false, if this instance hosts the
			// diagram, so a later FlowInstanceInfo starts with a fresh diagram.
			if(graphControl1 != null && graphControl1.Parent == this)
			{
				graphControl1 = null;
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
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "开始时间",
																													  ""}, -1);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "发起者",
																													  ""}, -1);
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "等待时间",
																													  ""}, -1);
			System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "状态描述",
																													  ""}, -1);
			System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "帐套",
																													  ""}, -1);
			System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem(new string[] {
																													  "年度",
																													  ""}, -1);
			Infragistics.Win.UltraWinDock.DockAreaPane _RightPane = new Infragistics.Win.UltraWinDock.DockAreaPane(Infragistics.Win.UltraWinDock.DockedLocation.DockedRight, new System.Guid("a05232f2-0613-4d91-a535-3ad2c37c8cda"));
			Infragistics.Win.UltraWinDock.DockableControlPane dockableControlPane1 = new Infragistics.Win.UltraWinDock.DockableControlPane(new System.Guid("7f7bfb81-e342-4164-8d1d-1c25ad978da0"), new System.Guid("00000000-0000-0000-0000-000000000000"), -1, new System.Guid("a05232f2-0613-4d91-a535-3ad2c37c8cda"), -1);
			Infragistics.Win.UltraWinDock.DockableControlPane dockableControlPane2 = new Infragistics.Win.UltraWinDock.DockableControlPane(new System.Guid("b24187b4-d02b-42d6-a5a7-b89b16b4aa34"), new System.Guid("00000000-0000-0000-0000-000000000000"), -1, new System.Guid("a05232f2-0613-4d91-a535-3ad2c37c8cda"), -1);
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.ultraDockManager1 = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
			this._FlowInstanceInfoUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._FlowInstanceInfoUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._FlowInstanceInfoUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._FlowInstanceInfoUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._FlowInstanceInfoAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
			this.FlowInstanceInfo_Fill_Panel = new System.Windows.Forms.Panel();
			this.dockableWindow1 = new Infragistics.Win.UltraWinDock.DockableWindow();
			this.dockableWindow2 = new Infragistics.Win.UltraWinDock.DockableWindow();
			this.windowDockingArea2 = new Infragistics.Win.UltraWinDock.WindowDockingArea();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDockManager1)).BeginInit();
			this.dockableWindow1.SuspendLayout();
			this.dockableWindow2.SuspendLayout();
			this.windowDockingArea2.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					  listViewItem1,
																					  listViewItem2,
																					  listViewItem4,
																					  listViewItem5});
			this.listView1.Location = new System.Drawing.Point(0, 20);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(183, 113);
			this.listView1.TabIndex = 79;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "名称";
			this.columnHeader1.Width = 90;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "内容";
			this.columnHeader2.Width = 88;
			// 
			// dataGrid1
			// 
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 20);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(183, 298);
			this.dataGrid1.TabIndex = 80;
			// 
			// ultraDockManager1
			// 
			dockableControlPane1.Control = this.listView1;
			dockableControlPane1.OriginalControlBounds = new System.Drawing.Rectangle(360, 8, 201, 188);
			dockableControlPane1.Size = new System.Drawing.Size(100, 58);
			dockableControlPane1.Text = "流程信息";
			dockableControlPane2.Control = this.dataGrid1;
			dockableControlPane2.OriginalControlBounds = new System.Drawing.Rectangle(360, 216, 201, 188);
			dockableControlPane2.Size = new System.Drawing.Size(100, 142);
			dockableControlPane2.Text = "流程变量";
			_RightPane.Panes.AddRange(new Infragistics.Win.UltraWinDock.DockablePaneBase[] {
																								dockableControlPane1,
																								dockableControlPane2});
			_RightPane.Size = new System.Drawing.Size(183, 456);
			this.ultraDockManager1.DockAreas.AddRange(new Infragistics.Win.UltraWinDock.DockAreaPane[] {
																										   _RightPane});
			this.ultraDockManager1.HostControl = this;
			// 
			// _FlowInstanceInfoUnpinnedTabAreaLeft
			// 
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Location = new System.Drawing.Point(0, 0);
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Name = "_FlowInstanceInfoUnpinnedTabAreaLeft";
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Owner = this.ultraDockManager1;
			this._FlowInstanceInfoUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 456);
			this._FlowInstanceInfoUnpinnedTabAreaLeft.TabIndex = 0;
			// 
			// _FlowInstanceInfoUnpinnedTabAreaRight
			// 
			this._FlowInstanceInfoUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
			this._FlowInstanceInfoUnpinnedTabAreaRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this._FlowInstanceInfoUnpinnedTabAreaRight.Location = new System.Drawing.Point(592, 0);
			this._FlowInstanceInfoUnpinnedTabAreaRight.Name = "_FlowInstanceInfoUnpinnedTabAreaRight";
			this._FlowInstanceInfoUnpinnedTabAreaRight.Owner = this.ultraDockManager1;
			this._FlowInstanceInfoUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 456);
			this._FlowInstanceInfoUnpinnedTabAreaRight.TabIndex = 1;
			// 
			// _FlowInstanceInfoUnpinnedTabAreaTop
			// 
			this._FlowInstanceInfoUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
			this._FlowInstanceInfoUnpinnedTabAreaTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this._FlowInstanceInfoUnpinnedTabAreaTop.Location = new System.Drawing.Point(0, 0);
			this._FlowInstanceInfoUnpinnedTabAreaTop.Name = "_FlowInstanceInfoUnpinnedTabAreaTop";
			this._FlowInstanceInfoUnpinnedTabAreaTop.Owner = this.ultraDockManager1;
			this._FlowInstanceInfoUnpinnedTabAreaTop.Size = new System.Drawing.Size(592, 0);
			this._FlowInstanceInfoUnpinnedTabAreaTop.TabIndex = 2;
			// 
			// _FlowInstanceInfoUnpinnedTabAreaBottom
			// 
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Location = new System.Drawing.Point(0, 456);
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Name = "_FlowInstanceInfoUnpinnedTabAreaBottom";
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Owner = this.ultraDockManager1;
			this._FlowInstanceInfoUnpinnedTabAreaBottom.Size = new System.Drawing.Size(592, 0);
			this._FlowInstanceInfoUnpinnedTabAreaBottom.TabIndex = 3;
			// 
			// _FlowInstanceInfoAutoHideControl
			// 
			this._FlowInstanceInfoAutoHideControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this._FlowInstanceInfoAutoHideControl.Location = new System.Drawing.Point(0, 0);
			this._FlowInstanceInfoAutoHideControl.Name = "_FlowInstanceInfoAutoHideControl";
			this._FlowInstanceInfoAutoHideControl.Owner = this.ultraDockManager1;
			this._FlowInstanceInfoAutoHideControl.Size = new System.Drawing.Size(0, 0);
			this._FlowInstanceInfoAutoHideControl.TabIndex = 4;
			// 
			// FlowInstanceInfo_Fill_Panel
			// 
			this.FlowInstanceInfo_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
			this.FlowInstanceInfo_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FlowInstanceInfo_Fill_Panel.Location = new System.Drawing.Point(0, 0);
			this.FlowInstanceInfo_Fill_Panel.Name = "FlowInstanceInfo_Fill_Panel";
			this.FlowInstanceInfo_Fill_Panel.Size = new System.Drawing.Size(404, 456);
			this.FlowInstanceInfo_Fill_Panel.TabIndex = 5;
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
			graphControl1.BackgroundType = UFIDA.U8.Workflow.GraphLib.CanvasBackgroundType.Solid;
			graphControl1.CanDragConnection = false;
			graphControl1.ConnectionString = "";
			graphControl1.DefaultConnectionEnd = UFIDA.U8.Workflow.GraphLib.ConnectionEnd.Indepentent;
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
			graphControl1.GraphLayoutAlgorithm = UFIDA.U8.Workflow.GraphLib.GraphLayoutAlgorithms.TopDown;
			graphControl1.GridSize = 20;
			graphControl1.IsDirty = false;
			graphControl1.Location = new System.Drawing.Point(0, 0);
			graphControl1.Name = "graphControl1";
			graphControl1.RestrictToCanvas = true;
			graphControl1.ShowAutomataController = false;
			graphControl1.ShowGrid = false;
			graphControl1.Size = new System.Drawing.Size(404, 456);
			graphControl1.Snap = false;
			graphControl1.StopPaint = false;
			graphControl1.StopStartLayout = false;
			graphControl1.TabIndex = 0;
			graphControl1.Text = "graphControl1";
			graphControl1.Zoom = 1F;
			// 
			// dockableWindow1
			// 
			this.dockableWindow1.Controls.Add(this.listView1);
			this.dockableWindow1.Location = new System.Drawing.Point(5, 0);
			this.dockableWindow1.Name = "dockableWindow1";
			this.dockableWindow1.Owner = this.ultraDockManager1;
			this.dockableWindow1.Size = new System.Drawing.Size(183, 133);
			this.dockableWindow1.TabIndex = 0;
			// 
			// dockableWindow2
			// 
			this.dockableWindow2.Controls.Add(this.dataGrid1);
			this.dockableWindow2.Location = new System.Drawing.Point(5, 138);
			this.dockableWindow2.Name = "dockableWindow2";
			this.dockableWindow2.Owner = this.ultraDockManager1;
			this.dockableWindow2.Size = new System.Drawing.Size(183, 318);
			this.dockableWindow2.TabIndex = 1;
			// 
			// windowDockingArea2
			// 
			this.windowDockingArea2.Controls.Add(this.dockableWindow1);
			this.windowDockingArea2.Controls.Add(this.dockableWindow2);
			this.windowDockingArea2.Cursor = System.Windows.Forms.Cursors.Default;
			this.windowDockingArea2.Dock = System.Windows.Forms.DockStyle.Right;
			this.windowDockingArea2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.windowDockingArea2.Location = new System.Drawing.Point(404, 0);
			this.windowDockingArea2.Name = "windowDockingArea2";
			this.windowDockingArea2.Owner = this.ultraDockManager1;
			this.windowDockingArea2.Size = new System.Drawing.Size(188, 456);
			this.windowDockingArea2.TabIndex = 11;
			// 
			// FlowInstanceInfo
			// 
			this.Controls.Add(this._FlowInstanceInfoAutoHideControl);
			this.Controls.Add(graphControl1);
			this.Controls.Add(this.FlowInstanceInfo_Fill_Panel);
			this.Controls.Add(this.windowDockingArea2);
			this.Controls.Add(this._FlowInstanceInfoUnpinnedTabAreaTop);
			this.Controls.Add(this._FlowInstanceInfoUnpinnedTabAreaBottom);
			this.Controls.Add(this._FlowInstanceInfoUnpinnedTabAreaLeft);
			this.Controls.Add(this._FlowInstanceInfoUnpinnedTabAreaRight);
			this.Name = "FlowInstanceInfo";
			this.Size = new System.Drawing.Size(592, 456);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDockManager1)).EndInit();
			this.dockableWindow1.ResumeLayout(false);
			this.dockableWindow2.ResumeLayout(false);
			this.windowDockingArea2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
    
		//运行选中的工作流程实例(这个方法是每次只读取一个实例信息)        
		public void ShowInstModel(string pdid,string processID)
		{
			graphControl1.StopStartLayout = true;            
			try
			{
                // On failure the error text is shown and the method returns, leaving the diagram
                // cleared and the grid and list untouched.
                currentProc = (Process)engineProxy.GetProcessByID(processID);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return;
			}
			if(currentProc != null)
			{
				try
				{
					if(iFlag==1)
					{
						PopulateGrid(false);//在只有查看工作流程实例权限的条件下,Datagrid的所有列都为只读
					}
					else
					{
						PopulateGrid(true);//在有工作流程实例管理权限的条件下,Datagrid的“变量值”一列为可写
					}
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
				// The model file is chosen by the fetched process's own definition ID and the
				// design Version, not by the pdid parameter.
				string propDefID = this.currentProc.PDID;
				string tempModelPath = string.Empty;
				try
				{

					tempModelPath = mWriter.GetInstModelFile(propDefID,Version.ToString());//将模型文件写到临时目录下

				}
				catch(Exception ex)
				{
					System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
				}													
				GraphControlGetter.GetGetter().CurrentGraphControl = graphControl1;
				graphControl1.Open(tempModelPath);               
				graphControl1.Locked = true;
				//初始化节点的状态
				SetActiveStatus(currentProc,graphControl1);
				//初始化执行路径
				SetExecutePath(currentProc,graphControl1);                
				// Repaints once after states and path colors are set, so they show before the
				// pulse starts.
				graphControl1.Refresh();

				// Start runs on every load, but the null check subscribes this control only once,
				// so repeated Refresh calls do not stack handlers.
				ActivityStatusShowPulse.Start();
				if(_pulse == null)
				{
					_pulse = ActivityStatusShowPulse.GetPulse();
					_pulse.StatusImageChanged += new EventHandler(_pulse_StatusImageChanged);
				}
				// Needs currentProc and the StartTime/StartPerformer values read in LoadData.
				SetNoTimeActivity();
				graphControl1.EnableToolTip = false;
				// Every shape is cast to NodeBase, and check-status marks are hidden on each one.
				foreach(NodeBase node in graphControl1.Shapes)
				{
					node.ShowCheckStatus = false;
				}				
				// Layout runs only after all shapes, states and colors are in place.
				graphControl1.StartLayout();
				try
				{
					// The temporary file is deleted once the diagram has opened it; a failed
					// delete is only logged, so the file remains.
					File.Delete(tempModelPath);
				}
				catch(Exception ex)
				{
					System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
				}
			}			
		}

		/// <summary>
		/// 当状态变化时调用此方法，通过这个方法，来刷新界面
		/// </summary>
		private void _pulse_StatusImageChanged(object sender, EventArgs e)
		{
			// Only invalidates the diagram, so status images are redrawn on the next paint instead
			// of rebuilding the model.
			graphControl1.Invalidate();
		}
        
		//显示并更新流程实例定义里的参数信息
		private void ShowInstModelParam(IVariable[] variable)
		{
			DataTable dtable = new DataTable("param");        
			DataRow drow = null;
			dtable.Columns.Add(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00326"));
			dtable.Columns.Add(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00327"));			
			foreach(IVariable v in variable)
			{
				drow = dtable.NewRow();
				drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00326")] = v.Name;
				drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00327")] = v.Value;
				dtable.Rows.Add(drow);
			}
			this.dataGrid1.DataSource = dtable;                    
		}
        
		/// <summary>
		/// Builds a three-column string table: name, type and value. Name and type are always
		/// read-only, and value is writable only when editable is true. Name is Unique, so a second
		/// variable with the same name throws in Rows.Add; the catch logs it and that row is
		/// dropped.
		/// </summary>
		private void PopulateGrid(bool editable)
		{                
			IVariable[] variable = currentProc.Variables;                                                    			
			myDataTable = new DataTable("FunctionArea");				
			DataColumn colVarName = new DataColumn();
			colVarName.DataType = System.Type.GetType("System.String");
			colVarName.ColumnName = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00330");
			colVarName.ReadOnly = true;
			colVarName.Unique = true;
			myDataTable.Columns.Add(colVarName);			
			DataColumn colVarType = new DataColumn();
			colVarType.DataType = System.Type.GetType("System.String");
			colVarType.ColumnName = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00331");
			colVarType.AutoIncrement = false;
			colVarType.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00331");
			colVarType.ReadOnly = true;
			colVarType.Unique = false;
			myDataTable.Columns.Add(colVarType);
			DataColumn colVarValue = new DataColumn();
			colVarValue.DataType = System.Type.GetType("System.String");
			colVarValue.ColumnName = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00333");
			colVarValue.AutoIncrement = false;
			colVarValue.Caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00333");
			colVarValue.ReadOnly = !editable;
			colVarValue.Unique = false;
			myDataTable.Columns.Add(colVarValue);
			foreach(IVariable var in variable)
			{
				try
				{
					DataRow drow = myDataTable.NewRow();
					drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00330")] = var.Name;
					drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00331")] = var.Type.DataType.Name;
					//如果var.Value是空值或类型是"System.Object",那么将“变量值”列里显示的内容设为空串"",否则显示"System.Object"类型的值.
					if(var.Value==null || var.Value.ToString()=="System.Object")
					{
						drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00333")] = "";
					}
					else
					{
						drow[peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceinfo.00333")] = var.Value.ToString();
					}
					myDataTable.Rows.Add(drow);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
						
			// The table name "FunctionArea" is what the DataMember, the table style's MappingName
			// and GetEmbeddedTextBox all look up, so they must stay in step.
			DataSet dataset = new DataSet();
			dataset.Tables.Add(myDataTable);
			dataGrid1.SetDataBinding(dataset,"FunctionArea");
			CurrencyManager cm = (CurrencyManager)this.BindingContext[dataGrid1.DataSource,dataGrid1.DataMember];
			((DataView)cm.List).AllowNew = false;
			// The table style is created only on the first call for this grid. Later calls reuse
			// it, keeping the first call's colors and the 100/80/100 column widths. The width
			// lines rely on the style having three column styles once it is added to the bound
			// grid.
			if(!dataGrid1.TableStyles.Contains("FunctionArea")) 
			{
				DataGridTableStyle dgts = new DataGridTableStyle();
				dgts.MappingName = myDataTable.TableName;
				dataGrid1.TableStyles.Add(dgts);
				dgts.RowHeadersVisible = false;
				dgts.HeaderBackColor = System.Drawing.Color.LightSteelBlue;
				dgts.AllowSorting = false;//不能排序
				dgts.HeaderBackColor = Color.FromArgb(8,36,107);
				dgts.RowHeadersVisible = false;            
				dgts.HeaderForeColor = System.Drawing.Color.White;
				dgts.HeaderFont = new Font("Microsoft Sans Serif",9,FontStyle.Bold,GraphicsUnit.Point,0);
				dgts.GridLineColor = System.Drawing.Color.DarkGray;
				dgts.PreferredRowHeight = 22;
				dataGrid1.BackgroundColor = System.Drawing.Color.White;
				GridColumnStylesCollection cs = this.dataGrid1.TableStyles[0].GridColumnStyles;
				cs[0].Width = 100;
				cs[1].Width = 80;
				cs[2].Width = 100;
			}
			// Column 2 is the value column; only its text box gets the LostFocus handler, and only
			// when editing is allowed.
			DataGridTextBoxColumn ts = (DataGridTextBoxColumn)dataGrid1.TableStyles[0].GridColumnStyles[2];
			if(editable)//如果editable为true,才要用到TextBox_LostFocus方法.
			{
				ts.TextBox.LostFocus += new EventHandler(TextBox_LostFocus);
			}
		}

		private void GetFocus(int row,int col)
		{
			//在DataGrid中选定某一行某一列的单元格
			dataGrid1.Focus();//让datagrid获得焦点
			DataGridCell dsc = new DataGridCell(row,col);
			dataGrid1.CurrentCell = dsc;//显示出选定的单元格

			DataGridTextBoxColumn tb = (DataGridTextBoxColumn)dataGrid1.TableStyles[row].GridColumnStyles[col];
			tb.TextBox.Focus();
		}
                
		//初始化流程实例的模型状态
		private void SetActiveStatus(Process processInst,GraphControl ghCon)
		{
			ShapeCollection shCollection = ghCon.Shapes;            
			foreach(IActivity actInst in processInst.Sequence.Activities)
			{
				Activity act = (Activity)actInst;
				SetAllActivities(act,shCollection);
			}            
		}

		/// <summary>
		/// Recurses through structure activities to reach basic ones. For each basic activity,
		/// every shape whose DataModel ID matches gets that activity's state, cast to
		/// ActivityStatus, and shows it. Shapes without a data model, and activities that are
		/// neither kind, are skipped.
		/// </summary>
		private void SetAllActivities(Activity act,ShapeCollection shCollection)
		{            
			if(act is StructureActivity)
			{                
				foreach(IActivity actInst in ((StructureActivity)act).Activities)
				{ 					
					Activity ac = (Activity)actInst;					
					SetAllActivities(ac,shCollection);
				}
			}
			else if(act is BasicActivity)
			{
				foreach(NodeBase shape in shCollection)
				{
					if(shape.DataModel != null)
					{
						if(shape.DataModel.ID==((BasicActivity)act).ID)						
						{							       							
							shape.Status = (ActivityStatus)((BasicActivity)act).State;							    										
							shape.ShowStatus = true;
						}
					}
				}
			}
		}
		/// <summary>
		/// 设置带有箭头的动画的路径
		/// </summary>
		private void SetExecutePath(Process processInst,GraphControl ghCon)
		{
			// Walks the execution map as consecutive pairs. For a map of A, B, C the pairs are A
			// to B and B to C. For each pair, every connection leaving A's connectors that ends on
			// one of B's connectors turns red and bold. A map with zero or one entry draws
			// nothing, since Count-1 is then at most 0.
			ArrayList nodeList = processInst.ExecutionMap;            
			for(int i=0;i<nodeList.Count-1;i++)            
			{
				string activityID = nodeList[i] as string;
				string activityNext = nodeList[i+1] as string;
				NodeBase thisNode = GetNodeBaseFromGraphByID(activityID,ghCon);
				NodeBase nextNode = GetNodeBaseFromGraphByID(activityNext,ghCon);
				// A pair is skipped when either activity has no shape in the diagram.
				if(thisNode!=null && nextNode!=null)
				{
					foreach(Connector cn in thisNode.Connectors)
					{                        
						foreach(Connection conn in cn.Connections)
						{
							foreach(Connector con in nextNode.Connectors)
							{
								if(con==conn.To)
								{
									conn.LineColor = Color.Red;
									conn.LineWeight = ConnectionWeight.Bold;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear search; returns the first shape whose DataModel ID equals the activity ID, or
		/// null if none matches.
		/// </summary>
		private NodeBase GetNodeBaseFromGraphByID(string activityID,GraphControl ghCon)
		{
			ShapeCollection shCollection = ghCon.Shapes;
			foreach(NodeBase shape in shCollection)
			{
				if(shape.DataModel != null)
				{
					if(shape.DataModel.ID==activityID)
					{
						return shape;
					}
				}
			}                
			return null;
		}
               
		/// <summary>
		/// Fills the value column of the four list rows: start time, initiator, status text derived
		/// from the process state, and account ID.
		/// </summary>
		private void SetNoTimeActivity()
		{                        
			this.listView1.Items[0].SubItems[1].Text = this.StartTime;
			this.listView1.Items[1].SubItems[1].Text = this.StartPerformer;
			this.listView1.Items[2].SubItems[1].Text = FlowInstance.ShowFlowInstanceImplementStatus(currentProc.State);
			this.listView1.Items[3].SubItems[1].Text = this.AccountID;            
		}
        
		public void ShowGraph()
		{                                                                                                       
		}

		public void ShowListView()
		{
			// PaneFromControl finds the dock pane hosting the list; each call flips it between
			// closed and open.
			this.ultraDockManager1.PaneFromControl(this.listView1).Closed = ! this.ultraDockManager1.PaneFromControl(this.listView1).Closed;
		}

		public void ShowDataGrid()
		{                
			this.ultraDockManager1.PaneFromControl(this.dataGrid1).Closed = ! this.ultraDockManager1.PaneFromControl(this.dataGrid1).Closed;
		}

		private void ultraToolbarsManager1_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			switch(e.Tool.Key)
			{
				case "View":				
					break;
				case "ViewPInstTree":                    
					break;
				case "ViewPInstModel":                    
					break;
				case "ViewPInstInfo":                    
					break;
				case "ViewPInstNodeInfo":                    
					break;
				case "Contral":                    
					break;
				case "Modify":                    
					break;
				case "reStart":
					break;
				case "Pause":
					break;
				case "Terminate":
					break;
				case "delete":
					break;
				case "ModifyProcess":                    
					break;
				case "ModifyActive":            
					break;
			}
		}
		
		/// <summary>
		/// The four engine wrappers pass currentProc.ID, so each needs ShowInstModel to have
		/// fetched a process first.
		/// </summary>
		private void reStartInstance()
		{
			engineProxy.ProcessInstanceResume(currentProc.ID);
		}

		private void hangInstance()
		{
			engineProxy.ProcessInstancePause(currentProc.ID);
		}

		private void stopInstance()
		{
			engineProxy.ProcessInstanceStop(currentProc.ID);
		}

		private void deleteInstance()
		{
			engineProxy.KillProcessInstance(currentProc.ID);
		}
        
		public void UpdateInstance()
		{
			Console.WriteLine("111");
		}        

		public void ViewInstanceLog()
		{
			// The log view is built only when an instance ID is known, and is handed to the
			// workplace returned by Agency.GetWorkPlace.
			if(PIID!="")
			{
				EngineLogList ln = new EngineLogList(PIID);
				ln.Dock = DockStyle.Fill;
				ln.Show();				
				Agency.GetWorkPlace().Refresh(ln);
			}
		}
		
		private void FlowInstanceInfo_Resize(object sender, EventArgs e)
		{
			try
			{ 
				// Any exception from layout is swallowed, so a resize never throws out of this
				// handler.
				graphControl1.StartLayout();
			}
			catch{}
		}
        
		private TextBox GetEmbeddedTextBox(int col)
		{
			// Returns the column's text box only when the column is a text-box column and its text
			// was changed; otherwise it returns null, so TextBox_LostFocus ignores unchanged
			// cells.
			if(dataGrid1.TableStyles["FunctionArea"].GridColumnStyles[col] is DataGridTextBoxColumn && ((DataGridTextBoxColumn)dataGrid1.TableStyles["FunctionArea"].GridColumnStyles[col]).TextBox.Modified)
			{
				return ((DataGridTextBoxColumn) dataGrid1.TableStyles["FunctionArea"].GridColumnStyles[col]).TextBox;				
			}
			else 
				return null;			
		}
		
		/// <summary>
		/// Compares the value the grid holds with the text-box text. When they differ and the cell
		/// is not the one last recorded, it logs the row and column and remembers them. Example:
		/// changing row 2's value from "5" to "6" logs "2,2 started editing"; a further change in
		/// that same cell logs nothing. The new text is not written to the engine here.
		/// </summary>
		private void TextBox_LostFocus(object sender,EventArgs e)
		{
			DataGridCell SelectedCell = dataGrid1.CurrentCell;//获取当前的单元格
			TextBox aTextBox = GetEmbeddedTextBox(SelectedCell.ColumnNumber);			
			if(aTextBox!=null)
			{				
				string varFormerValue = dataGrid1[SelectedCell].ToString();//获取当前涉及行的变量值(修改前的变量值,是从修改前传过来的)
				string varLatterValue = aTextBox.Text;//获取正被修改的单元格里的变量值
				Console.WriteLine(varLatterValue);									
				if(varLatterValue!=varFormerValue &&(SelectedCell.RowNumber!=lastEditedRow || SelectedCell.ColumnNumber!=lastEditedCol))
				{
					System.Console.WriteLine(string.Format("{0},{1} started editing", SelectedCell.RowNumber,SelectedCell.ColumnNumber));
					lastEditedRow = SelectedCell.RowNumber;
					lastEditedCol = SelectedCell.ColumnNumber;
				}
			}			
		}		
		
		private UFIDA.U8.Workflow.Admin.UI.Contraller.FlowInstance flowInstanceProxy;
		/// <summary>
		/// Replaced on every PopulateGrid call.
		/// </summary>
		private System.Data.DataTable myDataTable;
		/// <summary>
		/// Starting at -1 means the first changed cell never matches, so it is always recorded.
		/// </summary>
		private int lastEditedRow=-1;//指定的变量最初的行的位置为初值-1后
		private int lastEditedCol=-1;//指定的变量最初的列的位置为初值-1后
		private string variablename = "";
		private string StartTime = "";
		private string StartPerformer = "";
		/// <summary>
		/// Filled by ReadInstanceInfo in LoadData; 1 shows toolbar item 21 and makes the grid's
		/// value column read-only, any other value leaves it editable.
		/// </summary>
		private int iFlag = 0;
	}
}
