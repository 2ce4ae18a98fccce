/*
 * Shows workflow process models for one account and year in an Infragistics grid, with a preview
 * diagram docked below it. The loading constructors set the filter fields and create
 * processBuilder and the status bitmaps, then call LoadData, which queries the models and passes
 * the DataSet to ShowProcessList to fill ultraDataSource5. Mouse-down and double-click handlers
 * find the row under the pointer and write SelectFlowID, Version and UniqueKey. The context-menu
 * actions, the toolbar states and ShowProcessModel all read those three fields. Each lifecycle
 * action calls a FlowModel or external-service method and then calls Refresh, which builds a new
 * control with the same filters and hands it to the workplace. The diagram control and the bitmap
 * array are static, so every instance shares them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win;
using UFIDA.U8.Workflow.Admin;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.IO;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager;
using UFIDA.U8.Workflow.Designtime.ExcuterExtend;
using UFIDA.U8.Workflow.Admin.Contraller;
using UFIDA.U8.Workflow.GraphLib;
using UFIDA.U8.Workflow.GraphLib.UI;
using UFIDA.U8.Workflow.Designtime.Process.Node;
using UFIDA.U8.Workflow.Common;
using UFIDA.U8.Audit.BusinessInfo;
using SelsaRo.U8.Framework.LoginContext;
using System.Text;
using UFIDA.U8.Workflow.GraphLib.LayoutFactory;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using UFIDA.U8.WorkFlow.Admin;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// Summary description for FlowFolderList.
	/// </summary>
    public partial class FlowFolderList : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The designer binds this grid to ultraDataSource5 and attaches contextMenu1 to it. Rows
        /// are read-only, and each row's Tag carries the key that the click handlers read.
        /// </summary>
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
        /// <summary>
        /// This is static, so one GraphControl serves every instance. Each constructor creates it
        /// only when it is null, before InitializeComponent, because the designer code sets its
        /// properties and adds it to Controls directly. Adding it to a new instance's Controls
        /// moves it out of the previous parent.
        /// </summary>
        static private UFIDA.U8.Workflow.GraphLib.UI.GraphControl graphControl1;
        /// <summary>
        /// This filter is passed to the list queries. CheckFlowFolderListType compares it, and
        /// Refresh reuses it to rebuild the control.
        /// </summary>
        private string strKind = "";
        /// <summary>
        /// A value of 0 selects the GetNoPublishModelList872 query, a Release-only context menu and
        /// the alternate status caption. A value of 1 adds version-history child bands in
        /// ShowProcessList. Any other value uses the published query with flat rows.
        /// </summary>
        private int iType = 0;
        /// <summary>
        /// Only the constructor that takes a flow id sets this. Refresh tests it for emptiness to
        /// decide which constructor rebuilds the control.
        /// </summary>
        private string strFlowID = "";
        private string Year = "";
        private string AccountID = "";
        /// <summary>
        /// Holds five status icons, in the order set by GetFlowStatusBMP. Each constructor
        /// reassigns this array and every Dispose clears it. ShowProcessList and GetFlowStatusGraph
        /// index into it directly, so it must be loaded before any rows are shown.
        /// </summary>
        static System.Drawing.Bitmap[] BMPs;
        /// <summary>
        /// Holds the Tag of the row last hit, which is a WK_ID for top-level rows. For history rows
        /// in the published view, the click handlers replace the UniqueKey Tag with the WK_ID
        /// looked up from it. An empty value means nothing is selected, and most actions test for
        /// that.
        /// </summary>
        public string SelectFlowID = "";
        /// <summary>
        /// Set by the mouse-down hit test and cleared by LoadData. No other code shown reads it.
        /// </summary>
        private UltraGridRow SelectGridRow = null;
        /// <summary>
        /// Passed as the last argument to both list queries. The four-filter constructor forces it
        /// to true.
        /// </summary>
        bool incluedDEL = true;
        /// <summary>
        /// Exposes incluedDEL. Setting it after construction has no effect until the list is loaded
        /// again.
        /// </summary>
        public bool IncluedDEL
        {
            get { return incluedDEL; }
            set { incluedDEL = value; }
        }
        /// <summary>
        /// Set to "" for an unpublished selection, "current" for a top-level published row, or the
        /// number read from a history row's version cell. It is passed to GetModelFile when opening
        /// the diagram and to PublishDataModel when replacing versions.
        /// </summary>
        internal string Version = "";
        /// <summary>
        /// Set only when a history row is hit and its Tag parses as an integer. Otherwise it is
        /// reset to "". UseOldPublish passes it along with Version.
        /// </summary>
        internal string UniqueKey = "";
        /// <summary>
        /// Created only by the two list-loading constructors. ShowProcessModel uses it to write the
        /// model file it opens.
        /// </summary>
        ModelWriter mWriter = null;
        private runableDelegate LayoutDel = null;
        /// <summary>
        /// Sets up only the shared diagram and the localized captions. It sets no filters, creates
        /// no processBuilder, loads no data and attaches no grid mouse handlers. Refresh creates
        /// one of these first and then replaces it.
        /// </summary>
        public FlowFolderList()
        {
            processBuilder = null;
            // The shared control has to exist before InitializeComponent, because the generated
            // code dereferences graphControl1 without a null check.
            if (graphControl1 == null)
                graphControl1 = new GraphControl();
            InitializeComponent();
            // Clears the shapes that a previous instance drew on the shared diagram, so the new
            // list starts with an empty preview.
            graphControl1.Clear();
            // Must run after InitializeComponent, because it looks up the grid columns and menu
            // items that the designer creates.
            this.DisplayLocalized();
            this.InitGraphControl(graphControl1);
            this.Resize += new EventHandler(FlowFolderList_Resize);
            // The grid, the diagram and the control each get their own F1 handler, because KeyUp
            // is raised only on the control that has focus.
            this.ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);
            graphControl1.KeyUp += new KeyEventHandler(graphControl1_KeyUp);
            this.KeyUp += new KeyEventHandler(FlowFolderList_KeyUp);
        }

        /// <summary>
        /// Opens help topic "0" when F1 is released while the user control itself has focus.
        /// </summary>
        void FlowFolderList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// Same F1 help behavior as the control-level handler, for the shared diagram control.
        /// </summary>
        void graphControl1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// Same F1 help behavior, for the grid.
        /// </summary>
        void ultraGrid1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// Main loading constructor. It stores the four filters and the delete flag, creates the
        /// model manager and bitmaps, loads the rows, and then attaches the grid handlers that keep
        /// track of the selection.
        /// </summary>
        public FlowFolderList(string accountID, string year, string strkind, int itype, bool includeDEL)
        {
            processBuilder = null;
            if (graphControl1 == null)
                graphControl1 = new GraphControl();
            InitializeComponent();
            graphControl1.Clear();
            this.DisplayLocalized();
            AccountID = accountID;
            Year = year;
            strKind = strkind;
            iType = itype;
            // Hides every lifecycle menu item except Delete. A right-click then makes visible only
            // the items that fit the row under the pointer.
            this.menuItemRelease.Visible = false;
            this.menuItemStop.Visible = false;
            this.menuItemRestory.Visible = false;
            this.menuItemOldUse.Visible = false;
            this.menuItemCancle.Visible = false;

            // LoadData calls processBuilder, so it has to be created before LoadData runs on the
            // line below.
            processBuilder = new UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager(LoginInfo.getWFConString());
            // ShowProcessList indexes into BMPs while filling rows, so the icons must be loaded
            // before LoadData.
            BMPs = GetFlowStatusBMP();
            // Set before LoadData, because both list queries read incluedDEL.
            this.incluedDEL = includeDEL;
            LoadData();

            // Keeps the grid at least 30 pixels tall and leaves at least 100 pixels for the
            // diagram below the splitter.
            splitter1.Dock = DockStyle.Top;
            splitter1.MinExtra = 100;
            splitter1.MinSize = 30;
            // The handlers are attached only after the first load, so filling the rows raises no
            // selection logic.
            this.ultraGrid1.MouseDown += new MouseEventHandler(ultraGrid1_MouseDown);
            this.ultraGrid1.DoubleClickRow += new DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
            this.ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
            this.ultraGrid1.DoubleClickCell += new DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);
            this.ultraGrid1.AfterSelectChange += new AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);
            ultraGrid1.DisplayLayout.UIElement.DirtyChildElements();
            // Sets a static connection string on SqlDB. Every instance overwrites it with the OLE
            // form of the workflow connection.
            SqlDB._ConnectString = FlowModel.GetOLEConnctionStr(LoginInfo.getWFConString());
            mWriter = new ModelWriter();

            InitGraphControl(graphControl1);
            this.Resize += new EventHandler(FlowFolderList_Resize);
            // Expands each top-level row for which HasChild returns false, after the data source
            // has been filled.
            foreach (UltraGridRow row in ultraGrid1.Rows)
            {
                if(!row.HasChild())
                    row.ExpandAll();
            }
        }

        /// <summary>
        /// Same loading sequence as the constructor above, except that incluedDEL is always true.
        /// This constructor also does not call DirtyChildElements after attaching the handlers.
        /// </summary>
        public FlowFolderList(string accountID, string year, string strkind, int itype)
        {
            // Set first, because LoadData below reads it as the delete filter.
            this.incluedDEL = true;
            processBuilder = null;
            if (graphControl1 == null)
                graphControl1 = new GraphControl();
            InitializeComponent();
            graphControl1.Clear();
            this.DisplayLocalized();
            AccountID = accountID;
            Year = year;
            strKind = strkind;
            iType = itype;
            this.menuItemRelease.Visible = false;
            this.menuItemStop.Visible = false;
            this.menuItemRestory.Visible = false;
            this.menuItemOldUse.Visible = false;
            this.menuItemCancle.Visible = false;
            processBuilder = new UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager(LoginInfo.getWFConString());
            BMPs = GetFlowStatusBMP();
            LoadData();

            splitter1.Dock = DockStyle.Top;
            splitter1.MinExtra = 100;
            splitter1.MinSize = 30;
            this.ultraGrid1.MouseDown += new MouseEventHandler(ultraGrid1_MouseDown);
            this.ultraGrid1.DoubleClickRow += new DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
            this.ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
            this.ultraGrid1.DoubleClickCell += new DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);
            this.ultraGrid1.AfterSelectChange += new AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);
            SqlDB._ConnectString = FlowModel.GetOLEConnctionStr(LoginInfo.getWFConString());
            mWriter = new ModelWriter();

            InitGraphControl(graphControl1);
            this.Resize += new EventHandler(FlowFolderList_Resize);
            foreach (UltraGridRow row in ultraGrid1.Rows)
            {
                if (!row.HasChild())
                    row.ExpandAll();
            }
        }

        /// <summary>
        /// Replaces the designer's fixed captions with resource strings for the six menu items and
        /// seven columns. It hides the FlowBill and FlowYear columns because ShowProcessList fills
        /// them from the same AccountID and Year on every row. ultraGrid1_InitializeLayout sets the
        /// column captions again, by index, when the layout initializes.
        /// </summary>
        private void DisplayLocalized()
        {
            this.menuItemRelease.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00088");
            this.menuItemStop.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00287");
            this.menuItemRestory.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00288");
            this.menuItemOldUse.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00092");
            this.menuItemCancle.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00090");
            this.menuItemDel.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00096");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowName"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00279");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["Createtime"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00280");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowStatus"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00281");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowBill"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00282");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowYear"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00283");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["StartEvent"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00301");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["UseStatus"].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00285");
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowBill"].Hidden = true;
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["FlowYear"].Hidden = true;
        }

        /// <summary>
        /// Returns true only when account, year, kind and type all match this list exactly, using
        /// ordinal string equality. strFlowID and incluedDEL are not compared, so two lists that
        /// differ only in those two fields count as the same type.
        /// </summary>
        public bool CheckFlowFolderListType(string accountID, string year, string kind, int itype)
        {

            if (this.AccountID == accountID
                &&
                this.Year == year
                &&
                this.strKind == kind
                &&
                this.iType == itype)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Instead of repainting, this builds a new FlowFolderList with the same filters, gives it
        /// to the workplace, and disposes this instance. When strFlowID is empty, the five-argument
        /// constructor reloads the data with incluedDEL. Otherwise the flow-id constructor runs,
        /// and it loads no rows.
        /// </summary>
        public override void Refresh() 
        {

            FlowFolderList flist = new FlowFolderList();
            if(this.strFlowID=="")
            flist = new FlowFolderList(this.AccountID, this.Year, this.strKind, this.iType,incluedDEL);
            else
            flist = new FlowFolderList(this.AccountID, this.Year, this.iType, this.strFlowID);
            // Fills the workplace area once the workplace swaps this control in.
            flist.Dock = DockStyle.Fill;
            flist.Show();
            // The workplace disposes the control it currently holds, and then Refresh(flist) puts
            // the new list in its place.
            Agency.GetWorkPlace().ControlDispose();
            Agency.GetWorkPlace().Refresh(flist);

            // Runs Dispose(true) on this instance. The new instance's InitializeComponent has
            // already added graphControl1 to its own Controls, so this.Contains is false here and
            // the shared static reference is kept.
            base.Dispose();
            base.Refresh();
        }

        /// <summary>
        /// Clears the selection and queries the models. For iType 0 it also builds a status
        /// dictionary keyed by WK_ID, and ShowProcessList compares each entry with that row's
        /// version number. For other types the dictionary stays empty. Both branches set Version to
        /// "current".
        /// </summary>
        private void LoadData()
        {
            this.SelectFlowID = "";
            this.SelectGridRow = null;
            DataSet processData;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            if (iType == 0)
            {
                // msg is passed by reference so the query can report a message. Nothing in
                // LoadData reads it afterwards.
                processData = processBuilder.GetNoPublishModelList872(AccountID, Year, strKind, ref msg,incluedDEL);

                // Collects the WK_ID of every returned row, so the status lookup can fetch all
                // rows in one call instead of one per row.
                List<string> lst = new List<string>();
                DataTable dt = processData.Tables[0];
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(row["WK_ID"].ToString());
                }
                dic = processBuilder.GetNoPublishModelStatus(lst);

                this.Version = "current";
            }
            else
            {
                // The published query uses the same account, year, kind and delete filter as the
                // unpublished one. Only the method differs.
                processData = processBuilder.GetPublishModelList891(AccountID, Year, strKind, ref msg,this.incluedDEL);
                this.Version = "current";
            }
            ShowProcessList(processData,dic);

        }

        /// <summary>
        /// Stores the filters and the flow id, and loads the bitmaps, but it does not create
        /// processBuilder or mWriter, load rows, or attach the grid handlers. Refresh uses this
        /// path whenever strFlowID is non-empty.
        /// </summary>
        public FlowFolderList(string accountID, string year, int itype, string strflowID)
        {
            processBuilder = null;
            if (graphControl1 == null)
                graphControl1 = new GraphControl();
            InitializeComponent();
            graphControl1.Clear();

            this.DisplayLocalized();
            AccountID = accountID;
            Year = year;
            strFlowID = strflowID;
            iType = itype;
            BMPs = GetFlowStatusBMP();
            this.Resize += new EventHandler(FlowFolderList_Resize);
        }
        /// <summary>
        /// 显示审批流
        /// </summary>
        /// <param name="processData"></param>
        private void ShowProcessList(DataSet processData,Dictionary<string,object> dic)
        {
            // Removes the child bands from the previous load first, so the per-row history bands
            // added below start from none each time.
            ultraDataSource5.Band.ChildBands.Clear();
            ultraDataSource5.Rows.Clear();
            // If processData is null or has no tables, the method returns here and the grid shows
            // a single blank row.
            ultraDataSource5.Rows.SetCount(1);
            if (processData == null || processData.Tables.Count == 0)
                return;
            // Makes both the data source and the root band read-only, matching the grid's
            // AllowUpdate and AllowDelete settings in the designer.
            ultraDataSource5.ReadOnly = true;
            UltraDataBand flowBand = ultraDataSource5.Band;
            flowBand.AllowAdd = DefaultableBoolean.False;
            flowBand.AllowDelete = DefaultableBoolean.False;
            flowBand.ReadOnly = DefaultableBoolean.True;

            // In the published view each model gets a top-level row, plus a child band with its
            // version history when the history query returns rows.
            if (iType == 1)
            {
                // SetCount(1) makes sure row 0 exists, so its ParentCollection, the root row
                // collection, can be resized to the table. For example, a table with 3 rows leads
                // to SetCount(3). A table with 0 rows leads to SetCount(0), and the loop does
                // nothing.
                this.ultraDataSource5.Rows.SetCount(1);
                UltraDataRow tablerow = this.ultraDataSource5.Rows[0];
                UltraDataRowsCollection fmRows = tablerow.ParentCollection;
                DataTable table = processData.Tables[0];
                fmRows.SetCount(table.Rows.Count);
                int i = 0;

                foreach (UltraDataRow row1 in this.ultraDataSource5.Rows)
                {

                    // Pairs the i-th grid row with the i-th DataRow by position. This relies on
                    // the root collection having exactly table.Rows.Count rows.
                    DataRow row = table.Rows[i];
                    // If one field assignment fails, the rest of that row's fields stay unset. The
                    // catch writes the message to the console and the loop moves on to the history
                    // query.
                    try
                    {
                        row1["FlowName"] = row["WorkflowName"].ToString();
                        row1["Createtime"] = row["LastUpdatedDateTime"].ToString();
                        string statu = row["Status"].ToString();
                        // An empty Status shows no icon. A numeric Status goes through
                        // GetFlowStatusGraph, and a non-numeric one throws into the catch below.
                        if (statu == null || statu == "")
                        {
                            row1["FlowStatus"] = null;
                        }
                        else
                        {
                            row1["FlowStatus"] = GetFlowStatusGraph(Convert.ToInt32(statu));
                        }
                        row1["FlowBill"] = AccountID;
                        row1["FlowYear"] = Year;
                        row1["StartEvent"] = row["cBizObjectName"].ToString();
                        row1["UseStatus"] = row["Version"].ToString();
                        // The hidden Status column keeps the raw code. The mouse handlers read it
                        // back to choose menu and toolbar states.
                        row1["Status"] = row["Status"].ToString();//逻辑删除隐藏列
                        // The Tag holds the WK_ID. Both click handlers copy it into SelectFlowID.
                        row1.Tag = row["WK_ID"].ToString();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine( e.Message);
                    }
                    try
                    {

                        // Runs one history query for each published model, using that model's
                        // WK_ID.
                        DataSet historyProcessData = processBuilder.GetModelHistoryList(AccountID, Year, row["WK_ID"].ToString(), ref msg);
                     
                        if (historyProcessData != null && historyProcessData.Tables.Count > 0
                            && historyProcessData.Tables[0].Rows.Count > 0)
                        {
                           
                            // The band key "ChildBand" plus the row index is different for every
                            // parent row, so each top-level row gets its own history band.
                            // GetChildRows below must use the same key.
                            UltraDataBand historyBand = ultraDataSource5.Band.ChildBands.Add("ChildBand" + i.ToString());
                            flowBand = historyBand.ParentBand;
                            // The column keys are localized strings, so the cell writes below have
                            // to look up the same resource keys to reach these columns.
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00222"), typeof(string));
                            // The version column is typed int and is the second column. The click
                            // handlers read history versions as Cells[1].
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267"), typeof(int));
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00268"), typeof(string));
                            historyBand.AllowAdd = DefaultableBoolean.False;
                            historyBand.AllowDelete = DefaultableBoolean.False;
                            historyBand.ReadOnly = DefaultableBoolean.True;

                            // Gets this parent row's child rows in its own band and sizes them to
                            // the history table, with one child row per history entry.
                            UltraDataRowsCollection tablerows = row1.GetChildRows("ChildBand" + i.ToString());
                            DataTable t = historyProcessData.Tables[0];
                            tablerows.SetCount(t.Rows.Count);
                            int j = 0;
                            foreach (DataRow tr in t.Rows)
                            {
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00222")] = tr["LastUpdatedDateTime"];
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267")] = tr["Version"];
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00268")] = tr["cBizEventId"];
                                // History rows are tagged with UniqueKey, not WK_ID. That is why
                                // the click handlers convert a history Tag back to a WK_ID through
                                // GetWKIDFormUniqueKey.
                                tablerows[j].Tag = tr["UniqueKey"].ToString();
                                j++;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                    }

                    i++;

                }
            }
            else
            {
                // The flat layout, used for unpublished lists and for published types other than
                // 1, has no history bands.
                this.ultraDataSource5.Rows.SetCount(1);
                UltraDataRow tablerow = this.ultraDataSource5.Rows[0];
                UltraDataRowsCollection fmRows = tablerow.ParentCollection;
                DataTable table = processData.Tables[0];
                fmRows.SetCount(table.Rows.Count);
                int i = 0;

                foreach (DataRow row in table.Rows)
                {

                    fmRows[i]["FlowName"] = row["WorkflowName"];
                    fmRows[i]["createtime"] = row["LastUpdatedDateTime"].ToString();
                    int ver = 0;
                    // If Version is not an integer, TryParse leaves ver at 0, so the dictionary
                    // comparison below cannot be true for a non-negative stored status.
                    int.TryParse(row["Version"].ToString(), out ver);
                    string key = row["WK_ID"].ToString();
                    string statu = row["Status"].ToString();
                    // Shows BMPs[4] when the status dictionary has a non-null value below this
                    // row's version. For example, a stored value of 2 with Version 3 shows
                    // BMPs[4]. The stored value must be a boxed int, or the cast throws. This
                    // branch has no try block.
                    if(dic.ContainsKey(key)
                        && dic[key]!=null
                        && (int)dic[key]<ver)
                        fmRows[i]["FlowStatus"] = BMPs[4];
                    else
                    if (statu == null || statu == "")
                    {
                        // An empty Status also shows BMPs[4], the same as Status "2" below. Only
                        // other numeric codes go through GetFlowStatusGraph.
                        fmRows[i]["FlowStatus"] = BMPs[4];
                    }
                    else
                    {
                        if (statu == "2")
                            fmRows[i]["FlowStatus"] = BMPs[4];
                        else
                            fmRows[i]["FlowStatus"] = GetFlowStatusGraph(Convert.ToInt32(statu));
                    }
                    fmRows[i]["FlowBill"] = AccountID;
                    fmRows[i]["FlowYear"] = Year;
                    fmRows[i]["StartEvent"] = row["cBizObjectName"];
                    fmRows[i]["UseStatus"] = row["Version"].ToString();
                    fmRows[i]["Status"] = row["Status"].ToString();
                    // Same Tag convention as the history layout: the row's WK_ID, which the click
                    // handlers read into SelectFlowID.
                    fmRows[i].Tag = row["WK_ID"].ToString();

                    i++;
                }
            }

        }

        /// <summary>
        /// Same band and row building as the overload that takes a dictionary, without the per-row
        /// status comparison. In its flat branch, only Status "2" goes through GetFlowStatusGraph,
        /// and every other value, including an empty one, shows BMPs[4].
        /// </summary>
        private void ShowProcessList(DataSet processData)
        {
            ultraDataSource5.Band.ChildBands.Clear();
            ultraDataSource5.Rows.Clear();
            ultraDataSource5.Rows.SetCount(1);
            if (processData == null || processData.Tables.Count == 0)
                return;
            ultraDataSource5.ReadOnly = true;
            UltraDataBand flowBand = ultraDataSource5.Band;
            flowBand.AllowAdd = DefaultableBoolean.False;
            flowBand.AllowDelete = DefaultableBoolean.False;
            flowBand.ReadOnly = DefaultableBoolean.True;

            if (iType == 1)
            {
                this.ultraDataSource5.Rows.SetCount(1);
                UltraDataRow tablerow = this.ultraDataSource5.Rows[0];
                UltraDataRowsCollection fmRows = tablerow.ParentCollection;
                DataTable table = processData.Tables[0];
                fmRows.SetCount(table.Rows.Count);
                int i = 0;

                foreach (UltraDataRow row1 in this.ultraDataSource5.Rows)
                {

                    DataRow row = table.Rows[i];
                    try
                    {
                        row1["FlowName"] = row["WorkflowName"].ToString();
                        row1["Createtime"] = row["LastUpdatedDateTime"].ToString();
                        string statu = row["Status"].ToString();
                        if (statu == null || statu == "")
                        {
                            row1["FlowStatus"] = null;
                        }
                        else
                        {
                            row1["FlowStatus"] = GetFlowStatusGraph(Convert.ToInt32(statu));
                        }
                        row1["FlowBill"] = AccountID;
                        row1["FlowYear"] = Year;
                        row1["StartEvent"] = row["cBizObjectName"].ToString();
                        row1["UseStatus"] = row["Version"].ToString();
                        row1["Status"] = row["Status"].ToString();//逻辑删除隐藏列
                        row1.Tag = row["WK_ID"].ToString();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    try
                    {

                        DataSet historyProcessData = processBuilder.GetModelHistoryList(AccountID, Year, row["WK_ID"].ToString(), ref msg);

                        if (historyProcessData != null && historyProcessData.Tables.Count > 0
                            && historyProcessData.Tables[0].Rows.Count > 0)
                        {

                            UltraDataBand historyBand = ultraDataSource5.Band.ChildBands.Add("ChildBand" + i.ToString());
                            flowBand = historyBand.ParentBand;
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00222"), typeof(string));
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267"), typeof(int));
                            historyBand.Columns.Add(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00268"), typeof(string));
                            historyBand.AllowAdd = DefaultableBoolean.False;
                            historyBand.AllowDelete = DefaultableBoolean.False;
                            historyBand.ReadOnly = DefaultableBoolean.True;

                            UltraDataRowsCollection tablerows = row1.GetChildRows("ChildBand" + i.ToString());
                            DataTable t = historyProcessData.Tables[0];
                            tablerows.SetCount(t.Rows.Count);
                            int j = 0;
                            foreach (DataRow tr in t.Rows)
                            {
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00222")] = tr["LastUpdatedDateTime"];
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267")] = tr["Version"];
                                tablerows[j][ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00268")] = tr["cBizEventId"];
                                tablerows[j].Tag = tr["UniqueKey"].ToString();
                                j++;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                    }

                    i++;

                }
            }
            else
            {
                this.ultraDataSource5.Rows.SetCount(1);
                UltraDataRow tablerow = this.ultraDataSource5.Rows[0];
                UltraDataRowsCollection fmRows = tablerow.ParentCollection;
                DataTable table = processData.Tables[0];
                fmRows.SetCount(table.Rows.Count);
                int i = 0;

                foreach (DataRow row in table.Rows)
                {

                    fmRows[i]["FlowName"] = row["WorkflowName"];
                    fmRows[i]["createtime"] = row["LastUpdatedDateTime"].ToString();
                    string statu = row["Status"].ToString();
                    if (statu == null || statu == "")
                    {
                        fmRows[i]["FlowStatus"] = BMPs[4];
                    }
                    else
                    {
                        if (statu != "2")
                            fmRows[i]["FlowStatus"] = BMPs[4];
                        else
                            fmRows[i]["FlowStatus"] = GetFlowStatusGraph(Convert.ToInt32(statu));
                    }
                    fmRows[i]["FlowBill"] = AccountID;
                    fmRows[i]["FlowYear"] = Year;
                    fmRows[i]["StartEvent"] = row["cBizObjectName"];
                    fmRows[i]["UseStatus"] = row["Version"].ToString();
                    fmRows[i]["Status"] = row["Status"].ToString();
                    fmRows[i].Tag = row["WK_ID"].ToString();

                    i++;
                }
            }

        }


        protected override void Dispose(bool disposing)
        {
            // The designer components, such as the context menu and the data source, are disposed
            // only on an explicit dispose, not when called from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The shared diagram control is cleared only while this instance still holds it;
            // clearing BMPs affects every other live instance.
            // FlowFolderList_Resize checks for null for this reason.
            if (graphControl1 != null && this.Contains(graphControl1))
                graphControl1 = null;
            BMPs = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps a status code to its icon: 0 through 3 select the matching entry in BMPs, and any
        /// other value, such as -1 or 7, gets BMPs[4]. It reads the static array, so it fails if a
        /// Dispose has cleared BMPs before this call.
        /// </summary>
        private System.Drawing.Bitmap GetFlowStatusGraph(int key)
        {
            switch (key)
            {
                case 0:
                    return BMPs[0];
                case 1:
                    return BMPs[1];
                case 2:
                    return BMPs[2];
                case 3:
                    return BMPs[3];
                default:
                    return BMPs[4];
            }
        }

        /// <summary>
        /// Loads the five status icons from embedded resources. The index order here is what
        /// GetFlowStatusGraph and both ShowProcessList overloads rely on. Each call loads a new
        /// array, which the constructors assign to the shared static field.
        /// </summary>
        private System.Drawing.Bitmap[] GetFlowStatusBMP()
        {
            System.Drawing.Bitmap[] bmps = new Bitmap[5];
			Bitmap playBitmap		= BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.run.gif");			
			Bitmap breakBitmap = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.pause.gif");			
			Bitmap endBitmap	= BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.end.bmp");			
			Bitmap stopBitmap		= BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.stop.gif");			
            Bitmap successBitmap = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.checkOK.gif");			

            bmps[0] = playBitmap;
            bmps[1] = breakBitmap;
            bmps[2] = endBitmap;
            bmps[3] = stopBitmap;
            bmps[4] = successBitmap;

            return bmps;
        }

        /// <summary>
        /// Sets row selection to extended, column selection to single, and immediate scrolling. It
        /// then sets the root band captions by column index, 0 through 6, in the designer's visible
        /// order. Column 2 gets a different caption when iType is 0.
        /// </summary>
        private void ultraGrid1_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            e.Layout.EmptyRowSettings.ShowEmptyRows = false;
            e.Layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            e.Layout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.Single;
            e.Layout.ScrollStyle = ScrollStyle.Immediate;
            //显现格式化
            e.Layout.Bands[0].Columns[0].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00279");
            e.Layout.Bands[0].Columns[1].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00280");

            if (iType == 0)
                e.Layout.Bands[0].Columns[2].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00291");
            else
                e.Layout.Bands[0].Columns[2].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00281");
            e.Layout.Bands[0].Columns[3].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00282");
            e.Layout.Bands[0].Columns[4].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00283");
            e.Layout.Bands[0].Columns[5].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00301");
            e.Layout.Bands[0].Columns[6].Header.Caption = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00285");
        }

        /// <summary>
        /// Marks the grid's child UI elements as needing to be redrawn.
        /// </summary>
        private void RefreshGrid()
        {
            ultraGrid1.DisplayLayout.UIElement.DirtyChildElements();
        }

        /// <summary>
        /// Clears SelectFlowID, runs GridDoubleClick to resolve the last entered element, and then
        /// runs its own hit test at the click point. It also sets the toolbar state and, on a
        /// right-click, sets which context-menu items are visible. Any exception ends the handler
        /// through the outer catch, with only the message printed.
        /// </summary>
        private void ultraGrid1_MouseDown(object sender, MouseEventArgs e)
        {
            this.SelectFlowID = "";
            Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
            GridDoubleClick(grid);
            Point clientPoint = new Point(e.X, e.Y);
            try
            {
                UIElement uw = grid.DisplayLayout.UIElement.ElementFromPoint(clientPoint);
                if (uw != null )
                {
                    Type tp = uw.GetContext().GetType();
                    // Handles hits on a row, a cell or a column context. Any other context goes to
                    // the final else, which hides the OldUse and Del items.
                    if (tp == typeof(UltraGridRow) ||
                        tp == typeof(UltraGridCell) ||
                        tp == typeof(UltraGridColumn))
                    {
                        UltraGridRow row = null;
                        if (tp == typeof(UltraGridRow))
                        {
                            row = uw.GetContext() as UltraGridRow;
                        }
                        else
                        {
                            // For a cell or column hit, the row comes from the cell context found
                            // at the hit element.
                            UltraGridCell cell = uw.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                            row = cell.Row;
                        }

                        this.SelectGridRow = row;
                        row.Selected = true;
                        // The Tag is a WK_ID for top-level rows and a UniqueKey for history rows.
                        // The branch below converts the second kind.
                        this.SelectFlowID = ((UltraDataRow)row.ListObject).Tag.ToString();
                        string iVersion = "0";
                        if (this.iType == 0)
                        {
                            // Unpublished rows have no version or unique key, so the diagram opens
                            // by WK_ID alone and toolbar state 23 applies.
                            this.Version = "";
                            this.UniqueKey = "";
                            if ((AdminMain)this.ParentForm != null)
                            {

                                ((AdminMain)this.ParentForm).ToolBarVisible(23);
                            }
                        }
                        else
                        {
                            this.Version = "current";
                            // Rows whose ChildBands is null are handled as history rows. Cells[1]
                            // is then the version column. For a Tag of "57", UniqueKey becomes
                            // "57" and SelectFlowID becomes the WK_ID that the lookup returns. If
                            // the Tag does not parse, Version goes back to "current" and
                            // SelectFlowID keeps the Tag.
                            if (row.ChildBands == null)
                            {
                                iVersion = row.Cells[1].Value.ToString();
                                this.Version = iVersion;
                                this.UniqueKey = "";
                                try
                                {
                                    // The parse runs before the lookup, so a non-numeric Tag
                                    // leaves UniqueKey empty and skips the database call.
                                    int key = Convert.ToInt32(this.SelectFlowID);
                                    this.SelectFlowID = FlowModel.GetWKIDFormUniqueKey(LoginInfo.getWFConString(), SelectFlowID);
                                    this.UniqueKey = key.ToString();
                                }
                                catch (Exception ex)
                                {
                                    this.Version = "current";
                                    Console.WriteLine(ex.Message);
                                }
                            }
                            int status = 0;

                            // An empty Status leaves status at 0, and so does a non-numeric one,
                            // because the catch resets it.
                            string statu = row.Cells["Status"].Value.ToString();
                            if (statu != "")
                            {
                                try
                                {
                                    status = Convert.ToInt32(statu);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                                    status = 0;
                                }
                            }


                            // Statuses 0 and 1 select the toolbar set named FlowFolderListNotDel,
                            // and status 2 selects FlowFolderListDel. Any other code leaves the
                            // toolbar as it was.
                            switch (status)
                            {
                                case 0:
                                case 1:
                                    if ((AdminMain)this.ParentForm != null)
                                    {
                                        //行按钮状态
                                        ((AdminMain)this.ParentForm).ToolBarVisible(TreeViewNodeType.FlowFolderListNotDel);
                                    }
                                    break;
                                case 2:
                                    if ((AdminMain)this.ParentForm != null)
                                    {
                                        //行按钮状态
                                        ((AdminMain)this.ParentForm).ToolBarVisible(TreeViewNodeType.FlowFolderListDel);
                                    }
                                    break;
                            }
                        }


                        UIElement hitElement = uw.GetAncestor(typeof(RowSelectorUIElement));
                        RowSelectorUIElement rowSelectorHitElement = hitElement as RowSelectorUIElement;
                        // MouseDown fires before the grid's ContextMenuStrip is shown, so the
                        // visibility set here applies to the menu that is about to open.
                        if (e.Button == MouseButtons.Right)
                        {
                            // On an unpublished row, Release is the only item shown.
                            if (this.iType == 0)
                            {
                                this.menuItemRelease.Visible = true;
                                this.menuItemDel.Visible = false;
                                this.menuItemStop.Visible = false;
                                this.menuItemRestory.Visible = false;
                                this.menuItemOldUse.Visible = false;
                                this.menuItemCancle.Visible = false;

                            }
                            else
                                if (row.ChildBands == null && this.Version != "current")
                                {
                                    this.menuItemStop.Visible = false;
                                    this.menuItemRestory.Visible = false;
                                    this.menuItemOldUse.Visible = true;
                                    this.menuItemCancle.Visible = false;
                                }
                                else
                                {
                                    int status = 0;

                                    string statu = row.Cells["Status"].Value.ToString();
                                    if (statu != "")
                                    {
                                        try
                                        {
                                            status = Convert.ToInt32(statu);
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                                            status = 0;
                                        }
                                    }
                                    // Status 0 shows Stop and Cancel, status 1 shows Restore, and
                                    // status 2 shows none of these three. Any other code leaves
                                    // them as the previous right-click set them. Release is not
                                    // touched here, so it stays as set earlier.
                                    switch (status)
                                    {
                                        case 0:
                                            this.menuItemStop.Visible = true;
                                            this.menuItemRestory.Visible = false;
                                            this.menuItemCancle.Visible = true;
                                            this.menuItemDel.Visible = false;
                                            break;
                                        case 1:
                                            this.menuItemStop.Visible = false;
                                            this.menuItemRestory.Visible = true;
                                            this.menuItemCancle.Visible = false;
                                            this.menuItemDel.Visible = false;
                                            break;
                                        case 2:
                                            this.menuItemDel.Visible = false;
                                            this.menuItemStop.Visible = false;
                                            this.menuItemRestory.Visible = false;
                                            this.menuItemCancle.Visible = false;
                                            break;
                                    }
                                    // OldUse and Del are hidden after the switch, whatever the
                                    // status, so a top-level published row never offers them.
                                    this.menuItemOldUse.Visible = false;
                                    this.menuItemDel.Visible = false;
                                }
                        }
                    }
                    else
                    {
                        this.menuItemOldUse.Visible = false;
                        this.menuItemDel.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region contextMenu - 发布
        /// <summary>
        /// Checks that the selected model still exists, asks for confirmation, and then calls
        /// ReleaseProcess. Any exception, and its inner exception, goes to the console log instead
        /// of reaching the user.
        /// </summary>
        private void menuItemRelease_Click(object sender, System.EventArgs e)
        {
            try
            {
                //判断是否需要删除被例外
                if (!String.IsNullOrEmpty(this.SelectFlowID))
                {
                    // When GetFlowModelForBool returns false, the user gets a message and the list
                    // is rebuilt through Refresh instead of continuing.
                    bool flg=FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), this.SelectFlowID);
                    if (!flg)
                    {
                        MessageBox.Show(
                            ProcessResourceManager.GetString(
                                "U8.WF.Designer.Process.All.01")
                            , ProcessResourceManager.GetString(
                                "U8.WF.Admin.adminmain.00148"
                                ));
                        Refresh();
                        return;
                    }
                }
                string strCaption = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00375");
                string strText = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00376");
                DialogResult result = MessageBox.Show(this, strText, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    ReleaseProcess();
                }
            }
            catch (Exception ex)
            {
                ConsoleLogHelper.LogError(ex);
                ConsoleLogHelper.LogError(ex.InnerException);
            }

        }

        /// <summary>
        /// Publishes the selected model. First, any existing instances of the current release are
        /// listed in VoucherList, and answering No or Cancel there stops the publish. Then
        /// authorization is published, and then the data model. Success is announced only when
        /// JudgeReleaseProcess also confirms it. After that the list, the tree and toolbar state 10
        /// are refreshed.
        /// </summary>
        public void ReleaseProcess()
        {
            // The PDID and instance lookups use the login's account and year, while the publish
            // calls below use this list's AccountID and Year.
            string pdid = FlowModel.GetReleaseProcessPDID(LoginInfo.getWFConString(), LoginInfo.getAccID(), LoginInfo.getYear(), this.SelectFlowID);
            List<WFInstance> insts = FlowInstance.GetExistInstance(LoginInfo.getWFConString(), pdid, LoginInfo.getYear(), LoginInfo.getAccID());
            if (insts.Count > 0)
            {
                // The configuration is read for the voucher type of the first instance only, and
                // the dialog receives all instances with that one config.
                Dictionary<string, string> cfg = FlowInstance.GetCfgFromAuditBizObjects(LoginInfo.getWFConString(), insts[0].VoucherType);
                VoucherList frm = new VoucherList();
                frm.FlowID = this.SelectFlowID;
                frm.Inst = insts;
                frm.Cfg = cfg;
                frm.ShowDialog();
                if (frm.DialogResult == DialogResult.No || frm.DialogResult == DialogResult.Cancel)
                    return;
            }

            // With an empty SelectFlowID, the instance check above still runs, but nothing is
            // published.
            if (this.SelectFlowID != "")
            {

                string connString = FlowModel.GetOLEConnctionStr(LoginInfo.getAccountConstring());
                string wfConnString = LoginInfo.getWFConString();
                // If authorization publishing fails, the user sees a warning and the data model is
                // not published.
                bool success = AuthManager.PublishAuth(this.SelectFlowID, "demo", connString, wfConnString);
                string msg = string.Empty;
                if (!success)
                {
                    ConsoleLogHelper.LogInfo("权限发布失败");
                    msg = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                    string strmsg = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
                   MessageBox.Show(this, strmsg, msg, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                }
                else
                {
                    UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager pmm = new UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager(LoginInfo.getU8Login());
                    bool IsSuccess = pmm.PublishDataModel(this.SelectFlowID, AccountID, Year, LoginInfo.getAppServer());

                    if (IsSuccess)
                    {
                        Dictionary<string, string> dicRet = new Dictionary<string, string>();
                        // Fills dicRet with the keys "flowname" and "version", which the message
                        // format reads. If this returns false, no message is shown and nothing is
                        // refreshed.
                        if (FlowModel.JudgeReleaseProcess(ref dicRet, LoginInfo.getWFConString(), AccountID, Year, this.SelectFlowID))
                        {
                            msg = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                            string strmsg = string.Format(ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00399"),dicRet["flowname"],dicRet["version"]);
                            DialogResult mbr = MessageBox.Show(this, strmsg, msg, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            Refresh();
                            //更新审批流树形界面
                            Agency.GetFlowModelTreeView().Refresh();
                            Agency.ToolBarVisible(10);
                        }
                    }
                    else
                    {
                        msg = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                        string strmsg = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
                        DialogResult mbr = MessageBox.Show(this, strmsg, msg, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Opens the diagram for the current selection with the current Version. With no selection
        /// it does nothing.
        /// </summary>
        public void Open()
        {
            if (this.SelectFlowID != "")
            {
                ShowProcessModel(AccountID, Year, this.SelectFlowID, Version);
            }
        }
        private void ultraGrid1_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
        }

        /// <summary>
        /// GridDoubleClick resolves the row again from the last element entered. The diagram opens
        /// whenever it returns true, and the identifiers are written to the debug output first.
        /// </summary>
        private void ultraGrid1_DoubleClick(object sender, EventArgs e)
        {

            Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
            bool ret = GridDoubleClick(grid);
            AuditLogList.OutputDebugStringSendMailAdmin("accid:" + AccountID + " year:" + Year + " SelectFlowID:" + SelectFlowID + " Version:" + Version);
            if (ret)
                ShowProcessModel(AccountID, Year, this.SelectFlowID, Version);
        }

        /// <summary>
        /// This only updates the selection and toolbar state. Opening the diagram is left to the
        /// DoubleClick handler, which also fires.
        /// </summary>
        private void ultraGrid1_DoubleClickCell(object sender, DoubleClickCellEventArgs e)
        {
            Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
            GridDoubleClick(grid);
        }
        /// <summary>
        /// Resolves the grid row under the last element the mouse entered, selects it, and sets
        /// SelectFlowID, Version, UniqueKey and the toolbar state. It returns false when there is
        /// no element or no row, or when the pointer is over an adjustable element such as a resize
        /// edge. It returns true in every other case, including when the body throws.
        /// </summary>
        private bool GridDoubleClick(Infragistics.Win.UltraWinGrid.UltraGrid grid)
        {
            try
            {
                UIElement uw = grid.DisplayLayout.UIElement.LastElementEntered;
                if (uw == null)
                    return false;
                Type tp = uw.GetContext().GetType();
                RowUIElement row1;
                UltraGridRow row = null;
                if (tp == typeof(UltraGridRow) ||
                    tp == typeof(UltraGridCell) ||
                    tp == typeof(UltraGridColumn))
                {

                    if (tp == typeof(UltraGridRow))
                    {
                        row = uw.GetContext() as UltraGridRow;
                    }
                    else
                    {
                        if (uw is RowUIElement)
                            row1 = (RowUIElement)uw;
                        else
                        {
                            // For a cell or column context, the row is taken from the nearest
                            // RowUIElement ancestor. A header has none, so the method returns
                            // false.
                            row1 = (RowUIElement)uw.GetAncestor(typeof(RowUIElement));
                        }
                        if (row1 == null)
                            return false;
                        row = (UltraGridRow)row1.GetContext(typeof(UltraGridRow));
                    }
                }
                if (row == null)
                    return false;
                // A double-click on an element that can be resized is treated as a resize gesture,
                // not as opening the row.
                if (uw.AdjustableElementFromPoint(System.Windows.Forms.Control.MousePosition) != null)
                    return false;
                row.Selected = true;

                this.SelectFlowID = ((UltraDataRow)row.ListObject).Tag.ToString();
                string iVersion = "0";
                // An unpublished selection clears Version and UniqueKey so GetModelFile loads the
                // working model, and sets the FlowModelUnrelease toolbar state.
                if (this.iType == 0)
                {
                    this.Version = "";
                    this.UniqueKey = "";
                    Agency.ToolBarVisible(TreeViewNodeType.FlowModelUnrelease);
                }
                else
                {
                    this.Version = "current";
                    // Same history-row conversion as in ultraGrid1_MouseDown: Cells[1] supplies
                    // Version, and the numeric Tag becomes UniqueKey while SelectFlowID becomes
                    // the WK_ID that the lookup returns.
                    if (row.ChildBands == null)
                    {
                        iVersion = row.Cells[1].Value.ToString();
                        this.Version = iVersion;
                        this.UniqueKey = "";
                        try
                        {
                            int key = Convert.ToInt32(this.SelectFlowID);
                            this.SelectFlowID = FlowModel.GetWKIDFormUniqueKey(LoginInfo.getWFConString(), SelectFlowID);
                            this.UniqueKey = key.ToString();
                        }
                        catch (Exception ex)
                        {
                            this.Version = "current";
                            Console.WriteLine(ex.Message);
                        }
                        Agency.ToolBarVisible(TreeViewNodeType.FlowModelReleasedHistory);
                    }
                    else
                    {
                        // If reading the Status cell throws, status becomes -1 and statu stays
                        // empty, so the switch reaches default and shows toolbar state 13.
                        int status = 0;
                        string statu = "";
                        try
                        {
                            statu = row.Cells["Status"].Value.ToString();
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                            status = -1;
                        }
                        if (statu != "")
                        {
                            try
                            {
                                status = Convert.ToInt32(statu);
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                                status = 0;
                            }
                        }

                        // Status 0 selects ReleasedCurrent, 1 selects ReleasedPause, and 2 selects
                        // state 10. Any other code, including -1 when the cell read failed,
                        // selects state 13.
                        switch (status)
                        {
                            case 0:
                                Agency.ToolBarVisible(TreeViewNodeType.FlowModelReleasedCurrent);
                                break;
                            case 1:
                                Agency.ToolBarVisible(TreeViewNodeType.FlowModelReleasedPause);
                                break;
                            case 2:
                                Agency.ToolBarVisible(10);
                                break;
                            default:
                                Agency.ToolBarVisible(13);
                                break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Opens a diagram by WK_ID without any grid click. It keeps whatever Version the last
        /// selection left.
        /// </summary>
        public void ShowProcessModel(string wkid)
        {
            this.SelectFlowID = wkid;
            ShowProcessModel(AccountID, Year, wkid, Version);
        }
        /// <summary>
        /// Asks mWriter for a model file, opens it read-only in the shared diagram, and highlights
        /// the execution path. It then turns off tooltips and check marks on every node, runs the
        /// layout, and deletes the file. An empty file name skips Open, so the previous diagram
        /// stays and is restyled. Errors are only printed to the console.
        /// </summary>
        private void ShowProcessModel(string accountID, string year, string wkid, string ver)
        {
            try
            {
                string fileName = mWriter.GetModelFile(accountID, year, wkid, ver);
                if (!fileName.Equals(""))
                {
                    graphControl1.Open(fileName);
                    // Locks the canvas after opening, so the preview cannot be edited even though
                    // the designer enables adding and moving shapes.
                    graphControl1.Locked = true;
                }
                SetExecutePath(graphControl1);
                graphControl1.EnableToolTip = false;
                foreach (NodeBase node in graphControl1.Shapes)
                {
                    node.ShowCheckStatus = false;
                }
                graphControl1.StartLayout();
                // The model file is deleted once it has been loaded into the control, so it is
                // used only for this one open.
                System.IO.File.Delete(fileName);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// For each shape, every connection whose target belongs to one of that shape's NextNodes
        /// is drawn as a thick red dashed line. For example, if shape A has NextNodes {B} and
        /// connections to B and C, only the connection to B changes. Connections to nodes outside
        /// NextNodes keep their style.
        /// </summary>
        private void SetExecutePath(UFIDA.U8.Workflow.GraphLib.UI.GraphControl ghCon)
        {
            ShapeCollection shapes = ghCon.Shapes;
            foreach (NodeBase shape in shapes)
            {
                foreach (Connector connector in shape.Connectors)
                {
                    foreach (Connection connection in connector.Connections)
                    {
                        foreach (NodeBase nextnode in shape.NextNodes)
                        {
                            if (connection.To.BelongsTo == nextnode)
                            {
                                connection.LineColor = Color.Red;
                                connection.LineWeight = ConnectionWeight.Thick;
                                connection.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                            }
                        }
                    }
                }
            }
        }

        #region contextMenu - 停止
        /// <summary>
        /// Runs the same existence check as Release, then asks for confirmation before pausing the
        /// selected published model.
        /// </summary>
        private void menuItemStop_Click(object sender, System.EventArgs e)
        {
            //判断是否需要删除被例外
            if (!String.IsNullOrEmpty(this.SelectFlowID))
            {
                bool flg = FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), this.SelectFlowID);
                if (!flg)
                {
                    MessageBox.Show(
                        ProcessResourceManager.GetString(
                            "U8.WF.Designer.Process.All.01")
                        , ProcessResourceManager.GetString(
                            "U8.WF.Admin.adminmain.00148"
                            ));
                    Refresh();
                    return;
                }
            }
            if (MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00293"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00294"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                            == DialogResult.Yes)
            {
                PausePublish();
            }
        }

        /// <summary>
        /// Pauses the selected model through FlowModel. The list is rebuilt whatever the returned
        /// flag says, and with no selection nothing happens.
        /// </summary>
        public void PausePublish()
        {
            bool flag = false;
            if (this.SelectFlowID != "")
            {
                flag = FlowModel.PausePublish(LoginInfo.getWFConString(), AccountID, Year, this.SelectFlowID);
                Refresh();
            }
        }

        #endregion

        #region contextMenu - 重新使用
        /// <summary>
        /// Unlike the other menu handlers, this one runs no GetFlowModelForBool check before asking
        /// for confirmation.
        /// </summary>
        private void menuItemRestory_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00295"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00296"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                            == DialogResult.Yes)
            {
                ReusePublish();
            }

        }
        //功能：重新使用
        public void ReusePublish()
        {
            // Resumes the selected model, then rebuilds both this list and the model tree,
            // whatever the returned flag says. With no selection nothing happens.
            bool flag = false;
            if (this.SelectFlowID != "")
            {
                flag = FlowModel.ReusePublish(LoginInfo.getWFConString(), AccountID, Year, this.SelectFlowID);
                Refresh();
                Agency.GetFlowModelTreeView().Refresh();
            }


        }
        #endregion

        #region contextMenu - 版本替换
        /// <summary>
        /// Runs the existence check and asks for confirmation before putting the historical version
        /// chosen in the grid back into use.
        /// </summary>
        private void menuItemOldUse_Click(object sender, System.EventArgs e)
        {
            //判断是否需要删除被例外
            if (!String.IsNullOrEmpty(this.SelectFlowID))
            {
                bool flg = FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), this.SelectFlowID);
                if (!flg)
                {
                    MessageBox.Show(
                        ProcessResourceManager.GetString(
                            "U8.WF.Designer.Process.All.01")
                        , ProcessResourceManager.GetString(
                            "U8.WF.Admin.adminmain.00148"
                            ));
                    Refresh();
                    return;
                }
            }
            if (MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00297"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00298"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                            == DialogResult.Yes)
            {
                UseOldPublish();
            }
        }

        /// <summary>
        /// Publishes the historical version identified by Version and UniqueKey, which the click
        /// handlers set from a history row. JudgeReleaseProcess runs before the success check so
        /// that dicRet holds the "flowname" and "version" used in the success message. On failure
        /// the user sees the failure text and the list is not rebuilt.
        /// </summary>
        public void UseOldPublish()
        {
            UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager pmm = new UFIDA.U8.WorkFlow.ExternalService.ProcessModel.ProcessModelManager(LoginInfo.getU8Login());
            bool IsSuccess = pmm.PublishDataModel(this.SelectFlowID, AccountID, Year, LoginInfo.getAppServer(),this.Version,this.UniqueKey);
            Dictionary<string, string> dicRet = new Dictionary<string, string>();
            FlowModel.JudgeReleaseProcess(ref dicRet, LoginInfo.getWFConString(), AccountID, Year, this.SelectFlowID);
            if (IsSuccess)
            {
                string msg = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                string strmsg = string.Format(ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00399"), dicRet["flowname"], dicRet["version"]);
                DialogResult mbr = MessageBox.Show(this, strmsg, msg, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Refresh();
                
            }
            else
            {
                string msg = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                string strmsg = ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
                DialogResult mbr = MessageBox.Show(this, strmsg, msg, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
        }


        #endregion

        #region contextMenu - 取消发布
        /// <summary>
        /// Runs the existence check and asks for confirmation, then cancels the publication. The
        /// model tree is refreshed here and again inside CancelPublish.
        /// </summary>
        private void menuItemCancle_Click(object sender, System.EventArgs e)
        {
            //判断是否需要删除被例外
            if (!String.IsNullOrEmpty(this.SelectFlowID))
            {
                bool flg = FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), this.SelectFlowID);
                if (!flg)
                {
                    MessageBox.Show(
                        ProcessResourceManager.GetString(
                            "U8.WF.Designer.Process.All.01")
                        , ProcessResourceManager.GetString(
                            "U8.WF.Admin.adminmain.00148"
                            ));
                    Refresh();
                    return;
                }
            }
            if (MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00299"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00300"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
            {
                CancelPublish();
                Agency.GetFlowModelTreeView().Refresh();
            }

        }
         /// <summary>
         /// Deletes the given model only if CanDeletePublishModel allows it. Otherwise it shows the
         /// "not deletable" message and returns. The third argument is false when iType is 0 and
         /// true otherwise. The list and tree are rebuilt only when the delete reports success.
         /// </summary>
         public  void DelModel(string flowID)
        {
            bool flag = false;
            if (FlowModel.CanDeletePublishModel(LoginInfo.getWFConString(), flowID))
            {
                if (iType == 0)
                    flag = FlowModel.DeletePublishModel(LoginInfo.getWFConString(), flowID, false);
                else
                    flag = FlowModel.DeletePublishModel(LoginInfo.getWFConString(), flowID, true);
            }
            else
            {
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.NotDelete"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.delfail"));
                return;
            }
            if (flag)
            {
                Refresh();

                Agency.GetFlowModelTreeView().Refresh();
            }
        }
        /// <summary>
        /// Same rule as DelModel(string), applied to SelectFlowID: the deletability check, a flag
        /// that depends on iType, and a refresh only on success.
        /// </summary>
        public void DelModel()
        {
            bool flag = false;
            if (FlowModel.CanDeletePublishModel(LoginInfo.getWFConString(), this.SelectFlowID))
            {
                if (iType == 0)
                    flag = FlowModel.DeletePublishModel(LoginInfo.getWFConString(), this.SelectFlowID, false);
                else
                    flag = FlowModel.DeletePublishModel(LoginInfo.getWFConString(), this.SelectFlowID, true);
            }
            else
            {
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.NotDelete"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.delfail"));
                return;
            }
            if (flag)
            {
                Refresh();

                Agency.GetFlowModelTreeView().Refresh();
            }
        }
        /// <summary>
        /// Runs the existence check and asks for confirmation before deleting the selected model
        /// through DelModel.
        /// </summary>
        private void menuItemDel_Click(object sender, System.EventArgs e)
        {
            //判断是否需要删除被例外
            if (!String.IsNullOrEmpty(this.SelectFlowID))
            {
                bool flg = FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), this.SelectFlowID);
                if (!flg)
                {
                    MessageBox.Show(
                        ProcessResourceManager.GetString(
                            "U8.WF.Designer.Process.All.01")
                        , ProcessResourceManager.GetString(
                            "U8.WF.Admin.adminmain.00148"
                            ));
                    Refresh();
                    return;
                }
            }
            if (MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.ConfirmDelete"), ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.confirmDeleteOrNot"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                                == DialogResult.Yes)
            {
                DelModel();
            }

        }
        //功能：取消发布
        public void CancelPublish()
        {
            // Cancels publication of the selected model, then rebuilds this list and the model
            // tree, whatever the returned flag says. With no selection nothing happens.
            bool flag = false;
            if (this.SelectFlowID != "")
            {
                flag = FlowModel.CancelPublish(LoginInfo.getWFConString(), AccountID, Year, this.SelectFlowID);
                Refresh();
                Agency.GetFlowModelTreeView().Refresh();
            }
        }



        #endregion

        private void ultraGrid1_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
        }

        /// <summary>
        /// Runs the layout of the shared diagram again on every resize. The null check is needed
        /// because Dispose can clear the static reference while this instance is still subscribed.
        /// </summary>
        private void FlowFolderList_Resize(object sender, EventArgs e)
        {
            if (graphControl1 == null)
                return;
            graphControl1.StartLayout();
        }

       
    }
}
