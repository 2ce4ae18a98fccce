/*
 * Displays workflow engine log records in a read-only grid inside a user control, with a paging
 * bar and a dialog for the process instance behind a row. Each constructor resets the paging
 * state, builds the controls, localizes the captions and then loads data. The data is either the
 * logs of one process instance, or a living or history log book from an engine log book manager,
 * which can be archived, cleared or exported first. Log book reads go through GetLogs, which takes
 * the paging fields by reference and rewrites them, and ShowLog copies the returned rows into the
 * grid's data source. The paging buttons set an action word and call GetLogs again on the same log
 * book, and double-clicking a row maps its log ID to a process instance and opens it in a modal
 * dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using UFIDA.U8.Workflow.Admin.UI;
using ResManager = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
	public partial class EngineLogList : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Public so that a hosting form can reach the grid; it is bound to ultraDataSource1, and
		/// ShowLog fills that source rather than the grid itself.
		/// </summary>
		public Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
		public System.Data.DataSet engineDataSet;
		/// <summary>
		/// Static, so every instance of this control shares one dialog field; ShowProcessInstance
		/// replaces it with a new dialog on each successful double-click.
		/// </summary>
		private static InstanceInfo _info = new InstanceInfo();
		/// <summary>
		/// Filled only by ShowHistoryLog_old, which builds a parent band of log books with one
		/// child band per book.
		/// </summary>
		private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource3;

		/// <summary>
		/// Status icons indexed by a record's mestype value in ShowLog, so GetFlowStatusBMP must
		/// run before any log is shown.
		/// </summary>
		private Bitmap[] BMPs;
		/// <summary>
		/// Log ID of the row most recently opened by a double-click; GridDoubleClick compares
		/// against it so the same row is not opened twice in a row.
		/// </summary>
		private string SelectFlowID;
		private UltraGridRow SelectGridRow;
	    private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnGo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnLast;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnPriv;
		private System.Windows.Forms.Button btnFrist;
		private System.Windows.Forms.TextBox txtTurnPage;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtPagesize;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Paging state shared with the log book: each GetLogs call receives these by reference and
		/// writes back the page size, current page, total pages and record count, which the buttons
		/// then use for their bounds checks.
		/// </summary>
		private int PageSize;
		private int CurPageNum;
		/// <summary>
		/// Target page for a "Jump" request, taken from txtTurnPage in btnGo_Click.
		/// </summary>
		private int PageNum;
		private int TotalPages;
		private int TotalRecords;
		/// <summary>
		/// ID of the first and last record on the page shown, written by ShowLog and handed back to
		/// GetLogs on the next page request.
		/// </summary>
		private int CursorBegin;
		private int CursorEnd;
		/// <summary>
		/// Only passed to and from GetLogs here; this class never reads or sets them apart from
		/// resetting them to 0.
		/// </summary>
		private int EndCursorBegin;
		private int EndCursorEnd;
		private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
		/// <summary>
		/// Paging command word sent to GetLogs: "Frist", "Back", "Next", "End" or "Jump", set by
		/// the constructors and the paging buttons.
		/// </summary>
		private string Action;
		private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Returns the process instance ID taken from the PIID cell of the last double-clicked row,
        /// or an empty string until a row has been opened.
        /// </summary>
        public string GetFlowID()
        {
            return Modelid;
        }

        /// <summary>
        /// Builds an empty view with no data source: it only sets the defaults, localizes the
        /// captions and wires F1 help, so logBook stays null and the paging buttons do nothing.
        /// </summary>
        public EngineLogList()
        {
            engineDataSet = null;

            msg = new WorkFlow.Admin.ResultInfo();
            logManger = null;

            SelectFlowID = "";
            SelectGridRow = null;
            logBook = null;
            PageSize = 50;
            CurPageNum = 1;
            TotalPages = 1;
            CursorBegin = 0;
            CursorEnd = 0;
            EndCursorBegin = 0;
            EndCursorEnd = 0;
            Modelid = string.Empty;
            // InitializeComponent has to run before DisplayLocalized and the handler wiring,
            // because both use controls it creates.
            InitializeComponent();

            DisplayLocalized();
            // The page-size box is read-only, so this value is the one btnGo_Click later parses
            // back into PageSize.
            txtPagesize.Text = PageSize.ToString();
            this.ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);
            this.btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);
            this.btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);
            this.btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);
            this.btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);
            this.btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);
            this.txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
        }

        private string Modelid;
		
        /// <summary>
        /// Every KeyUp handler below does the same thing: F1 on any paging control or on the grid
        /// opens help with the same topic argument, and all other keys are ignored.
        /// </summary>
        private void txtTurnPage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void btnFrist_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void btnPriv_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void btnNext_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void btnLast_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void btnGo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        private void ultraGrid1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                Agency.ShowHelp("0");
        }

        /// <summary>
        /// Shows the log records of one process instance, loaded once by a static call on the log
        /// book type with the workflow connection string. No log book is kept, so the paging bar is
        /// hidden further down.
        /// </summary>
        public EngineLogList(string PIID)
        {
            engineDataSet = null;
            
            msg = new WorkFlow.Admin.ResultInfo();
            logManger = null;

            SelectFlowID = "";
            SelectGridRow = null;
            logBook = null;
            PageSize = 50;
            CurPageNum = 1;
            TotalPages = 1;
            CursorBegin = 0;
            CursorEnd = 0;
            EndCursorBegin = 0;
            EndCursorEnd = 0;
            Modelid = string.Empty;
            InitializeComponent();
            DisplayLocalized();

            ultraGrid1.InitializeLayout +=
                new InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);

            // The icons must be loaded before ShowLog, which turns each record's mestype into one
            // of these bitmaps.
            BMPs = GetFlowStatusBMP();
            ShowLog(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstanceLogs(ref msg, LoginInfo.getWFConString(), PIID));

            ultraGrid1.DoubleClickRow +=
                new DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);

            this.ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
            // Hidden because logBook stays null in this view, so every paging handler would return
            // without doing anything.
            panel1.Visible = false;

            this.ultraGrid1.KeyUp+=new KeyEventHandler(ultraGrid1_KeyUp);
            this.btnGo.KeyUp+=new KeyEventHandler(btnGo_KeyUp);
            this.btnLast.KeyUp+=new KeyEventHandler(btnLast_KeyUp);
            this.btnNext.KeyUp+=new KeyEventHandler(btnNext_KeyUp);
            this.btnPriv.KeyUp+=new KeyEventHandler(btnPriv_KeyUp);
            this.btnFrist.KeyUp+=new KeyEventHandler(btnFrist_KeyUp);
            this.txtTurnPage.KeyUp+=new KeyEventHandler(txtTurnPage_KeyUp);
        }

        /// <summary>
        /// Opens the engine's living or history log book and shows its first page, exporting the
        /// book to an XML file first when filename is not blank. type chooses between
        /// EngineLogType.Living and EngineLogType.History; bookID is only used for a history book.
        /// </summary>
        public EngineLogList(string EngineName,string bookID,int type,string filename)
		{
			engineDataSet = null;

			msg = new WorkFlow.Admin.ResultInfo();
			logManger = null;

			SelectFlowID = "";
			SelectGridRow = null;
			logBook = null;
            PageSize = 50;
            CurPageNum = 1;
            TotalPages = 1;
            CursorBegin = 0;
            CursorEnd = 0;
            EndCursorBegin = 0;
            EndCursorEnd = 0;
            Modelid = string.Empty;
			InitializeComponent();
            DisplayLocalized();
            txtPagesize.Text = PageSize.ToString();
            ultraGrid1.InitializeLayout +=
				new InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
		
			// Starts on the first page; GetLogs reads this word together with the reset cursors.
			Action = "Frist";
			BMPs = GetFlowStatusBMP();
            // The manager is created before ShowLivingLog or ShowHistoryLog, which both read
            // logBook through it.
            logManger = new UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBookManager(LoginInfo.getWFConString(), EngineName);
			if(type == EngineLogType.Living)
			{
                ShowLivingLog(EngineLogAction.Show, filename);
			}
			if(type == EngineLogType.History)
			{
                ShowHistoryLog(bookID, EngineLogAction.Show, filename);
			}

            // This constructor subscribes both DoubleClickCell and DoubleClick, so one
            // double-click can reach GridDoubleClick twice; the SelectFlowID check there turns the
            // second call into a no-op.
            ultraGrid1.DoubleClickCell +=
                new DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);

            ultraGrid1.DoubleClickRow +=
                new DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);

            this.ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);

            this.ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);
            this.btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);
            this.btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);
            this.btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);
            this.btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);
            this.btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);
            this.txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);

		}

        /// <summary>
        /// Replaces the designer captions with resource strings. Columns are looked up by key, so
        /// any key used here must match a column defined in InitializeComponent.
        /// </summary>
        private void DisplayLocalized()
        {
            this.btnGo.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00238");//转到
            // The page label gets placeholder values here; ShowLog overwrites it with the real
            // current and total page numbers after each load.
            this.label1.Text = string.Format(ResManager.GetString("U8.WF.Admin.engineloglist.00239"),"x","y");//第x/y页
            this.label2.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00240");//页大小
            this.label3.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00241");//转到页

            this.btnFrist.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00242");//首页
            this.btnPriv.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00243");//上一页
            this.btnNext.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00244");//下一页
            this.btnLast.Text = ResManager.GetString("U8.WF.Admin.engineloglist.00245");//末页
            
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["Createdate"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00222");//日期
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["PIID"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00233");//流程实例号
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["logfrompc"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00224");//数据来源
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["mestype"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00225");//消息类别
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["mesinfo"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00226");//消息

            this.ultraGrid1.DisplayLayout.Bands[0].Columns["ErrType"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.ErrType");//错误类型
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["ErrMsg"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.ErrMsg");//消息内容
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["StackTrace"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.StackTrace");//堆栈内容
            this.ultraGrid1.DisplayLayout.Bands[0].Columns["PDName"].Header.Caption = ResManager.GetString("U8.WF.Admin.flowfolderlist.00279");//流程名称      
        }

        /// <summary>
        /// Same as the filename constructor, but the caller picks the log action:
        /// EngineLogAction.KeepInArchive, Clear or Show. No export takes place, because an empty
        /// filename is passed on.
        /// </summary>
        public EngineLogList(string EngineName, string bookID, int type, int action)
        {
            engineDataSet = null;

            msg = new WorkFlow.Admin.ResultInfo();
            logManger = null;

            SelectFlowID = "";
            SelectGridRow = null;
            logBook = null;
            PageSize = 50;
            CurPageNum = 1;
            TotalPages = 1;
            CursorBegin = 0;
            CursorEnd = 0;
            EndCursorBegin = 0;
            EndCursorEnd = 0;
            Modelid = string.Empty;
            InitializeComponent();
            DisplayLocalized();
            txtPagesize.Text = PageSize.ToString();
            ultraGrid1.InitializeLayout +=
                new InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);

            Action = "Frist";
            BMPs = GetFlowStatusBMP();
            logManger = new UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBookManager(LoginInfo.getWFConString(), EngineName);
            if (type == EngineLogType.Living)
            {
                ShowLivingLog(action, "");
            }
            if (type == EngineLogType.History)
            {
                ShowHistoryLog(bookID, action, "");
            }

            ultraGrid1.DoubleClickRow +=
                new DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);

            this.ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);

            this.ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);
            this.btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);
            this.btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);
            this.btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);
            this.btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);
            this.btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);
            this.txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
        }
		/// <summary>
		/// Loads the status icons from embedded resources: index 0 is the resource named notice.bmp
		/// and index 1 the one named Error.bmp, which matches mestype values 0 and 1 in ShowLog.
		/// </summary>
		private Bitmap[] GetFlowStatusBMP()
		{
			Bitmap[] bmps = new Bitmap[3];
            Bitmap bit1 = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.notice.bmp");
            Bitmap bit2 = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.Error.bmp");
			bmps[0] = bit1;
			bmps[1] = bit2;
		
			return bmps;
		}
        /// <summary>
        /// Loads the current living log book and shows one page of it. The steps run in a fixed
        /// order: archive, then fetch the living book, then clear, then export, then read. An
        /// archive therefore happens before the fresh book is fetched, and a cleared book is
        /// exported and displayed empty.
        /// </summary>
        private void ShowLivingLog(int action, String filename)
        {
            logBook = null;
            if (action == EngineLogAction.KeepInArchive)
            {
                msg = logManger.KeepInArchives();
            }
            logBook = logManger.GetLivingLogBook();
            if (action == EngineLogAction.Clear)
            {
                logBook.ClearLogs();
            }
            // filename must not be null, since Trim is called on it; the constructor without a
            // filename passes an empty string to skip the export.
            if (filename.Trim() != "")
            {
                msg = logBook.ExportLogRecords(filename, UFIDA.U8.WorkFlow.Admin.Engine.LogBookExportType.XmlFile);
            }
            
            // GetLogs uses the current Action and cursors to pick the page and writes back all the
            // paging fields; ShowLog then reads CurPageNum and TotalPages from them for the label.
            ShowLog(logBook.GetLogs(ref msg,ref PageSize,ref CurPageNum,ref PageNum,
                                    ref TotalPages,ref TotalRecords,ref CursorBegin,
                                    ref CursorEnd,ref EndCursorBegin,ref EndCursorEnd,ref Action));
          
            return;
        }
		/// <summary>
		/// Copies the first table of logData into ultraDataSource1, one data row per record. It
		/// also records the IDs of the first and last record in CursorBegin and CursorEnd for the
		/// next page request. Any exception is only written to debug output, so a partly filled
		/// grid can remain.
		/// </summary>
		private void ShowLog(DataSet logData)
		{
            try
            {
                ultraDataSource1.ReadOnly=true;
                Infragistics.Win.UltraWinDataSource.UltraDataBand band1 
                    = ultraDataSource1.Band;
                band1.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
                band1.AllowDelete= Infragistics.Win.DefaultableBoolean.False;
                band1.ReadOnly= Infragistics.Win.DefaultableBoolean.True ;
                // Forces at least one row so that Rows[0] exists and its ParentCollection can be
                // taken; when logData has no tables, that single blank row is what the grid shows.
                ultraDataSource1.Rows.SetCount(1);
                Infragistics.Win.UltraWinDataSource.UltraDataRow row1
                    = ultraDataSource1.Rows[0];
                Infragistics.Win.UltraWinDataSource.UltraDataRowsCollection rows1
                    = row1.ParentCollection;

                if (logData.Tables.Count> 0)
                {
                    DataTable logtable = logData.Tables[0];
                    // Resizes the collection to the record count, so rows left over from the
                    // previous page are dropped before the new values are written.
                    rows1.SetCount(logtable.Rows.Count);
                    int t = 0;
                    foreach (DataRow row in logtable.Rows)
                    {
                        // The first record's ID becomes CursorBegin; for example, a page with IDs
                        // 120 to 171 stores 120 here and, on the last pass, 171 in CursorEnd.
                        if (t == 0) CursorBegin = Convert.ToInt32(row["ID"]);
                        // CreateTime is cast straight to DateTime, so a DBNull value throws and
                        // ends the load through the catch below.
                        rows1[t]["Createdate"] = ConvertDateTimeToString((DateTime)row["CreateTime"]);
                        rows1[t]["PIID"] = row["PIID"].ToString();
                        rows1[t]["PDName"] = row["PDName"].ToString();
                        rows1[t]["logfrompc"] = row["logfrompc"].ToString();
                        // mestype selects an icon by position in BMPs, so the column holds a
                        // bitmap rather than the number; that matches the Bitmap type given to
                        // this data column.
                        rows1[t]["mestype"] = BMPs[Convert.ToInt32(row["mestype"])];
                        rows1[t]["mesinfo"] = row["mesinfo"];

                        rows1[t]["ErrType"] = row["ErrType"];
                        rows1[t]["ErrMsg"] = row["ErrMsg"];
                        rows1[t]["StackTrace"] = row["StackTrace"];

                        // The record ID is kept in the row's Tag; GridDoubleClick reads it back to
                        // find the process instance.
                        rows1[t].Tag = row["ID"];
                        t++;
                        // t was already incremented, so it equals the row count only on the last
                        // record, whose ID becomes CursorEnd.
                        if (t == logtable.Rows.Count) CursorEnd = Convert.ToInt32(row["ID"]);
                    }
                }

                txtTurnPage.Text = CurPageNum.ToString();
                label1.Text = string.Format(ResManager.GetString("U8.WF.Admin.engineloglist.00239"), CurPageNum.ToString(), TotalPages.ToString()); 
            }
            catch (Exception ex)
            {
                AuditLogList.OutputDebugStringSendMailAdmin(" ShowLog " + ex.Message.ToString());
            }
		}
		/// <summary>
		/// Formats a time as year-month-day hour:minute:second.millisecond with zero padding. For
		/// example, month 3, day 9, hour 8, minute 5, second 0 and 7 milliseconds give "-03-09
		/// 08:05:00.007". The year is not padded.
		/// </summary>
		private string ConvertDateTimeToString(DateTime stime)
		{
			string year = stime.Year.ToString();
			string month = stime.Month.ToString();
			if (month.Length == 1)
			{
				month = "0"+month;
			}
			string day = stime.Day.ToString();
			if (day.Length == 1)
			{
				day = "0" + day;
			}
			string hour = stime.Hour.ToString();
			if (hour.Length == 1)
			{
				hour = "0" + hour;
			}
			string minute = stime.Minute.ToString();
			if (minute.Length == 1)
			{
				minute = "0" + minute;
			}
			string second = stime.Second.ToString();
			if (second.Length == 1)
			{
				second = "0" + second;
			}
			// Milliseconds are padded to three digits: 7 becomes "007", 45 becomes "045", and 450
			// stays as it is.
			string milliSec = stime.Millisecond.ToString();
			if (milliSec.Length == 1)
			{
				milliSec = "00" + milliSec;
			}
				
			else if (milliSec.Length == 2)
			{
				milliSec = "0" + milliSec;
			}

            return year + "-" + month + "-" + day + " "
                + hour + ":" + minute + ":" + second + "." + milliSec;

		}
        /// <summary>
        /// Opens the history log book with the given ID and shows one page of it. An empty or null
        /// ID returns early with logBook left null, so the paging buttons then do nothing and the
        /// grid keeps its earlier contents. Clearing happens before the export and the read, as in
        /// ShowLivingLog.
        /// </summary>
        private void ShowHistoryLog(String BookID, int action, String filename)
        {
            logBook = null;
            if (BookID == null || BookID == "") return;
            logBook = logManger.GetHistoryLogBook(BookID,ref msg);
            if (action == EngineLogAction.Clear)
            {
                logBook.ClearLogs();
            }
            if (filename.Trim() != "")
            {
                msg = logBook.ExportLogRecords(filename, UFIDA.U8.WorkFlow.Admin.Engine.LogBookExportType.XmlFile);
            }
            ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                 ref TotalPages, ref TotalRecords, ref CursorBegin,
                                 ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            return;
        }
		/// <summary>
		/// Builds a two-level view in ultraDataSource3: one parent row per history log book,
		/// showing server, keeping user, book name and save time, with a child band named
		/// "ChildBand" plus the book's index that holds its records. With the Clear action every
		/// history book is cleared first, and a non-blank filename exports each book in turn to the
		/// same file.
		/// </summary>
		private void ShowHistoryLog_old(int action,String filename)
		{
            ArrayList logBooksID = null;

            if (action == EngineLogAction.Clear)
            {
                logBooksID = logManger.GetHistoryLogBooksIDList(ref msg);
                if (logBooksID.Count > 0)
                {
                    for (int k = 0; k < logBooksID.Count; k++)
                    {
                        UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook bufferLogBook = (UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook)logBooksID[k];
                        bufferLogBook.ClearLogs();
                    }
                }
            }

			Infragistics.Win.UltraWinDataSource.UltraDataBand band3 = ultraDataSource3.Band;
			// The parent columns are rebuilt from scratch on each call, so repeated calls do not
			// add duplicate columns.
			band3.Columns.Clear();
            band3.Columns.Add("服务器", typeof(string));
			band3.Columns.Add("用户", typeof (string));
			band3.Columns.Add("来源", typeof (string));
            band3.Columns.Add("时间", typeof(string));

            ArrayList idHistoryLog = logManger.GetHistoryLogBooksIDList(ref msg);

			if (idHistoryLog.Count > 0)
			{
				// One parent row per log book; the row at index i and the child band named with i
				// belong to the same book.
				this.ultraDataSource3.Rows.SetCount(idHistoryLog.Count);
				int k = 0;
				for (int i = 0; i < idHistoryLog.Count; i++)
				{
                    UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook bufferLogBook
                    = (UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook)idHistoryLog[i];

                    if (filename.Trim() != "")
                    {
                        msg = bufferLogBook.ExportLogRecords(filename, UFIDA.U8.WorkFlow.Admin.Engine.LogBookExportType.XmlFile);
                    }

					DataSet dataForband = bufferLogBook.GetLogs(ref msg);

					this.ultraDataSource3.ReadOnly=true;
					Infragistics.Win.UltraWinDataSource.UltraDataBand acBand 
						= this.ultraDataSource3.Band.ChildBands.Add("ChildBand" + i.ToString());

					Infragistics.Win.UltraWinDataSource.UltraDataBand parentBand1 
						= acBand.ParentBand;
					parentBand1.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
					parentBand1.AllowDelete= Infragistics.Win.DefaultableBoolean.False;
					parentBand1.ReadOnly= Infragistics.Win.DefaultableBoolean.True ;
					Infragistics.Win.UltraWinDataSource.UltraDataRow parentRow2
						= this.ultraDataSource3.Rows[i];
                    parentRow2["服务器"] = bufferLogBook.EngineServerName;
					parentRow2["用户"] = bufferLogBook.KeepUser;
					parentRow2["来源"] = bufferLogBook.LogBookName;				
					parentRow2["时间"] = bufferLogBook.SaveTime;

					acBand.Columns.Add("日期", typeof (string));
                    acBand.Columns.Add("时间", typeof(string));

					acBand.Columns.Add("数据来源", typeof (string));
					acBand.Columns.Add("消息类别", typeof (int));
					acBand.Columns.Add("消息", typeof (string));
			
					acBand.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
					acBand.AllowDelete= Infragistics.Win.DefaultableBoolean.False;
					acBand.ReadOnly= Infragistics.Win.DefaultableBoolean.True ;

					Infragistics.Win.UltraWinDataSource.UltraDataRow rowf =
						this.ultraDataSource3.Rows[i];

					Infragistics.Win.UltraWinDataSource.UltraDataRowsCollection childrenRows =
						rowf.GetChildRows("ChildBand" + i.ToString());

					DataTable tableForHLog = dataForband.Tables[0];
					childrenRows.SetCount(tableForHLog.Rows.Count);
					int j = 0;

					foreach (DataRow rowhl in tableForHLog.Rows)
					{
						childrenRows[j]["日期"] = rowhl["Createdate"];
                        childrenRows[j]["时间"] = rowhl["createtime"];
					    childrenRows[j]["数据来源"] = rowhl["logfrompc"];
						childrenRows[j]["消息类别"] = rowhl["mestype"];
						childrenRows[j]["消息"] = rowhl["mesinfo"];
					
						j ++;
			
					}
					k++;
				}
			}

		}
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only components created through the designer container are disposed here.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Createdate", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PIID");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PDName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("logfrompc");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("mestype");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("mesinfo");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ErrType");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ErrMsg");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("StackTrace");
            Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Createdate");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("PIID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("PDName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("logfrompc");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("mestype");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("mesinfo");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ErrType");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ErrMsg");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn9 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("StackTrace");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn10 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Createdate");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn11 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("PIID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn12 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("logfrompc");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn13 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("mestype");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn14 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("mesinfo");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn15 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ErrType");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn16 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ErrMsg");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn17 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("StackTrace");
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.ultraDataSource3 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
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
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource3)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.DataSource = this.ultraDataSource1;
            appearance1.BackColor = System.Drawing.Color.White;
            this.ultraGrid1.DisplayLayout.Appearance = appearance1;
            this.ultraGrid1.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridBand1.CardSettings.ShowCaption = false;
            ultraGridColumn1.Header.Caption = "日期";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 85;
            ultraGridColumn2.Header.Caption = "流程实例号";
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Width = 78;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Width = 89;
            ultraGridColumn4.Header.Caption = "数据来源";
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Hidden = true;
            ultraGridColumn5.Header.Caption = "消息类别";
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.Width = 48;
            ultraGridColumn6.Header.Caption = "消息";
            ultraGridColumn6.Header.VisiblePosition = 5;
            ultraGridColumn6.Width = 118;
            ultraGridColumn7.Header.Caption = "错误类型";
            ultraGridColumn7.Header.VisiblePosition = 6;
            ultraGridColumn7.Width = 103;
            ultraGridColumn8.Header.Caption = "消息内容";
            ultraGridColumn8.Header.VisiblePosition = 7;
            ultraGridColumn8.Width = 92;
            ultraGridColumn9.Header.Caption = "堆栈内容";
            ultraGridColumn9.Header.VisiblePosition = 8;
            ultraGridColumn9.Width = 104;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8,
            ultraGridColumn9});
            ultraGridBand1.GroupHeadersVisible = false;
            this.ultraGrid1.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGrid1.DisplayLayout.EmptyRowSettings.Style = Infragistics.Win.UltraWinGrid.EmptyRowStyle.HideRowSelector;
            this.ultraGrid1.DisplayLayout.GroupByBox.Hidden = true;
            this.ultraGrid1.DisplayLayout.GroupByBox.Prompt = " ";
            this.ultraGrid1.DisplayLayout.GroupByBox.ShowBandLabels = Infragistics.Win.UltraWinGrid.ShowBandLabels.None;
            this.ultraGrid1.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGrid1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            scrollBarLook1.ScrollBarArrowStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarArrowStyle.System;
            this.ultraGrid1.DisplayLayout.ScrollBarLook = scrollBarLook1;
            this.ultraGrid1.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGrid1.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGrid1.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(754, 468);
            this.ultraGrid1.TabIndex = 0;
            this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
            // 
            // ultraDataSource1
            // 
            ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7,
            ultraDataColumn8,
            ultraDataColumn9});
            ultraDataColumn5.DataType = typeof(System.Drawing.Bitmap);
            // 
            // ultraDataSource3
            // 
            ultraDataSource3.Band.Columns.AddRange(new object[] {
            ultraDataColumn10,
            ultraDataColumn11,
            ultraDataColumn12,
            ultraDataColumn13,
            ultraDataColumn14,
            ultraDataColumn15,
            ultraDataColumn16,
            ultraDataColumn17});
            ultraDataColumn13.DataType = typeof(System.Drawing.Bitmap);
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
            this.panel1.Location = new System.Drawing.Point(0, 468);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(754, 28);
            this.panel1.TabIndex = 1;
            // 
            // btnLast
            // 
            this.btnLast.Location = new System.Drawing.Point(606, 3);
            this.btnLast.Name = "btnLast";
            this.btnLast.Size = new System.Drawing.Size(75, 23);
            this.btnLast.TabIndex = 9;
            this.btnLast.Text = "末页";
            this.btnLast.UseVisualStyleBackColor = true;
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(525, 4);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "下一页";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPriv
            // 
            this.btnPriv.Location = new System.Drawing.Point(444, 3);
            this.btnPriv.Name = "btnPriv";
            this.btnPriv.Size = new System.Drawing.Size(75, 23);
            this.btnPriv.TabIndex = 7;
            this.btnPriv.Text = "上一页";
            this.btnPriv.UseVisualStyleBackColor = true;
            this.btnPriv.Click += new System.EventHandler(this.btnPriv_Click);
            // 
            // btnFrist
            // 
            this.btnFrist.Location = new System.Drawing.Point(363, 3);
            this.btnFrist.Name = "btnFrist";
            this.btnFrist.Size = new System.Drawing.Size(75, 23);
            this.btnFrist.TabIndex = 6;
            this.btnFrist.Text = "首页";
            this.btnFrist.UseVisualStyleBackColor = true;
            this.btnFrist.Click += new System.EventHandler(this.btnFrist_Click);
            // 
            // txtTurnPage
            // 
            this.txtTurnPage.Location = new System.Drawing.Point(236, 5);
            this.txtTurnPage.Name = "txtTurnPage";
            this.txtTurnPage.Size = new System.Drawing.Size(40, 21);
            this.txtTurnPage.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(189, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "转到页";
            // 
            // txtPagesize
            // 
            this.txtPagesize.Location = new System.Drawing.Point(138, 6);
            this.txtPagesize.Name = "txtPagesize";
            this.txtPagesize.ReadOnly = true;
            this.txtPagesize.Size = new System.Drawing.Size(40, 21);
            this.txtPagesize.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(91, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "页大小";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "第x/x页";
            // 
            // btnGo
            // 
            this.btnGo.Location = new System.Drawing.Point(282, 3);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(75, 23);
            this.btnGo.TabIndex = 0;
            this.btnGo.Text = "确定";
            this.btnGo.UseVisualStyleBackColor = true;
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // panel2
            // 
            this.panel2.AutoScroll = true;
            this.panel2.Controls.Add(this.ultraGrid1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(754, 468);
            this.panel2.TabIndex = 2;
            // 
            // EngineLogList
            // 
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "EngineLogList";
            this.Size = new System.Drawing.Size(754, 496);
            this.Load += new System.EventHandler(this.EngineLogList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource3)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Runs when the grid builds its layout: it hides empty filler rows, sets the column
		/// captions from resources again, and makes the logfrompc column visible even though the
		/// designer marks it hidden.
		/// </summary>
		private void ultraGrid1_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{        
            e.Layout.EmptyRowSettings.ShowEmptyRows = false;
            e.Layout.Bands[0].Columns["Createdate"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00222");//日期
            e.Layout.Bands[0].Columns["PIID"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00233");//流程实例号
            e.Layout.Bands[0].Columns["logfrompc"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00224");//数据来源
            e.Layout.Bands[0].Columns["mestype"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00225");//消息类别
            e.Layout.Bands[0].Columns["mesinfo"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.00226");//消息

            e.Layout.Bands[0].Columns["ErrType"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.ErrType");//错误类型
            e.Layout.Bands[0].Columns["ErrMsg"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.ErrMsg");//消息内容
            e.Layout.Bands[0].Columns["StackTrace"].Header.Caption = ResManager.GetString("U8.WF.Admin.engineloglist.StackTrace");//堆栈内容
            e.Layout.Bands[0].Columns["PDName"].Header.Caption = ResManager.GetString("U8.WF.Admin.flowfolderlist.00279");//流程名称      

            e.Layout.Bands[0].Columns["logfrompc"].Hidden = false;
            
		}

		private void ultraGrid1_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
		{			
		}

		/// <summary>
		/// Double-clicking a cell and double-clicking the grid both lead to GridDoubleClick.
		/// </summary>
		private void ultraGrid1_DoubleClickCell(object sender, Infragistics.Win.UltraWinGrid.DoubleClickCellEventArgs e)
		{
			this.GridDoubleClick (sender as UltraGrid);
		}

        private void ultraGrid1_DoubleClick(object sender, EventArgs e)
        {
            this.GridDoubleClick(sender as UltraGrid);
        }

		/// <summary>
		/// Finds the row under the element the mouse last entered, walking up to its row element
		/// when a cell or child was hit. It ignores the click when no row is found or when the
		/// mouse is over an adjustable element. Otherwise it selects the row, takes the log ID from
		/// the row's Tag and opens the matching process instance. Any error is passed to
		/// FlowAdminException.LogException.
		/// </summary>
		private void GridDoubleClick(UltraGrid grid )
		{
			// The toolbar is updated before any check, so this call happens even when the click
			// then turns out not to be on a row.
			Agency.ToolBarVisible( BarKey.ShowProcessInstance );
			try
			{
				UIElement element = grid.DisplayLayout.UIElement.LastElementEntered;

				if(element == null) return;

				RowUIElement clickedRowElement;

				if( element is RowUIElement )
					clickedRowElement = (RowUIElement) element;
				else
				{
					clickedRowElement = (RowUIElement)element.GetAncestor ( typeof(RowUIElement) );
				}

				if(clickedRowElement == null) return;

				// Row exists, get its context and cast it as a row object

				UltraGridRow clickedRow = 
					( UltraGridRow )clickedRowElement.GetContext( typeof( UltraGridRow ) );

				if(clickedRow == null) return;

				// A non-null result means the pointer is on something adjustable rather than on
				// the row body, so the double-click is ignored.
				UIElement anyChildElement = element.AdjustableElementFromPoint( 
					System.Windows.Forms.Control.MousePosition);
				
				if(anyChildElement != null)
					return;

				clickedRow.Selected = true;
				string strID = "";
                try
                {
                    // The Tag was set to the record ID in ShowLog; a row without one makes
                    // ToString throw, and that case only writes the message to the console and
                    // returns.
                    strID = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)clickedRow.ListObject).Tag.ToString();
                }
                catch (Exception aee)
                {
                    Console.WriteLine(aee.Message);
                    return;
                }
				// Double-clicking the row that was opened last does nothing, so the duplicate
				// DoubleClick and DoubleClickCell events do not open the dialog twice.
				if(SelectFlowID == strID)
				{
					return;
				}
				
				SelectFlowID = strID;
                // Modelid keeps the row's process instance ID for GetFlowID; it is only updated
                // when the PIID cell has a value.
                if (clickedRow.Cells["PIID"].OriginalValue != null)
                    Modelid = clickedRow.Cells["PIID"].OriginalValue.ToString();
				ShowProcessInstance(SelectFlowID);
			}
			catch (Exception ee)
			{
				FlowAdminException.LogException(ee);
			}
		}
		/// <summary>
		/// Turns a log record ID into a process instance and shows it in a modal, topmost dialog.
		/// It returns silently when the ID is empty, when no PIID is found for it, or when the
		/// account, year or model read for that PIID is empty.
		/// </summary>
		public void ShowProcessInstance(String strID)
		{
            if (strID == null || strID == "") return;         
            string PIID = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetPIIDFromID(LoginInfo.getWFConString(),strID);
            if (PIID == null || PIID == "") return;

            //引擎内部日志--取出流程状态  
            string accountID = "";
            string year = "";
            string modelID = "";
            FlowInstance.ReadInstanceInfo(LoginInfo.getWFConString(), PIID, ref accountID, ref year, ref modelID);
			
           if(accountID == "" || year == "" || modelID == "")
			{
				return ;
			}

			// The dialog is built from the account, year and PIID; modelID is only used for the
			// emptiness check above.
			_info  = new InstanceInfo(accountID, year,PIID);
			_info.TopMost = true;

		    _info.ShowDialog();
		}

        /// <summary>
        /// Jumps to the page typed in txtTurnPage. Text that is not a number, or a page outside 1
        /// to TotalPages, is ignored; for example, with 4 pages an entry of 5 or 0 does nothing.
        /// </summary>
        private void btnGo_Click(object sender, EventArgs e)
        {
            // txtPagesize is read-only and filled from PageSize by the constructors, so this parse
            // normally gives back the same size.
            PageSize = Convert.ToInt32 (txtPagesize.Text);
            try
            {
                PageNum = Convert.ToInt32(txtTurnPage.Text);
            }
            catch (Exception ea)
            {
                Console.WriteLine(ea.Message);
                return;
            }
            if (PageNum < 1) return;
            if (PageNum > TotalPages) return;
            if (logBook != null)
            {
                Action = "Jump";
                // GetLogs takes PageNum for the "Jump" action and writes back CurPageNum, which
                // ShowLog then puts into the page box and label.
                ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                     ref TotalPages, ref TotalRecords, ref CursorBegin,
                                     ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            }
        }

        /// <summary>
        /// Does nothing on page 1; otherwise it asks the log book for the first page.
        /// </summary>
        private void btnFrist_Click(object sender, EventArgs e)
        {
            if (CurPageNum <= 1) return;
            if (logBook != null)
            {
                Action = "Frist";
                ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                     ref TotalPages, ref TotalRecords, ref CursorBegin,
                                     ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            }
        }

        /// <summary>
        /// Does nothing on page 1; otherwise it asks for the page before the current one, based on
        /// the stored cursors.
        /// </summary>
        private void btnPriv_Click(object sender, EventArgs e)
        {
            if (CurPageNum <= 1) return;
            if (logBook != null)
            {
                Action = "Back";
                ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                     ref TotalPages, ref TotalRecords, ref CursorBegin,
                                     ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            }
        }

        /// <summary>
        /// Does nothing when the current page is the last one; otherwise it asks for the page after
        /// the current one.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (CurPageNum  == TotalPages) return;
            if (logBook != null)
            {
                Action = "Next";
                ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                     ref TotalPages, ref TotalRecords, ref CursorBegin,
                                     ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            }
        }

        /// <summary>
        /// Does nothing when already on the last page; otherwise it asks the log book for the final
        /// page.
        /// </summary>
        private void btnLast_Click(object sender, EventArgs e)
        {
            if (CurPageNum  == TotalPages) return;
            if (logBook != null)
            {
                Action = "End";
                ShowLog(logBook.GetLogs(ref msg, ref PageSize, ref CurPageNum, ref PageNum,
                                     ref TotalPages, ref TotalRecords, ref CursorBegin,
                                     ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action));
            }
        }

        /// <summary>
        /// Wired to the control's Load event by the designer; loading itself is done in the
        /// constructors.
        /// </summary>
        private void EngineLogList_Load(object sender, EventArgs e)
        {

        }
	}
}
