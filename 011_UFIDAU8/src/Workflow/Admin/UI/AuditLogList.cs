/*
 * Windows Forms user control that shows mail-send log records in an Infragistics grid and lets an
 * administrator resend, edit, delete and purge them. It also holds static housekeeping routines
 * that a timed job can run without any grid. Records come from a log book obtained through
 * EngineLogBookManager, whose GetLogs call rewrites the paging fields by reference. ShowLog then
 * copies each DataRow into ultraDataSource1, keeping the record ID in the row Tag and a status
 * bitmap taken from BMPs. Resend paths read rows by cell position, fill sender settings from the
 * static SMTP fields that GetMailSetup loads through ufmail8.dll, try System.Net.Mail first and
 * ufmail8 second, and then count or move the record in the local SQLite tables. Cleanup rules come
 * from SendMailConfig and an XML file under the install root, and the DEBUG symbol defined here
 * keeps the Debug.WriteLine calls compiled in, where the MailDebug registry value then gates them
 * at run time.
 */
#define DEBUG
namespace UFIDA.U8.Workflow.Admin.UI
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Infragistics.Win.UltraWinGrid;
	using UFIDA.U8.WorkFlow.Admin;
	using UFIDA.U8.WorkFlow.Admin.Engine;
	using Infragistics.Win.UltraWinDataSource;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Net.Mail;
	using System.Net;
	using System.Runtime.InteropServices;
	using Microsoft.Win32;
	using System.Security.Cryptography.X509Certificates;
	using System.Net.Security;
	using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager;

	/// <summary>
	/// <para type="description">
	/// 审核日志列表
	/// </para>
	/// </summary>
	public partial class AuditLogList : System.Windows.Forms.UserControl
	{
		#region log4net
		/// <summary>
		/// Shared log4net logger. Only the XML readers and the time-window check use it, and only
		/// for debug-level messages about read or parse failures.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AuditLogList));
		#endregion

		#region 成员变量
		/// <summary>
		/// Grid bound to ultraDataSource1. The resend and delete methods read its row cells by
		/// position: cell 1 is the selection check box and cells 2 to 17 are the mail fields. The
		/// column order here and in InitializeComponent must therefore stay in step with those
		/// indices.
		/// </summary>
		public ExtendedUltraGrid ultraGrid1;
		/// <summary>
		/// <para type="description">
		/// 用于显示审核日志的数据集
		/// </para>
		/// </summary>
		public DataSet engineDataSet;
		/// <summary>
		/// Second data source, which only ShowHistoryLog_old fills: one parent row per history
		/// book, and a child band per book holding that book's records.
		/// </summary>
		private UltraDataSource ultraDataSource3;
		/// <summary>
		/// Initial sort for the SendMailDateTime column, handed to that column's constructor in
		/// InitializeComponent. Zero-padded timestamp text sorts descending in the same order as
		/// the times themselves.
		/// </summary>
		public Infragistics.Win.UltraWinGrid.SortIndicator m_defaultSort = Infragistics.Win.UltraWinGrid.SortIndicator.Descending;
		/// <summary>
		/// Status icons from GetFlowStatusBMP: index 0 is success and index 1 is error. ShowLog
		/// stores these exact instances in the TaskState cells, and other methods tell success from
		/// failure by reference comparison with BMPs[0]. The array must therefore not be rebuilt
		/// while rows are on screen.
		/// </summary>
		private System.Drawing.Bitmap[] BMPs;
		/// <summary>
		/// Record ID of the row last opened by double-click. GridDoubleClick ignores a double-click
		/// on the same ID until another row has been opened.
		/// </summary>
		private string SelectFlowID = "";
		private UltraGridRow SelectGridRow;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Paging state shared with the log book. These fields go by reference into every GetLogs
		/// call, which may rewrite them, and ShowLog then reads CurPageNum and TotalPages for the
		/// pager label. PageSize starts at 50 rows.
		/// </summary>
		private int PageSize = 50;
		private int CurPageNum = 1;
		/// <summary>
		/// Target page typed into txtTurnPage. Only btnGo_Click reads it, and it must lie in
		/// 1..TotalPages before a Jump request is sent.
		/// </summary>
		private int PageNum;
		private int TotalPages = 1;
		private int TotalRecords;
		/// <summary>
		/// ShowLog sets these to the IDs of the first and last rows of the page on screen. They are
		/// handed back to GetLogs on the next page request.
		/// </summary>
		private int CursorBegin = 0;
		private int CursorEnd = 0;
		private int EndCursorBegin = 0;
		private int EndCursorEnd = 0;
		private UltraDataSource ultraDataSource1;
		/// <summary>
		/// Paging verb passed to GetLogs. The constructors start with Frist, and the pager handlers
		/// set Jump, Frist, Back, Next or End just before each call.
		/// </summary>
		private string Action;
		private System.Windows.Forms.Panel panel2;
		private string engineName = string.Empty;
		/// <summary>
		/// Cache flag for the static SMTP settings, set from the native bSetup field. ReSendMails
		/// and ReSetResendMailSelect clear it for every row, and SendMailItemByItems clears it once
		/// per batch, so the settings are reread before sending.
		/// </summary>
		private static bool bIsSetup = false;
		/// <summary>
		/// Last MailDebug registry value read by OutputDebugStringSendMailAdmin, refreshed on every
		/// call to it.
		/// </summary>
		private static string m_DebugOutPrint = "0";
		#endregion

		/// <summary>
		/// ufmail8.dll entry points, which SendMailByUfmail8 calls in a fixed order: IniSend, then
		/// AddFile for each attachment, then SendMail, then CloseSend. A call counts as successful
		/// only when it returns 1, and string arguments are marshalled as UTF-16 (LPWStr).
		/// </summary>
		[DllImport("ufmail8.dll", EntryPoint = "IniSend")]
		public static extern int IniSend();
		// 添加附件文件
		[DllImport("ufmail8.dll", EntryPoint = "AddFile")]
		public static extern int AddFile([MarshalAs(UnmanagedType.LPWStr)] string sFileFullName);

		// 发送邮件
		[DllImport("ufmail8.dll", EntryPoint = "SendMail")]
		public static extern int SendMail(int sendType, [MarshalAs(UnmanagedType.LPWStr)] string sAddress, [MarshalAs(UnmanagedType.LPWStr)] string sContent_type, [MarshalAs(UnmanagedType.LPWStr)] string sContentValue, [MarshalAs(UnmanagedType.LPWStr)] string sTopic, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder serror);

		/// <summary>
		/// Closes the session that IniSend opened. SendMailByUfmail8 calls it on the normal path
		/// and again in its catch block, so a failed send does not leave the session open.
		/// </summary>
		[DllImport("ufmail8.dll", EntryPoint = "CloseSend")]
		public static extern int CloseSend();

		/// <summary>
		/// Fills a SETUPINFO with the mail account configured for the native mailer. Every byte
		/// array must be allocated beforehand at the SizeConst declared on the struct.
		/// </summary>
		[DllImport("ufmail8.dll", EntryPoint = "GetSetupInfo")]
		public static extern int GetSetupInfo(ref SETUPINFO si);

		/// <summary>
		/// ANSI debug-output entry point. With no CharSet given, the string argument is marshalled
		/// as ANSI, which matches the A suffix.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "OutputDebugStringA")]
		public static extern void OutputDebugString(string lpOutputString);

		/// <summary>
		/// SMTP settings loaded by GetMailSetup and shared by every instance in the process. The
		/// resend paths swap a row's sender fields for these whenever a field is blank or differs.
		/// SendMailByNet always authenticates with sMailPassword, so GetMailSetup must have run
		/// before any send.
		/// </summary>
		private static string sSmtp;			// 发信服务器
		private static string sMailUser; 		// 邮件账号
		private static string sMailPassword;	// 邮件密码
		private static string sMailCharset;	// 字符集
		private static string sUserAddr;		// 邮件地址
		private static string sUserName;		// 发件人名称
		/// <summary>
		/// SSL switch and port from the native settings. The batch path and the manual resend path
		/// also force these onto a row when the row's values differ.
		/// </summary>
		private static bool iSmtpSSL;				// SSL - True/False
		private static int ISmtpPort;				// 端口

		/// <summary>
		/// Reads the native mail configuration into the static fields. Each buffer is allocated at
		/// exactly the size declared on SETUPINFO, because by-value array marshalling rejects
		/// arrays whose length differs from the layout. A failed native call is only logged;
		/// bIsSetup then follows bSetup, which stays 0 when nothing was filled in.
		/// </summary>
		private static void GetMailSetup()
		{
			SETUPINFO si;
			si.bSetup = 0;									// Setted flag

			si.sPop3 = new Byte[128];						// POP3 server
			si.sSmtp = new Byte[128];						// SMTP server
			si.nPop3Port = 0;								// POP3 port
			si.nSmtpPort = 0;								// SMTP port
			si.sMailUser = new Byte[64];					// Mail user
			si.sMailPassword = new Byte[64];				// Mail password

			si.sPostUser = new Byte[64];					// Post user
			si.sPostPath = new Byte[256];					// Post path
			si.sUserAddr = new Byte[256];					// User email address
			si.sMailCharset = new Byte[64];					// Char Set
			si.bSmtpSSL = false;							// SSL
			si.sSenderName = new Byte[80];					// User name
			si.sMailUser_big = new Byte[256];				// Mail user

			try
			{
				GetSetupInfo(ref si);
			}
			catch (Exception oe)
			{
				System.Diagnostics.Debug.WriteLine("GetMailSetup" + oe.Message.ToString());
			}
			// Nonzero only when the native side reports a completed configuration. ReSendMails
			// stops with a message box when this stays false.
			bIsSetup = (si.bSetup != 0);

			try
			{
				// 获取邮件相关参数
				sUserAddr = System.Text.Encoding.Unicode.GetString(si.sUserAddr).Trim('\0');
				// Each buffer is decoded as UTF-16 (Encoding.Unicode) and its trailing NUL padding
				// is trimmed. A 128-byte buffer such as the SMTP server therefore holds at most 64
				// characters.
				sSmtp = System.Text.Encoding.Unicode.GetString(si.sSmtp).Trim('\0');
				sMailUser = System.Text.Encoding.Unicode.GetString(si.sMailUser).Trim('\0');
				// The 64-byte account field holds at most 32 UTF-16 characters. When it comes back
				// empty, the 256-byte sMailUser_big field is read instead.
				if (string.IsNullOrEmpty(sMailUser))
					sMailUser = System.Text.Encoding.Unicode.GetString(si.sMailUser_big).Trim('\0');
				sMailPassword = System.Text.Encoding.Unicode.GetString(si.sMailPassword).Trim('\0');
				sUserName = System.Text.Encoding.Unicode.GetString(si.sSenderName).Trim('\0');
				sMailCharset = System.Text.Encoding.Unicode.GetString(si.sMailCharset).Trim('\0');
				iSmtpSSL = si.bSmtpSSL;
				ISmtpPort = si.nSmtpPort;
			}
			catch (Exception se)
			{
				System.Diagnostics.Debug.WriteLine("GetMailSetup" + se.Message.ToString());
				// A decoding failure leaves the fields already assigned with their new values and
				// the later ones with their previous values. Only a localized message goes to the
				// debug output.
				OutputDebugStringByNet(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.designer.Mailerror"));
			}
		}

		/// <summary>
		/// Debug sink used throughout the class. It rereads MailDebug from the registry on every
		/// call and writes only when the value is exactly "1", so tracing can be switched on
		/// without a restart. Any registry error is swallowed into a Debug line.
		/// </summary>
		public static void OutputDebugStringSendMailAdmin(string message)
		{
			try
			{
				m_DebugOutPrint = GetDebugInfo();
				if (m_DebugOutPrint == "1")
				{
					System.Diagnostics.Debug.WriteLine("OutputDebugStringSendMailAdmin::" + message);
				}
			}
			catch (Exception ez)
			{
				System.Diagnostics.Debug.WriteLine("OutputDebugStringSendMailAdmin:" + ez.Message.ToString());
			}
		}

		/// <summary>
		/// Returns the MailDebug value under the Login key of HKEY_LOCAL_MACHINE as text, or an
		/// empty string when the key or the value is absent. OpenSubKey with one argument opens the
		/// key read-only, and the key is closed before returning.
		/// </summary>
		public static string GetDebugInfo()
		{
			string mailDebug = "";
			RegistryKey myKey = Registry.LocalMachine;
			myKey = myKey.OpenSubKey("SOFTWARE\\SELSARO\\WF\\V8.700\\Login");

			if (null != myKey)
			{
				object objDebugRegValue = myKey.GetValue("MailDebug");
				if (objDebugRegValue == null)
				{
					mailDebug = "";
				}
				else
				{
					mailDebug = objDebugRegValue.ToString();
				}
				myKey.Close();
			}
			else
			{
				mailDebug = "";
			}
			if (mailDebug == null) { mailDebug = ""; }
			return mailDebug;
		}

		/// <summary>
		/// Forwards to OutputDebugStringSendMailAdmin and discards any exception, so a logging call
		/// can never break a send or delete path.
		/// </summary>
		public static void OutputDebugStringByNet(string message)
		{
			try
			{
				OutputDebugStringSendMailAdmin(message);
			}
			catch { }
		}

		/// <summary>
		/// Builds the control without loading any rows, because ShowAuditLog("InitData") returns at
		/// once. The log manager points at the local SQLite file. This instance therefore also
		/// serves as a helper object for the static cleanup job and as the fallback view in
		/// SetRefershLogListSelect.
		/// </summary>
		public AuditLogList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			DisplayLocalized();

			// Shows the default page size of 50. btnGo_Click later parses this box back into
			// PageSize.
			txtPagesize.Text = PageSize.ToString();

			ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			// Frist makes the first GetLogs call, if one is made, request page one.
			Action = "Frist";
			BMPs = this.GetFlowStatusBMP();
			// The SQLite database is the file MsgCenterSendMail.dll under the install path. In
			// this connection string Version=3 selects the SQLite 3 file format.
			string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";

			// This check only writes a debug line. The log manager below is built whether or not
			// the file is found.
			if (File.Exists(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "MsgCenterSendMail.dll"))
			{
				OutputDebugStringByNet(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "MsgCenterSendMail.dll");
			}

			// An empty engine name is passed here. The engine-specific constructor uses the
			// machine name instead.
			logManger = new EngineLogBookManager(strLocalMessageCenterDatabse, string.Empty);
			this.ShowAuditLog("InitData");

			// Every F1 handler wired here, on the grid and on each pager control, opens the same
			// help topic.
			ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);

			btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);

			btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);

			btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);

			btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);

			btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);

			txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
		}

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
		#region HelpKey F1
		/// <summary>
		/// Each KeyUp handler in this region reacts only to F1 and opens help topic "0". Other keys
		/// pass through untouched.
		/// </summary>
		private void txtTurnPage_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void btnFrist_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void btnPriv_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void btnNext_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void btnLast_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void btnGo_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		private void ultraGrid1_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		#endregion HelpKey F1
		/// <summary>
		/// Shows the log records of one process instance, read straight from the workflow database.
		/// The panel holding the pager is hidden, so the whole result appears at once.
		/// Double-clicks go to the instance viewer, and committed cell edits go to the
		/// row-selection handler.
		/// </summary>
		public AuditLogList(string PIID)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			DisplayLocalized();

			ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			BMPs = this.GetFlowStatusBMP();
			// ShowLog reads fixed column names (ID, isSelected, SendMailDateTime and the mail
			// fields) from the first table. A missing column ends the fill inside ShowLog's own
			// catch.
			this.ShowLog(EngineLogBook.GetInstanceLogs(ref msg, LoginInfo.getWFConString(), PIID));
			ultraGrid1.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
			ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
			this.ultraGrid1.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(ultraGrid1_AfterCellUpdate);
			panel1.Visible = false;

			ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);


			btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);

			btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);

			btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);

			btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);

			btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);

			txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
		}

		private void ultraGrid1_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs after a cell edit commits. It reads the active row's first cell, resolves the row
		/// under the pointer from the last entered UI element, selects that row and reads its Tag,
		/// which ShowLog set to the record ID. A failed Tag read is only written to the console.
		/// </summary>
		private void ultraGrid1_AfterCellUpdate(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			#region 定位行
			int nIndex = ultraGrid1.ActiveRow.Index;
			string strAct = ultraGrid1.Rows[nIndex].Cells[0].Value.ToString().Trim();
			#endregion 定位行

			#region 选择行
			// 使用“UIElement”方法获取“RowUIElement”
			Infragistics.Win.UIElement elem = ultraGrid1.DisplayLayout.UIElement.LastElementEntered;
			// 检查控件或者CELL是否获得焦点
			if (elem == null) return;
			Infragistics.Win.UltraWinGrid.RowUIElement rowElem;
			// 如果elem本身为RowUIElement，那么直接取出，否则获取其所属的RowUIElement对象
			if (elem is Infragistics.Win.UltraWinGrid.RowUIElement)
				rowElem = (Infragistics.Win.UltraWinGrid.RowUIElement)elem;
			else
			{
				rowElem = (Infragistics.Win.UltraWinGrid.RowUIElement)elem.GetAncestor(typeof(Infragistics.Win.UltraWinGrid.RowUIElement));
			}
			// 检查是否存在所属的RowUIElement对象，比如点击网格的左上角时就没有RowUIElement对象
			if (rowElem == null) return;
			// 获取相关联的UltraGridRow对象
			Infragistics.Win.UltraWinGrid.UltraGridRow gridRow = (Infragistics.Win.UltraWinGrid.UltraGridRow)rowElem.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridRow));
			if (gridRow == null) return;

			// 点击的是不是CheckBox
			if (elem.AdjustableElementFromPoint(Control.MousePosition) != null) return;
			// 使用“Selected”属性选中对应的行
			gridRow.Selected = true;
			string id = "";
			// 保存选中的ID
			try
			{
				id = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)gridRow.ListObject).Tag.ToString();
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
			}
			#endregion 选择行
		}
		/// <summary>
		/// <para type="description">
		/// 审核日志管理-重新发送
		/// </para>
		/// </summary>
		/// <param name="list">list</param>
		/// <returns>ResultInfo</returns>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo UpdateWFTimeManagementForReSend(List<AuditLogInfo> list)
		{
			// Puts one UPDATE per entry into a single command against wf_timemanagement, with
			// parameter names numbered by position. For two entries the text carries @piid0,
			// @aid0, @id0 and then @piid1, @aid1, @id1. Each matched row gets manualcount+1,
			// timeexpr and nexttime set to the server time, and state reset to 0.
			StringBuilder strSql = new StringBuilder();
			ResultInfo ret = new ResultInfo();

			int index = 0;
			foreach (AuditLogInfo al in list)
			{
				// The state <> 0 filter skips rows already at state 0, so repeating the same
				// request does not raise manualcount a second time.
				strSql.Append(string.Format(" update wf_timemanagement set manualcount = manualcount+1,timeexpr=getdate(),nexttime=getdate(),state=0 where piid=@piid{0} \r\nand aid=@aid{0} and id=@id{0} and state <>0", index));
				index++;
			}
			try
			{
				SqlConnection con = new SqlConnection(LoginInfo.getWFConString());
				con.Open();
				SqlCommand cmd = new SqlCommand(strSql.ToString(), con);
				index = 0;
				foreach (AuditLogInfo al in list)
				{
					// Null keys are sent as DBNull. Such a key matches no row, because a SQL
					// comparison with NULL is never true.
					cmd.Parameters.AddWithValue("@piid" + index, (object)al.Piid ?? DBNull.Value);
					cmd.Parameters.AddWithValue("@aid" + index, (object)al.Aid ?? DBNull.Value);
					cmd.Parameters.AddWithValue("@id" + index, (object)al.Id ?? DBNull.Value);
					index++;
				}
				// Any failure ends as Result false with the exception text as Message. This
				// includes an empty list: ExecuteNonQuery refuses an empty CommandText.
				cmd.ExecuteNonQuery();
				con.Close();
				ret.Result = true;
				ret.Message = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.result001");//"任务已设为重发状态";
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}

		/// <summary>
		/// Deletes rows of wf_auditcurrentlog in the workflow SQL Server database by id and reports
		/// the outcome in a ResultInfo.
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo ClearAuditLogs(string ids)
		{
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			// ids is pasted verbatim between the parentheses, so the caller must supply a ready
			// comma-separated list such as 3,7,12. An empty string produces invalid SQL and Result
			// false.
			string sql = " delete wf_auditcurrentlog where id in ( " + ids + ")";
			try
			{
				SqlConnection con = new SqlConnection(LoginInfo.getWFConString());
				con.Open();
				SqlCommand cmd = new SqlCommand(sql, con);
				cmd.ExecuteNonQuery();
				con.Close();
				ret.Result = true;
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}

		/// <summary>
		/// Deletes rows of the named SQLite table whose SendMailDateTime is in ids. ids must
		/// already be quoted with apostrophes doubled, as the callers build it. One trailing comma
		/// is removed first, so 'a','b', becomes 'a','b'. Result is true whenever the statement
		/// runs, even if no row matched.
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo ClearAuditLogsFromLoacalMessageCenterDBSqlLite(string ids, string tablename)
		{
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			if (ids.EndsWith(","))
			{
				int noendlength = ids.LastIndexOf(",");
				ids = ids.Substring(0, noendlength);
			}
			string sql = " delete from " + tablename + " where SendMailDateTime in ( " + ids + ")";
			// Only statements under 2048 characters are traced to the debug output; the delete
			// itself runs at any length.
			if (sql.Length < 2048)
			{
				OutputDebugStringByNet("从库中删除记录 " + sql);
			}
			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sql);
				ret.Result = true;
				ret.Message = "";
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}

		/// <summary>
		/// 根据规则删除
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite(string tablename, string strDeleteRules)
		{
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";
			try
			{
				// Works in two passes. The first reads every SendMailDateTime and keeps values
				// longer than 24 characters that satisfy strDeleteRules (see DeleteRules). After
				// the reader and connection close, the second deletes them all with one IN
				// statement. Each kept value is quoted, its apostrophes doubled, and prepended, so
				// values a then b arrive as 'b','a', with a trailing comma.
				string ids = "";
				using (var cn = new System.Data.SQLite.SQLiteConnection(EngineLogBook.SqLitePath(strLocalMessageCenterDatabse)))
				{
					cn.Open();
					// Commands on this connection get up to 300 seconds. The second Open runs only
					// if the first left the connection in a state other than Open.
					cn.DefaultTimeout = 300;
					if (cn.State != ConnectionState.Open)
					{
						cn.Open();
					}
					try
					{
						var command = cn.CreateCommand();
						string strSelectSQL = "select SendMailDateTime from " + tablename + "";
						OutputDebugStringSendMailAdmin("#########sqltableinfo GetALL SendMailDateTime = ############ ");
						OutputDebugStringSendMailAdmin(strSelectSQL);
						command.CommandText = strSelectSQL;
						System.Data.SQLite.SQLiteDataReader dataReader = command.ExecuteReader();
						OutputDebugStringSendMailAdmin(" Start Read Every  SendMailDateTime Start");
						while (dataReader.Read())
						{
							string SendMailDateTime = dataReader["SendMailDateTime"].ToString().TrimStart().TrimEnd();
							// Values of 24 characters or fewer are skipped, so short or malformed
							// timestamps are never deleted by rule.
							if (SendMailDateTime != null && SendMailDateTime != "" && SendMailDateTime.Length > 24)
							{
								if (this.DeleteRules(strDeleteRules, SendMailDateTime))
								{
									ids = "'" + SendMailDateTime.Replace("'", "''") + "'" + "," + ids;
								}
							}
						}
						dataReader.Close();
						OutputDebugStringSendMailAdmin(" Start Read Every  SendMailDateTime End");
					}
					catch (System.Exception ex)
					{
						// A read error is logged and ends the scan early. Values collected up to
						// that point are still deleted below.
						cn.Close();
						cn.Dispose();
						OutputDebugStringSendMailAdmin("SendMailAdmin::ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite:" + ex.Message.ToString());
					}
					finally
					{
						if (cn != null) cn.Close();
					}
				}
				// Commas are trimmed from both ends, which removes the trailing comma left by
				// prepending.
				ids = ids.TrimEnd(new char[] { ',' });
				ids = ids.TrimStart(new char[] { ',' });
				// Nothing matched the rule, so the method returns the fresh ResultInfo without
				// running any delete.
				if (ids == "")
				{
					return ret;
				}
				if (ids.EndsWith(","))
				{
					int noendlength = ids.LastIndexOf(",");
					ids = ids.Substring(0, noendlength);
				}
				string sql = " delete from " + tablename + " where SendMailDateTime in ( " + ids + ")";

				try
				{
					EngineLogBook.SqLiteExecuteNonQuery(sql);
					ret.Result = true;
				}
				catch (System.Exception exp)
				{
					ret.Result = false;
					ret.Message = exp.Message;
					OutputDebugStringSendMailAdmin("SendMailAdmin::_SQL:" + sql);
					OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
				}
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
			}

			return ret;
		}
		/// <summary>
		/// 更新信息中心的邮件服务器的邮件发送数据库表
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo UpdateMessageCenterDBSqlLite(string m_SendMailDateTime, string m_sendmailAddress, string tablename)
		{
			// Adds one to SendCount for every row in tablename whose SendMailDateTime matches the
			// given value through LIKE. With no % or _ in the value, this is an exact match.
			// m_sendmailAddress plays no part in the filter, and both branches below build the
			// same statement.
			OutputDebugStringByNet(" START  UpdateMessageCenterDBSqlLite ");
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string sql = "";

			OutputDebugStringByNet("UpdateMessageCenterDBSqlLite:::" + m_SendMailDateTime);
			if (m_SendMailDateTime != null)
			{
				// Apostrophes are doubled because the value is spliced into a quoted SQL literal.
				m_SendMailDateTime = m_SendMailDateTime.Replace("'", "''");
			}
			if (tablename.ToLower() == "SendMailSuccessMessageTable".ToLower())
			{
				sql = " update  " + tablename + " set SendCount=SendCount+1 where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
			}
			else
			{
				sql = " update  " + tablename + " set SendCount=SendCount+1 where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
			}

			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sql);
				ret.Result = true;
				ret.Message = "";
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			OutputDebugStringByNet(" END  UpdateMessageCenterDBSqlLite ");
			return ret;
		}

		/// <summary>
		/// 更新信息中心的邮件服务器的邮件发送数据库表
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo UpdateMessageFailedCenterDBSqlLite(string m_SendMailDateTime, string m_sendmailAddress, string tablename)
		{
			// Moves a record that has finally been sent out of a failure table into
			// SendMailSuccessMessageTable. It acts only when tablename is
			// SendMailFailedMessageTable or SendMailUserNotFoundMessageTable, compared
			// case-insensitively; any other table returns at once. A null timestamp throws to the
			// caller before any SQL runs.
			OutputDebugStringByNet(" START  UpdateMessageFailedCenterDBSqlLite ");
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string sql = "";
			string sqlupdate = "";
			string sqlupdateerror = "";
			string sqldelete = "";
			string sqldeleteByNotUser = "";

			//将失败记录入发件成功的记录中，并从失败记录中清除
			if (tablename.ToLower() == "SendMailFailedMessageTable".ToLower() || tablename.ToLower() == "SendMailUserNotFoundMessageTable".ToLower())
			{
				m_SendMailDateTime = m_SendMailDateTime.TrimStart().TrimEnd();
				OutputDebugStringByNet("UpdateMessageFailedCenterDB:::" + m_SendMailDateTime);
				m_SendMailDateTime = m_SendMailDateTime.Replace("'", "''");
				string modifieddate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
				//判断发送成功的邮件中是否存在次此成功的邮件？（通过邮件发送时间确定）。如果存在则不进行插入操作，如果不存在则插入。
				sql = " insert into  SendMailSuccessMessageTable "
				+ " (smtpServer ,smtpPort ,sendmailaccount ,sendmailFrom ,sendmailAddress ,sendmailContend_type ,sendmailContendValue ,sendmailTopic ,sendmailCharset ,bSSL ,sendmailError ,sendmailSenderName,sendmailAttachmentFiles ,SendMailDateTime ,SendCount) "
				+ "  select smtpServer ,smtpPort ,sendmailaccount ,sendmailFrom ,sendmailAddress ,sendmailContend_type ,sendmailContendValue ,sendmailTopic ,sendmailCharset ,bSSL ,sendmailError ,sendmailSenderName,sendmailAttachmentFiles ,SendMailDateTime ,SendCount "
				+ " from " + tablename
				+ " where SendMailDateTime=" + "'" + m_SendMailDateTime + "' "
				+ "and not exists (select * from SendMailSuccessMessageTable where SendMailDateTime = " + "'" + m_SendMailDateTime + "')";
				// Once the row has been copied, the success row's SendCount is raised by one and
				// its sendmailError is set to SendMailSuccess. Worked case, called right after
				// UpdateMessageCenterDBSqlLite: a failed row at SendCount 2 becomes 3 in its own
				// table, is copied as 3, and ends at 4 in the success table.
				sqlupdate = " update  SendMailSuccessMessageTable set SendCount=SendCount+1 where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
				sqlupdateerror = " update SendMailSuccessMessageTable  set sendmailError='SendMailSuccess' where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";//发送邮件成功状态
				// Both failure tables are cleared for this timestamp, whichever one was passed in,
				// so the record cannot linger in the other table.
				sqldelete = "delete from SendMailFailedMessageTable where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
				sqldeleteByNotUser = "delete from SendMailUserNotFoundMessageTable where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
			}
			else { return ret; }

			try
			{
				// The copy and the deletes sit in separate try blocks. The deletes still run when
				// a copy statement throws, and Result ends true in both cases.
				try
				{
					EngineLogBook.SqLiteExecuteNonQuery(sql);
					EngineLogBook.SqLiteExecuteNonQuery(sqlupdate);
					EngineLogBook.SqLiteExecuteNonQuery(sqlupdateerror);
				}
				catch (System.Exception exp)
				{
					OutputDebugStringByNet("UpdateMessageFailedCenterDBSqlLite:: " + exp.Message.ToString());
				}
				try
				{
					EngineLogBook.SqLiteExecuteNonQuery(sqldelete);
					EngineLogBook.SqLiteExecuteNonQuery(sqldeleteByNotUser);
				}
				catch (System.Exception exp)
				{
					OutputDebugStringByNet("UpdateMessageFailedCenterDBSqlLite::deleteexcetion:: " + exp.Message.ToString());
				}

				ret.Result = true;
				ret.Message = "";
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
				OutputDebugStringByNet("UpdateMessageFailedCenterDBSqlLite::" + exp.Message);
			}
			OutputDebugStringByNet(" END  UpdateMessageFailedCenterDBSqlLite ");
			return ret;
		}


		public UFIDA.U8.WorkFlow.Admin.ResultInfo DeleteMessageFailedCenterDBSqlLite(string m_SendMailDateTime, string m_sendmailAddress, string tablename)
		{
			// Retires a record without sending it. It adds one to SendCount of any success row
			// with the same timestamp, then deletes the timestamp from both failure tables. Other
			// table names return at once. The three statements run in order, and the first
			// exception skips the rest and sets Result false.
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string sql = "";
			string sqlupdate = "";
			string sqldelete = "";
			string sqldeleteByNotUser = "";

			if (tablename.ToLower() == "SendMailFailedMessageTable".ToLower() || tablename.ToLower() == "SendMailUserNotFoundMessageTable".ToLower())
			{
				if (m_SendMailDateTime != null)
				{
					m_SendMailDateTime = m_SendMailDateTime.Replace("'", "''");
				}
				sqlupdate = " update  SendMailSuccessMessageTable set SendCount=SendCount+1 where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
				sqldelete = "delete from SendMailFailedMessageTable where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
				sqldeleteByNotUser = "delete from SendMailUserNotFoundMessageTable where  SendMailDateTime like " + "'" + m_SendMailDateTime + "'";
			}
			else { return ret; }

			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sqlupdate);
				EngineLogBook.SqLiteExecuteNonQuery(sqldelete);
				EngineLogBook.SqLiteExecuteNonQuery(sqldeleteByNotUser);
				ret.Result = true;
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}
		/// <summary>
		/// 清除信息中心的邮件服务器的邮件发送成功日志
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo ClearAllSuccessAuditLogsFromLoacalMessageCenterDBSqlLite()
		{
			// Empties the success table outright. DeleteAllSuccessLogs removes the attachment
			// folders first, while the rows that name them still exist.
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string sql = " delete from SendMailSuccessMessageTable ";
			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sql);
				ret.Result = true;
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}
		/// <summary>
		/// 清除信息中心的邮件服务器的邮件发送失败日志
		/// </summary>
		public UFIDA.U8.WorkFlow.Admin.ResultInfo ClearAllFailedAuditLogsFromLoacalMessageCenterDBSqlLite()
		{
			// Empties both failure tables. If the first delete throws, the second is skipped and
			// Result is false.
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();
			string sql = " delete from SendMailFailedMessageTable ";
			string sql1 = " delete from SendMailUserNotFoundMessageTable";
			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sql);
				EngineLogBook.SqLiteExecuteNonQuery(sql1);
				ret.Result = true;
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			return ret;
		}

		/// <summary>
		/// 创建信息中心的邮件服务器的邮件日志表和默认配置
		/// </summary>
		public static UFIDA.U8.WorkFlow.Admin.ResultInfo InsertMessageCenterDBTableAndDefaultColumnSqlLite()
		{
			// Creates the three log tables, which have identical columns, and the SendMailConfig
			// table if they are missing, then seeds one config row. The seed 0,0,148,7,1,1 differs
			// from the column defaults of 24 hours and 1 day. It is inserted only when no row has
			// ishourcount of at least 1, so an existing configuration is kept and repeated calls
			// add nothing.
			OutputDebugStringByNet(" START  InsertMessageCenterDBTableAndDefaultColumnSqlLite ");
			UFIDA.U8.WorkFlow.Admin.ResultInfo ret = new ResultInfo();

			// SendMailDateTime is stored as text and is the key that every other method in this
			// class matches on. SendCount starts at 0.
			string sql = "CREATE TABLE if not exists SendMailSuccessMessageTable(ID INTEGER PRIMARY KEY AUTOINCREMENT not null,smtpServer nvarchar(255),smtpPort bigint, sendmailaccount nvarchar(255),sendmailFrom nvarchar(255),sendmailAddress nvarchar(255),sendmailContend_type nvarchar(255),sendmailContendValue text null,sendmailTopic text null,sendmailCharset nvarchar(255),bSSL bigint default 0,sendmailError text null,sendmailSenderName nvarchar(255),sendmailAttachmentFiles text null,SendMailDateTime nvarchar(255),SendCount bigint default 0)";
			string sql2 = "CREATE TABLE if not exists SendMailFailedMessageTable(ID INTEGER PRIMARY KEY AUTOINCREMENT not null,smtpServer nvarchar(255),smtpPort bigint, sendmailaccount nvarchar(255),sendmailFrom nvarchar(255),sendmailAddress nvarchar(255),sendmailContend_type nvarchar(255),sendmailContendValue text null,sendmailTopic text null,sendmailCharset nvarchar(255),bSSL bigint default 0,sendmailError text null,sendmailSenderName nvarchar(255),sendmailAttachmentFiles text null,SendMailDateTime nvarchar(255),SendCount bigint default 0)";
			string sql3 = "CREATE TABLE if not exists SendMailUserNotFoundMessageTable(ID INTEGER PRIMARY KEY AUTOINCREMENT not null,smtpServer nvarchar(255),smtpPort bigint,sendmailaccount nvarchar(255),sendmailFrom nvarchar(255),sendmailAddress nvarchar(255),sendmailContend_type nvarchar(255),sendmailContendValue text null,sendmailTopic text null,sendmailCharset nvarchar(255),bSSL bigint default 0,sendmailError text null,sendmailSenderName nvarchar(255),sendmailAttachmentFiles text null,SendMailDateTime nvarchar(255),SendCount bigint default 0)";
			string sql4 = "CREATE TABLE if not exists SendMailConfig(ID INTEGER PRIMARY KEY AUTOINCREMENT not null,isfailedcountbig bigint default 0,isattachfilespacebig bigint default 0,ishourcount bigint default 24,isdaycount bigint default 1,isweekcount bigint default 1,ismonthcount bigint default 1)";
			string sql5 = "insert into SendMailConfig(isfailedcountbig ,isattachfilespacebig ,ishourcount ,isdaycount ,isweekcount ,ismonthcount ) select 0,0,148,7,1,1 where not exists(select * from SendMailConfig where ishourcount>=1 )";
			try
			{
				EngineLogBook.SqLiteExecuteNonQuery(sql);
				EngineLogBook.SqLiteExecuteNonQuery(sql2);
				EngineLogBook.SqLiteExecuteNonQuery(sql3);
				EngineLogBook.SqLiteExecuteNonQuery(sql4);
				EngineLogBook.SqLiteExecuteNonQuery(sql5);
				ret.Result = true;
			}
			catch (System.Exception exp)
			{
				ret.Result = false;
				ret.Message = exp.Message;
			}
			OutputDebugStringByNet(" END  InsertMessageCenterDBTableAndDefaultColumnSqlLite ");
			return ret;
		}

		/// <summary>
		/// Builds the list for one log type. The EngineName argument is replaced by the machine
		/// name before the log manager is built, and bookID matters only for history books. type
		/// selects the loader; a value that matches none leaves the grid empty. A non-empty
		/// filename makes the loader append the book's records to that file before showing them.
		/// </summary>
		public AuditLogList(string EngineName, string bookID, int type, string filename)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			OutputDebugStringByNet(" START  AuditLogList(string EngineName,string bookID,int type,string filename)");
			InitializeComponent();
			DisplayLocalized();

			txtPagesize.Text = PageSize.ToString();

			ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			Action = "Frist";
			BMPs = this.GetFlowStatusBMP();

			string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";

			if (File.Exists(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "MsgCenterSendMail.dll"))
			{
				OutputDebugStringByNet(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "MsgCenterSendMail.dll");
			}
			// The argument is overwritten here, so the value a caller passes does not affect which
			// engine's records are read.
			EngineName = System.Environment.MachineName;
			logManger = new EngineLogBookManager(strLocalMessageCenterDatabse, EngineName);

			if (type == EngineLogType.Living)
			{
				ShowLivingLog(EngineLogAction.Show, filename);
			}
			if (type == EngineLogType.mailsuccess)
			{
				OutputDebugStringByNet(" ShowSuccessAuditLog ");
				this.ShowSuccessAuditLog(filename);//发送成功的日志Sendmail成功日志
			}
			if (type == EngineLogType.mailfailed)
			{
				OutputDebugStringByNet(" ShowFailedAuditLog ");
				this.ShowFailedAuditLog(filename);//发送失败的日志Sendmail失败日志
			}
			if (type == EngineLogType.usernofound)
			{
				OutputDebugStringByNet(" ShowUserNoFoundAuditLog ");
				this.ShowUserNoFoundAuditLog(filename);//收件邮箱用户找不到的日志
			}
			if (type == EngineLogType.History)
			{
				OutputDebugStringByNet(" ShowHistoryLog ");
				ShowHistoryLog(bookID, EngineLogAction.Show, filename);
			}
			if (type == EngineLogType.audtList)
			{
				OutputDebugStringByNet(" ShowAuditLog ");
				this.ShowAuditLog(filename);
			}
			// Only this constructor wires DoubleClickCell. Both it and DoubleClick reach
			// GridDoubleClick, whose same-ID check keeps one gesture from opening two dialogs.
			ultraGrid1.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(ultraGrid1_DoubleClickCell);
			ultraGrid1.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
			ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
			ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);
			btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);
			btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);
			btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);
			btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);
			btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);
			txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
		}

		/// <summary>
		/// Opens the ResetResendMail dialog for the one checked row so the user can edit and resend
		/// it. No checked row, or more than one, only shows a message. For the single row,
		/// "alltable" resolves to the success or failed table from the status icon. The five sender
		/// fields switch to the configured account when any is blank or differs; port and SSL stay
		/// as the row has them.
		/// </summary>
		public void ReSetResendMailSelect(string tablename)
		{
			int selectcount = 0;
			StringBuilder allselectids = new StringBuilder();
			StringBuilder alfailedmail = new StringBuilder();
			StringBuilder allsuccessmail = new StringBuilder();
			foreach (UltraGridRow row in ultraGrid1.Rows)
			{
				bIsSetup = false;
				//判断客户所选的邮箱，使用哪个邮箱来解析或者发送等
				bool isselect = false;
				// The check box state is read as text through the cell's accessibility value.
				// Anything that does not parse as a boolean counts as unchecked.
				if (row.Cells[1] != null && row.Cells[1].AccessibilityObject != null && !string.IsNullOrEmpty(row.Cells[1].AccessibilityObject.Value))
				{
					bool.TryParse(row.Cells[1].AccessibilityObject.Value, out isselect);
				}
				if (isselect)
				{
					selectcount = selectcount + 1;
				}
			}
			if (selectcount == 0)
			{
				DialogResult dialogresult;
				dialogresult = MessageBox.Show("没有选中的任务记录", "重新发送邮件", MessageBoxButtons.OKCancel);
			}
			else if (selectcount > 1)
			{
				DialogResult dialogresult;
				dialogresult = MessageBox.Show("不支持多选", "重新发送邮件", MessageBoxButtons.OKCancel);
				if (dialogresult == DialogResult.Yes)
				{
					return;
				}
			}
			else
			{
				foreach (UltraGridRow row in ultraGrid1.Rows)
				{
					bIsSetup = false;
					//判断客户所选的邮箱，使用哪个邮箱来解析或者发送等
					bool isselect = false;
					if (row.Cells[1] != null && row.Cells[1].AccessibilityObject != null && !string.IsNullOrEmpty(row.Cells[1].AccessibilityObject.Value))
					{
						bool.TryParse(row.Cells[1].AccessibilityObject.Value, out isselect);
					}
					//第二列 是否选择，3：发送时间，4:SMTP服务器，5：SMTPPort[25],6：发件人帐号，7：发件人地址
					//8：状态，9：SendCount ，10：FailedReason ，11：邮件格式，12：邮件标题，13：发送显示名称
					//14：是否SSL，15：字符集编码，16：附件，17：邮件体
					if (isselect)
					{
						int isselectvalue = System.Convert.ToInt32(isselect);
						string SendMailDateTime = row.Cells[2].Value.ToString().TrimStart().TrimEnd();
						string smtpServer = row.Cells[3].Value.ToString().TrimStart().TrimEnd();
						// An empty port cell falls back to 25. Non-numeric text throws from
						// Convert.ToInt32.
						int smtpPort = 25;
						if (row.Cells[4].Value.ToString().TrimStart().TrimEnd() != null && row.Cells[4].Value.ToString().TrimStart().TrimEnd() != "")
						{
							smtpPort = System.Convert.ToInt32(row.Cells[4].Value.ToString().TrimStart().TrimEnd());
						}
						else
						{
							smtpPort = 25;
						}
						string sendmailaccount = row.Cells[5].Value.ToString().TrimStart().TrimEnd();
						string sendmailFrom = row.Cells[6].Value.ToString().TrimStart().TrimEnd();
						string sendmailAddress = row.Cells[7].Value.ToString().TrimStart().TrimEnd();
						int taskstatus = 1;
						System.Drawing.Bitmap taskstatusimage = (System.Drawing.Bitmap)row.Cells[8].Value;
						// This is a reference comparison: only the exact success bitmap that
						// ShowLog placed counts as success, and any other value, null included,
						// counts as failure.
						if (taskstatusimage == BMPs[0])
						{
							taskstatus = 0;
						}
						else { taskstatus = 1; }
						if (tablename == "alltable" && taskstatus == 0)
						{
							tablename = "SendMailSuccessMessageTable";
						}
						else if (tablename == "alltable" && taskstatus == 1)
						{
							tablename = "SendMailFailedMessageTable";
						}

						int SendCount = 0;
						if (row.Cells[9].Value.ToString().TrimStart().TrimEnd() != null && row.Cells[9].Value.ToString().TrimStart().TrimEnd() != "")
						{
							SendCount = System.Convert.ToInt32(row.Cells[9].Value.ToString().TrimStart().TrimEnd());
						}
						else
						{
							SendCount = 1;
						}
						string FailedReason = row.Cells[10].Value.ToString().TrimStart().TrimEnd();
						// The literal text (null) is treated as no failure reason.
						if (FailedReason == null || FailedReason == "(null)") { FailedReason = ""; }//修改默认为null值的情况
						string failedreson = FailedReason;
						string Content_type = row.Cells[11].Value.ToString().TrimStart().TrimEnd();
						string Topic = row.Cells[12].Value.ToString().TrimStart().TrimEnd();
						string SenderName = row.Cells[13].Value.ToString().TrimStart().TrimEnd();
						int bSSL = 0;
						if (row.Cells[14].Value.ToString().ToLower() == "true")
						{
							bSSL = 1;
						}
						else
						{
							bSSL = 0;
						}
						bool bSmtpSSL = (bSSL == 1) ? true : false;
						string Charset = row.Cells[15].Value.ToString().TrimStart().TrimEnd();
						string Attachmentfiles = row.Cells[16].Value.ToString().TrimStart().TrimEnd();
						// An attachment list that is just ";" means there are no attachments.
						if (Attachmentfiles == ";") { Attachmentfiles = ""; }
						string emailattachmentfiles = Attachmentfiles;
						// Each ^ in the body becomes an apostrophe, and then all leading and
						// trailing apostrophes are trimmed.
						String ContendValue = row.Cells[17].Value.ToString().TrimStart().TrimEnd().Replace("^", (System.Convert.ToChar(39).ToString()));
						ContendValue = ContendValue.TrimStart('\'').TrimEnd('\'');
						string emailcontendvalue = ContendValue;
						if (!bIsSetup)
						{
							GetMailSetup();
						}
						// A single blank or differing field replaces all five sender values
						// together, so the dialog never pairs a row's server with the configured
						// login.
						if (sendmailFrom == "" || sendmailaccount == "" || SenderName == "" || smtpServer == "" || Charset == ""
							|| smtpServer != sSmtp || sendmailFrom != sUserAddr || sendmailaccount != sMailUser || SenderName != sUserName || Charset != sMailCharset)
						{
							sendmailFrom = sUserAddr;//判断几个邮件属性是否为空，如果是则使用MessageCenter 服务启动的邮件账号地址
							smtpServer = sSmtp;
							Charset = sMailCharset;
							SenderName = sUserName;
							sendmailaccount = sMailUser;
						}
						ResetResendMail reSetResendMaildialog = new ResetResendMail(sendmailAddress, emailcontendvalue, Topic, sendmailFrom, SenderName, Charset, emailattachmentfiles, smtpServer, bSmtpSSL, smtpPort, sendmailaccount, SendMailDateTime, tablename);
						int newX = this.Location.X;
						int newY = this.Location.Y;
						reSetResendMaildialog.StartPosition = FormStartPosition.Manual;

						// The dialog opens 500 pixels to the right of and 300 pixels below the
						// control's Location.
						reSetResendMaildialog.Location = new System.Drawing.Point(newX + 500, newY + 300);
						reSetResendMaildialog.ShowDialog();
					}
				}
			}

		}

		/// <summary>
		/// 根据重发次数和保留时间规则，删除超时邮件并重发其余邮件
		/// </summary>
		public void ReSetResendSetDelayTimeRulesMailByTableSqlLite(string tablename, int BigCount)
		{
			// Batch retry used by the timed job. It does nothing unless GetReSendMailStatus
			// returns "1", which is also the default when the XML file is absent. It reads up to
			// BigCount rows and sorts each into a delete list (SendCount at the repeat limit or
			// older than the retention hours) or a send list. It closes the connection, then
			// deletes and sends.
			string isResendMail = GetReSendMailStatus();
			if (isResendMail != "1")
			{
				return;
			}

			List<SendMailInfo> allsendmailinfos = new List<SendMailInfo>();
			List<DeleteMailInfos> alldeletemailinfos = new List<DeleteMailInfos>();
			int DealWithNumberCount = 0;
			string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";
			// Retention in hours from SendMailConfig, 148 with the seeded defaults; see
			// GetSmallTimeFromAllTime.
			int smallbyalltime = GetSmallTimeFromAllTime();
			string esendcountstring = GetRepeatSendMailCount();
			// Repeat limit from the XML rules, 20 by default. A non-numeric value throws here
			// before any row is read, and the caller only logs it.
			int esendmailcount = (int.Parse(esendcountstring));
			using (var cn = new System.Data.SQLite.SQLiteConnection(EngineLogBook.SqLitePath(strLocalMessageCenterDatabse)))
			{
				cn.Open();
				cn.DefaultTimeout = 300;
				if (cn.State != ConnectionState.Open)
				{
					cn.Open();
				}
				try
				{
					var command = cn.CreateCommand();
					string strSelectSQL = "select * from " + tablename + "";
					OutputDebugStringSendMailAdmin("#########ReSetResendSetDelayTimeRulesMailByTableSqlLite GetALL SendMailInfos = ############ ");
					OutputDebugStringSendMailAdmin(strSelectSQL);
					command.CommandText = strSelectSQL;
					System.Data.SQLite.SQLiteDataReader dataReader = command.ExecuteReader();
					OutputDebugStringSendMailAdmin(" Start Read Every Row  ");
					// BigCount caps the number of rows one run handles; both callers pass 30.
					while (dataReader.Read() && DealWithNumberCount < BigCount)
					{
						DealWithNumberCount++;
						SendMailInfo allrowinfo = new SendMailInfo();
						string SendMailDateTime = dataReader["SendMailDateTime"].ToString().TrimStart().TrimEnd();//时间
						allrowinfo.SendMailDateTime = SendMailDateTime;
						string smtpServer = dataReader["smtpServer"].ToString().TrimStart().TrimEnd();//服务器地址
						allrowinfo.SmtpServer = smtpServer;
						int smtpPort = 25;
						if (dataReader["smtpPort"].ToString().TrimStart().TrimEnd() != null && dataReader["smtpPort"].ToString().TrimStart().TrimEnd() != "")
						{
							smtpPort = System.Convert.ToInt32(dataReader["smtpPort"].ToString().TrimStart().TrimEnd());
						}
						else
						{
							smtpPort = 25;
						}//SMTP端口
						allrowinfo.SmtpPort = smtpPort;
						string sendmailaccount = dataReader["sendmailaccount"].ToString().TrimStart().TrimEnd();//邮件账号
						allrowinfo.SendmailAccount = sendmailaccount;
						string sendmailFrom = dataReader["sendmailFrom"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailFrom = sendmailFrom;
						string sendmailAddress = dataReader["sendmailAddress"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailAddress = sendmailAddress;
						int SendCount = 0;
						if (dataReader["SendCount"].ToString().TrimStart().TrimEnd() != null && dataReader["SendCount"].ToString().TrimStart().TrimEnd() != "")
						{
							SendCount = System.Convert.ToInt32(dataReader["SendCount"].ToString().TrimStart().TrimEnd());
						}
						else
						{
							SendCount = 1;
						}
						allrowinfo.SendCount = SendCount;
						//根据时间和发送次数，判断待发送的邮件是否超时，如果超时则删除
						string delaytwicetimesstring = SendMailDateTime.Substring(0, (SendMailDateTime.LastIndexOf(":")));
						delaytwicetimesstring = delaytwicetimesstring.Substring(0, (delaytwicetimesstring.LastIndexOf(":")));
						DateTime DataTime = DateTime.ParseExact(Convert.ToString(delaytwicetimesstring), "yyyy-MM-dd HH:mm:ss", null);
						TimeSpan totalsecond = DateTime.Now - DataTime;
						// Worked case with a limit of 20 and a retention of 148 hours. A row at
						// SendCount 3 queued 150 hours ago is deleted. A row at SendCount 20
						// queued an hour ago is deleted too. A row at SendCount 3 queued 100 hours
						// ago is resent.
						if (SendCount >= esendmailcount || totalsecond.TotalHours > smallbyalltime)
						{
							DeleteMailInfos deletemailinfo;
							deletemailinfo.idsdateimestime = SendMailDateTime;
							deletemailinfo.m_sendmailAddress = sendmailAddress;
							deletemailinfo.tablename = tablename;
							alldeletemailinfos.Add(deletemailinfo);
							// Rows to delete skip the rest of the field decoding and are never
							// sent.
							continue;
						}
						string FailedReason = dataReader["sendmailError"].ToString().TrimStart().TrimEnd();
						if (FailedReason == null || FailedReason == "(null)") { FailedReason = ""; }//修改默认为null值的情况
						allrowinfo.SendmailError = FailedReason;
						string Content_type = dataReader["sendmailContend_type"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailContend_type = Content_type;
						string Topic = dataReader["sendmailTopic"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailTopic = Topic;
						//根据Mail表的编码规则，转换信息，重建发送队列
						string SenderName = dataReader["sendmailSenderName"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailSenderName = SenderName;
						int bSSL = 0;
						if (dataReader["bSSL"].ToString().TrimStart().TrimEnd() != null && dataReader["bSSL"].ToString().TrimStart().TrimEnd() != "")
						{
							// bSSL may be stored as true or as 1. Any other text, or an empty
							// value, means no SSL.
							if (dataReader["bSSL"].ToString().ToLower().TrimStart().TrimEnd() == "true"
								|| dataReader["bSSL"].ToString().ToLower().TrimStart().TrimEnd() == "1")
							{
								bSSL = 1;
							}
							else
							{
								bSSL = 0;
							}
						}
						else
						{
							bSSL = 0;
						}
						bool bSmtpSSL = (bSSL == 1) ? true : false;
						allrowinfo.bSmtpSSL = bSmtpSSL;
						string Charset = dataReader["sendmailCharset"].ToString().TrimStart().TrimEnd();
						allrowinfo.SendmailCharset = Charset;
						string Attachmentfiles = dataReader["sendmailAttachmentFiles"].ToString().TrimStart().TrimEnd();
						if (Attachmentfiles == ";") { Attachmentfiles = ""; }
						string emailattachmentfiles = Attachmentfiles;
						allrowinfo.SendmailAttachmentFiles = emailattachmentfiles;
						String ContendValue = dataReader["sendmailContendValue"].ToString().TrimStart().TrimEnd().Replace("^", (System.Convert.ToChar(39).ToString()));
						ContendValue = ContendValue.TrimStart('\'').TrimEnd('\'');
						string emailcontendvalue = ContendValue;
						allrowinfo.SendmailContendValue = emailcontendvalue;
						allsendmailinfos.Add(allrowinfo);
					}
					dataReader.Close();
					OutputDebugStringSendMailAdmin("#########ReSetResendSetDelayTimeRulesMailByTableSqlLite GetALL SendMailInfos  End= ############ ");
				}
				catch (System.Exception ex)
				{
					cn.Close();
					cn.Dispose();
					OutputDebugStringSendMailAdmin("SendMailAdmin::ReSetResendSetDelayTimeRulesMailByTableSqlLite:" + ex.Message.ToString());
				}
				finally
				{
					if (cn != null) cn.Close();
				}
			}
			// Deletes run before sends, and both run only after the reader is closed and the using
			// block has disposed the connection.
			this.DeleteMailExceedTime(alldeletemailinfos);
			this.SendMailItemByItems(allsendmailinfos, tablename);
		}

		/// <summary>
		/// 超过规则的邮件，删除
		/// </summary>
		/// <param name="m_alldeletemailinfos"></param>
		private void DeleteMailExceedTime(List<DeleteMailInfos> m_alldeletemailinfos)
		{
			// Applies DeleteMessageFailedCenterDBSqlLite to each expired record. One failure is
			// logged and the loop moves on to the next record.
			OutputDebugStringSendMailAdmin("SendMailAdmin::DeleteMailExceedTime: Start");
			foreach (DeleteMailInfos deletemailinfo in m_alldeletemailinfos)
			{
				string SendMailDateTime = deletemailinfo.idsdateimestime;
				string sendmailAddress = deletemailinfo.m_sendmailAddress;
				string tablename = deletemailinfo.tablename;
				try
				{
					this.DeleteMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
				}
				catch (Exception failededeleteexp)
				{
					OutputDebugStringSendMailAdmin("DeleteMailExceedTime:删除多次投递和超时邮件: " + failededeleteexp.Message.ToString());
				}
			}
			OutputDebugStringSendMailAdmin("SendMailAdmin::DeleteMailExceedTime: End");
		}

		/// <summary>
		/// 还原邮件，编码，发送待选
		/// </summary>
		/// <param name="allsendmailinfos"></param>
		/// <param name="tablename"></param>
		private void SendMailItemByItems(List<SendMailInfo> allsendmailinfos, string tablename)
		{
			// Sends each queued record first through SendMailByNet. If that fails for any reason
			// except a missing recipient account, it retries once through ufmail8. A missing
			// account removes the record and its attachments from both failure tables. Any success
			// raises the count and moves the record to the success table. A double failure only
			// raises SendCount, so the record ages toward the repeat limit, and any exception ends
			// the whole batch.
			OutputDebugStringSendMailAdmin("SendMailAdmin::SendMailItemItems: Start");
			StringBuilder emailsuccesscontend = new StringBuilder();
			StringBuilder emailfailedcontend = new StringBuilder();
			StringBuilder emailsendmessage = new StringBuilder();
			// Cleared once, so the SMTP settings are read before the first record and reused for
			// the rest of the batch.
			bIsSetup = false;
			try
			{
				foreach (SendMailInfo allrowinfo in allsendmailinfos)
				{
					if (!bIsSetup)
					{
						GetMailSetup();
					}
					string SendMailDateTime = allrowinfo.SendMailDateTime;//时间
					string smtpServer = allrowinfo.SmtpServer;//服务器地址
					int smtpPort = allrowinfo.SmtpPort;                       //SMTP端口
					string sendmailaccount = allrowinfo.SendmailAccount;//邮件账号
					string sendmailFrom = allrowinfo.SendmailFrom;
					string sendmailAddress = allrowinfo.SendmailAddress;
					int SendCount = allrowinfo.SendCount;
					string FailedReason = allrowinfo.SendmailError;
					string Content_type = allrowinfo.SendmailContend_type;
					string Topic = allrowinfo.SendmailTopic;
					//根据Mail表的编码规则，转换信息，重建发送队列
					string SenderName = allrowinfo.SendmailSenderName;
					bool bSmtpSSL = allrowinfo.bSmtpSSL;
					string Charset = allrowinfo.SendmailCharset;
					string emailattachmentfiles = allrowinfo.SendmailAttachmentFiles;
					string emailcontendvalue = allrowinfo.SendmailContendValue;

					// Here SSL and port are compared as well. A record keeps its own settings only
					// when all seven values match the configured account.
					if (sendmailFrom == "" || sendmailaccount == "" || SenderName == "" || smtpServer == "" || Charset == ""
						|| smtpServer != sSmtp || sendmailFrom != sUserAddr || sendmailaccount != sMailUser || SenderName != sUserName || Charset != sMailCharset
						|| bSmtpSSL != iSmtpSSL || smtpPort != ISmtpPort)
					{
						sendmailFrom = sUserAddr;//判断几个邮件属性是否为空，如果是则使用MessageCenter 服务启动的邮件账号地址
						smtpServer = sSmtp;
						Charset = sMailCharset;
						SenderName = sUserName;
						sendmailaccount = sMailUser;
						bSmtpSSL = iSmtpSSL;
						smtpPort = ISmtpPort;
					}

					bool issendmailSuccess = false;
					string strmessage = "";

					string strresult = this.SendMailByNet(sendmailAddress, emailcontendvalue, Topic, sendmailFrom, SenderName, Content_type, Charset, emailattachmentfiles, smtpServer, bSmtpSSL, smtpPort, sendmailaccount, out strmessage);
					// SendMailByNet reports through a prefix: true: on success, or false: followed
					// by an optional reason such as MailAccountNoFoundOrNotExist.
					if (strresult.Contains("false:"))
					{
						issendmailSuccess = false;
						if (strresult.ToLower().Contains("MailAccountNoFoundOrNotExist".ToLower()))
						{
							ResultInfo failedresout = new ResultInfo();
							ResultInfo notuserresult = new ResultInfo();
							StringBuilder deleteids = new StringBuilder();
							// The timestamp is quoted, its apostrophes doubled and a trailing
							// comma added. Both ClearAuditLogsFromLoacalMessageCenterDBSqlLite and
							// DeleteAllAttacheFilesLogsSqlLite accept this shape.
							deleteids.Append("'" + SendMailDateTime.Replace("'", "''") + "'");
							deleteids.Append(",");
							string updateids = deleteids.ToString();
							//如果邮件账号找不到，不存在，不可用。则把邮件移入邮件发送超过次数或者用户找不到等原因删除。
							try
							{
								//根据日期删除文件夹下的附件
								this.DeleteAllAttacheFilesLogsSqlLite(updateids, "SendMailFailedMessageTable", "");
								failedresout = this.ClearAuditLogsFromLoacalMessageCenterDBSqlLite(updateids, "SendMailFailedMessageTable");
								//根据日期删除文件夹下的附件
								this.DeleteAllAttacheFilesLogsSqlLite(updateids, "SendMailUserNotFoundMessageTable", "");
								notuserresult = this.ClearAuditLogsFromLoacalMessageCenterDBSqlLite(updateids, "SendMailUserNotFoundMessageTable");
							}
							catch (Exception ex)
							{
								OutputDebugStringByNet("MailAccountNoFoundOrNotExist Exception:" + ex.Message.ToString());
							}
							// The record is gone from both failure tables, so the ufmail8 fallback
							// is not tried for it.
							continue;
						}
					}
					if (strresult.Contains("true:"))
					{
						issendmailSuccess = true;
					}
					if (issendmailSuccess)
					{
						emailsuccesscontend.AppendLine(strmessage.ToString());
						UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
						UpdateMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
						OutputDebugStringByNet(emailsuccesscontend.ToString());
					}
					//end sendmail。
					if (!issendmailSuccess)
					{
						string strFailedmessage = "";
						//移除\n\r不支持符号
						string contendvaluestring = Topic;
						contendvaluestring = contendvaluestring.Replace("\r\n", "");
						contendvaluestring = contendvaluestring.Replace("\r", "");
						contendvaluestring = contendvaluestring.Replace("\n", "");
						//Sendmail 附件
						string[] attachmentfilespath = null;
						// A list of one character or less yields no attachments. ; wins over , as
						// the separator, and a single path containing neither still becomes a
						// one-element array.
						if (emailattachmentfiles.Length > 1)
						{
							if (emailattachmentfiles.Contains(";"))
							{
								attachmentfilespath = emailattachmentfiles.Split(';');
							}
							else if (emailattachmentfiles.Contains(","))
							{
								attachmentfilespath = emailattachmentfiles.Split(',');
							}
							else
							{
								attachmentfilespath = emailattachmentfiles.Split(',');
							}
						}

						bool isFailedSuccess = this.SendMailByUfmail8(sendmailAddress, emailcontendvalue, contendvaluestring, attachmentfilespath
														, out strFailedmessage);
						if (isFailedSuccess)
						{
							UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							UpdateMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							emailsuccesscontend.AppendLine(strFailedmessage.ToString());
							OutputDebugStringByNet(emailsuccesscontend.ToString());
						}
						else
						{
							// Both routes failed. Only SendCount rises, and the record stays in
							// its failure table for the next run.
							UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							emailfailedcontend.AppendLine(strFailedmessage.ToString());
							OutputDebugStringByNet(emailfailedcontend.ToString());
						}
					}
				}
			}
			catch (Exception ex)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::SendMailItemItems: " + ex.Message.ToString());
			}
			OutputDebugStringSendMailAdmin("SendMailAdmin::SendMailItemItems: End ");
		}
		/// <summary>
		/// 管理工具删除程序
		/// </summary>
		public static void StartSendMailAdminDeleteByRules()
		{
			// Static cleanup entry point that ReSetResendSetDelayTimeByRules runs on a pool
			// thread. It builds an AuditLogList only to reach the instance helpers. It first
			// removes attachments and rows older than 30 days from all three tables, then prunes
			// again by the configured retention. Finally it queues folder and PDF sweeps, resets
			// isattachfilespacebig and vacuums when the time window allows.
			OutputDebugStringSendMailAdmin("StartSendMailAdminDeleteByRules:Start!");
			AuditLogList m_deletesendmailinfo = new AuditLogList();
			try
			{
				// In each pair the attachments go first, because the attachment helper finds its
				// folders through the rows that the next call removes.
				m_deletesendmailinfo.DeleteAllAttacheFilesLogsByTableSqlLite("SendMailSuccessMessageTable", "TotalDays:>=:30");
				m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailSuccessMessageTable", "TotalDays:>=:30");

				m_deletesendmailinfo.DeleteAllAttacheFilesLogsByTableSqlLite("SendMailFailedMessageTable", "TotalDays:>=:30");
				m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailFailedMessageTable", "TotalDays:>=:30");

				m_deletesendmailinfo.DeleteAllAttacheFilesLogsByTableSqlLite("SendMailUserNotFoundMessageTable", "TotalDays:>=:30");
				m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailUserNotFoundMessageTable", "TotalDays:>=:30");

				int smallbyalltime = GetSmallTimeFromAllTime();

				// Retention above 720 hours (30 days) is capped at the 30-day rule. Shorter
				// retention becomes whole days rounded up: 148 hours gives ceil(6.17) = 7 and the
				// rule TotalDays:>=:7. Anything under 24 hours gives 1 day.
				if (smallbyalltime > 24 * 30)
				{
					m_deletesendmailinfo.DeleteAllAttacheFilesLogsAllContain("TotalDays:>=:30");
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailSuccessMessageTable", "TotalDays:>=:30");
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailFailedMessageTable", "TotalDays:>=:30");
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailUserNotFoundMessageTable", "TotalDays:>=:30");
				}
				else
				{
					int sendcount = 0;
					if (smallbyalltime >= 24)
					{
						sendcount = System.Math.Abs(System.Convert.ToInt32(System.Math.Ceiling((System.Convert.ToDouble(smallbyalltime) / System.Convert.ToDouble(24)))));
					}
					else
					{
						sendcount = 1;
					}

					m_deletesendmailinfo.DeleteAllAttacheFilesLogsAllContain("TotalDays:>=:" + sendcount.ToString());
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailSuccessMessageTable", "TotalDays:>=:" + sendcount.ToString());
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailFailedMessageTable", "TotalDays:>=:" + sendcount.ToString());
					m_deletesendmailinfo.ClearAuditLogsFromLoacalMessageCenterDBByTableSqlLite("SendMailUserNotFoundMessageTable", "TotalDays:>=:" + sendcount.ToString());
				}

				// These sweeps run on pool threads while this method carries on. Each removes
				// files in its folder older than 10 days and then empty subfolders, and each is
				// skipped while MailDebug is "1".
				System.Threading.ThreadPool.QueueUserWorkItem((e) =>
				{

					m_deletesendmailinfo.DeleteTargetLogsAllContainFilesDirectorys(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\logs", 10);
				});

				System.Threading.ThreadPool.QueueUserWorkItem((e) =>
				{

					m_deletesendmailinfo.DeleteTargetLogsAllContainFilesDirectorys(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\attach", 10);
				});

				System.Threading.ThreadPool.QueueUserWorkItem((e) =>
				{

					m_deletesendmailinfo.DeleteTargetLogsAllContainFilesDirectorys(UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\emailattach", 10);
				});

				System.Threading.ThreadPool.QueueUserWorkItem((e) =>
				{
					m_deletesendmailinfo.DeleteTarget3rdProgramesPDFFiles();
				});
				// The flag is reset both here and in the catch, so it is cleared whether or not
				// the cleanup threw.
				m_deletesendmailinfo.UpdateSendmailconfigspacebigSqlLite("SendMailConfig");
				VacuumMsgCenterSendMail();

			}
			catch (System.Exception ex)
			{
				m_deletesendmailinfo.UpdateSendmailconfigspacebigSqlLite("SendMailConfig");
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + ex.Message.ToString());
			}
			OutputDebugStringSendMailAdmin("StartSendMailAdminDeleteByRules:End!");
		}
		/// <summary>
		/// 根据信息中心规则转变时间
		/// </summary>
		public void ReSetResendSetDelayTimeByRules()
		{
			// Timed-job entry. It makes sure the tables exist, retries up to 30 records each from
			// the failed table and the recipient-not-found table, and then hands the rule-based
			// cleanup to the thread pool. Each step has its own try, so one failure does not stop
			// the next step.
			OutputDebugStringByNet("+++++++ReSetResendSetDelayTimeByRules++++++++++");
			try
			{
				InsertMessageCenterDBTableAndDefaultColumnSqlLite();
			}
			catch (Exception exp)
			{
				OutputDebugStringByNet("ReSetResendSetDelayTimeByRules:创建表失败" + exp.Message.ToString());
			}
			try
			{
				this.ReSetResendSetDelayTimeRulesMailByTableSqlLite("SendMailFailedMessageTable", 30);
			}
			catch (Exception exp)
			{
				OutputDebugStringByNet("ReSetResendSetDelayTimeByRules" + exp.Message.ToString());
			}
			try
			{
				this.ReSetResendSetDelayTimeRulesMailByTableSqlLite("SendMailUserNotFoundMessageTable", 30);
			}
			catch (Exception exp)
			{
				OutputDebugStringByNet("ReSetResendSetDelayTimeByRules" + exp.Message.ToString());
			}
			//修改删除规则到其他线程
			try
			{
				System.Threading.ThreadPool.QueueUserWorkItem((e) =>
				{
					AuditLogList.StartSendMailAdminDeleteByRules();
				});
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
			}
		}
		#region 重新发送
		/// <summary>
		/// Manual resend of every checked grid row, in grid order. Rows whose SendCount has already
		/// reached the repeat limit are retired instead of sent. The method stops when no mail
		/// account is configured; otherwise it sends the same way as SendMailItemByItems. A summary
		/// dialog lists successes and failures when at least one row was checked.
		/// </summary>
		public void ReSendMails(string tablename)
		{
			ResultInfo ret = new ResultInfo();
			StringBuilder strSql = new StringBuilder();
			StringBuilder alfailedmail = new StringBuilder();
			StringBuilder allsuccessmail = new StringBuilder();
			bool isselectrowflag = false;//是否选中记录
			string esendcountstring = GetRepeatSendMailCount();
			// The repeat limit is parsed once for the whole run. A non-numeric XML value throws
			// before any row is touched.
			int esendcount = (int.Parse(esendcountstring));
			string requestedtable = tablename;
			foreach (UltraGridRow row in ultraGrid1.Rows)
			{
				// tablename is restored for each row, because the alltable resolution below
				// overwrites it.
				tablename = requestedtable;
				bIsSetup = false;
				//判断客户所选的邮箱，使用哪个邮箱来解析或者发送等
				bool isselect = false;
				if (row.Cells[1] != null && row.Cells[1].AccessibilityObject != null && !string.IsNullOrEmpty(row.Cells[1].AccessibilityObject.Value))
				{
					bool.TryParse(row.Cells[1].AccessibilityObject.Value, out isselect);
				}
				//第二列 是否选择，3：发送时间，4:SMTP服务器，5：SMTPPort[25],6：发件人帐号，7：发件人地址
				//8：状态，9：SendCount ，10：FailedReason ，11：邮件格式，12：邮件标题，13：发送显示名称
				//14：是否SSL，15：字符集编码，16：附件，17：邮件体
				if (isselect)
				{
					isselectrowflag = isselect;
					int isselectvalue = System.Convert.ToInt32(isselect);
					string SendMailDateTime = row.Cells[2].Value.ToString().TrimStart().TrimEnd();
					string smtpServer = row.Cells[3].Value.ToString().TrimStart().TrimEnd();
					int smtpPort = 25;
					if (row.Cells[4].Value.ToString().TrimStart().TrimEnd() != null && row.Cells[4].Value.ToString().TrimStart().TrimEnd() != "")
					{
						smtpPort = System.Convert.ToInt32(row.Cells[4].Value.ToString().TrimStart().TrimEnd());
					}
					else
					{
						smtpPort = 25;
					}
					string sendmailaccount = row.Cells[5].Value.ToString().TrimStart().TrimEnd();
					string sendmailFrom = row.Cells[6].Value.ToString().TrimStart().TrimEnd();
					string sendmailAddress = row.Cells[7].Value.ToString().TrimStart().TrimEnd();
					int taskstatus = 1;
					System.Drawing.Bitmap taskstatusimage = (System.Drawing.Bitmap)row.Cells[8].Value;
					if (taskstatusimage == BMPs[0])
					{
						taskstatus = 0;
					}
					else { taskstatus = 1; }
					// "alltable" is resolved from each row's status icon: success rows go to the
					// success table and everything else to the failed table.
					if (tablename == "alltable" && taskstatus == 0)
					{
						tablename = "SendMailSuccessMessageTable";
					}
					else if (tablename == "alltable" && taskstatus == 1)
					{
						tablename = "SendMailFailedMessageTable";
					}

					int SendCount = 0;
					if (row.Cells[9].Value.ToString().TrimStart().TrimEnd() != null && row.Cells[9].Value.ToString().TrimStart().TrimEnd() != "")
					{
						SendCount = System.Convert.ToInt32(row.Cells[9].Value.ToString().TrimStart().TrimEnd());
					}
					else
					{
						SendCount = 1;
					}
					//根据设置的等于次数进行删除
					if (SendCount >= esendcount)
					{
						try
						{
							// With the limit at 20, a checked row showing SendCount 20 is retired
							// from the failure tables and never appears in the summary. A
							// success-table row here is left alone, since the retire helper
							// ignores other tables.
							this.DeleteMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
						}
						catch (Exception Failededeleteexp)
						{
							System.Diagnostics.Debug.WriteLine("ReSendMails" + Failededeleteexp.Message.ToString());
						}
						continue;
					}

					string FailedReason = row.Cells[10].Value.ToString().TrimStart().TrimEnd();
					if (FailedReason == null || FailedReason == "(null)") { FailedReason = ""; }//修改默认为null值的情况
					string failedreson = FailedReason;
					string Content_type = row.Cells[11].Value.ToString().TrimStart().TrimEnd();
					string Topic = row.Cells[12].Value.ToString().TrimStart().TrimEnd();
					//根据Mail表的编码规则，转换信息，重建发送队列
					string SenderName = row.Cells[13].Value.ToString().TrimStart().TrimEnd();
					int bSSL = 0;
					if (row.Cells[14].Value.ToString().ToLower() == "true")
					{
						bSSL = 1;
					}
					else
					{
						bSSL = 0;
					}
					bool bSmtpSSL = (bSSL == 1) ? true : false;
					string Charset = row.Cells[15].Value.ToString().TrimStart().TrimEnd();
					string Attachmentfiles = row.Cells[16].Value.ToString().TrimStart().TrimEnd();
					if (Attachmentfiles == ";") { Attachmentfiles = ""; }
					string emailattachmentfiles = Attachmentfiles;
					String ContendValue = row.Cells[17].Value.ToString().TrimStart().TrimEnd().Replace("^", (System.Convert.ToChar(39).ToString()));
					ContendValue = ContendValue.TrimStart('\'').TrimEnd('\'');
					string emailcontendvalue = ContendValue;
					if (!bIsSetup)
					{
						GetMailSetup();
					}
					// Settings are reread for every row. When the native side reports no setup, a
					// message box appears and the method returns, skipping the remaining rows and
					// the summary.
					if (!bIsSetup)
					{
						System.Windows.Forms.MessageBox.Show(null, "邮件信息没有配置，请配置对应的邮箱后再试!", "邮件控制台");
						return;
					}
					if (sendmailFrom == "" || sendmailaccount == "" || SenderName == "" || smtpServer == "" || Charset == ""
												|| smtpServer != sSmtp || sendmailFrom != sUserAddr || sendmailaccount != sMailUser || SenderName != sUserName || Charset != sMailCharset
												|| bSmtpSSL != iSmtpSSL || smtpPort != ISmtpPort)
					{
						sendmailFrom = sUserAddr;//判断几个邮件属性是否为空，如果是则使用MessageCenter 服务启动的邮件账号地址
						smtpServer = sSmtp;
						Charset = sMailCharset;
						SenderName = sUserName;
						sendmailaccount = sMailUser;
						bSmtpSSL = iSmtpSSL;
						smtpPort = ISmtpPort;
					}
					bool issendmailSuccess = false;
					string strmessage = "";

					string strresult = this.SendMailByNet(sendmailAddress, emailcontendvalue, Topic, sendmailFrom, SenderName, Content_type, Charset, emailattachmentfiles, smtpServer, bSmtpSSL, smtpPort, sendmailaccount, out strmessage);
					if (strresult.Contains("false:"))
					{
						issendmailSuccess = false;
						if (strresult.ToLower().Contains("MailAccountNoFoundOrNotExist".ToLower()))
						{
							StringBuilder deleteids = new StringBuilder();
							deleteids.Append("'" + SendMailDateTime.Replace("'", "''") + "'");
							deleteids.Append(",");
							string updateids = deleteids.ToString();
							//如果邮件账号找不到，不存在，不可用。则把邮件移入邮件发送超过次数或者用户找不到等原因删除。
							try
							{
								//根据日期删除文件夹下的附件
								this.DeleteAllAttacheFilesLogsSqlLite(updateids, "SendMailFailedMessageTable", "");
								ret = this.ClearAuditLogsFromLoacalMessageCenterDBSqlLite(updateids, "SendMailFailedMessageTable");
								//根据日期删除文件夹下的附件
								this.DeleteAllAttacheFilesLogsSqlLite(updateids, "SendMailUserNotFoundMessageTable", "");
								ret = this.ClearAuditLogsFromLoacalMessageCenterDBSqlLite(updateids, "SendMailUserNotFoundMessageTable");
							}
							catch (Exception ex)
							{
								OutputDebugStringByNet("MailAccountNoFoundOrNotExist Exception:" + ex.Message.ToString());
							}
							continue;
						}
					}
					if (strresult.Contains("true:"))
					{
						issendmailSuccess = true;
					}
					if (issendmailSuccess)
					{
						allsuccessmail.AppendLine(strmessage.ToString());
						UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
						UpdateMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
					}
					//end sendmail。
					if (!issendmailSuccess)
					{
						string strFailedmessage = "";
						//移除\n\r不支持符号
						string contendvaluestring = Topic;
						contendvaluestring = contendvaluestring.Replace("\r\n", "");
						contendvaluestring = contendvaluestring.Replace("\r", "");
						contendvaluestring = contendvaluestring.Replace("\n", "");
						//Sendmail 附件
						string[] attachmentfilespath = null;
						if (emailattachmentfiles.Length > 1)
						{
							if (emailattachmentfiles.Contains(";"))
							{
								attachmentfilespath = emailattachmentfiles.Split(';');
							}
							else if (emailattachmentfiles.Contains(","))
							{
								attachmentfilespath = emailattachmentfiles.Split(',');
							}
							else
							{
								attachmentfilespath = emailattachmentfiles.Split(',');
							}
						}

						bool isFailedSuccess = this.SendMailByUfmail8(sendmailAddress, emailcontendvalue, contendvaluestring, attachmentfilespath
														, out strFailedmessage);
						if (isFailedSuccess)
						{
							UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							UpdateMessageFailedCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							allsuccessmail.AppendLine(strFailedmessage.ToString());
						}
						else
						{
							UpdateMessageCenterDBSqlLite(SendMailDateTime, sendmailAddress, tablename);
							alfailedmail.AppendLine(strFailedmessage.ToString());
						}
					}
				}
			}
			if (isselectrowflag)
			{
				// The summary dialog opens 500 pixels to the right of and 400 pixels below the
				// control's Location.
				sendinfobox sendinfoboxdialog = new sendinfobox(allsuccessmail.ToString(), alfailedmail.ToString());
				int newX = this.Location.X;
				int newY = this.Location.Y;
				sendinfoboxdialog.StartPosition = FormStartPosition.Manual;

				sendinfoboxdialog.Location = new System.Drawing.Point(newX + 500, newY + 400);
				sendinfoboxdialog.ShowDialog();
			}
		}
		#endregion

		/// <summary>
		/// Boolean wrapper around UpdateMessageCenterDBSqlLite for callers that need only success
		/// or failure.
		/// </summary>
		public bool UpdateMsgCenterSendMail(string m_SendMailDateTime, string m_sendmailAddress, string tablename)
		{
			bool ret = false;

			ResultInfo resultresout = UpdateMessageCenterDBSqlLite(m_SendMailDateTime, m_sendmailAddress, tablename);
			ret = resultresout.Result;
			return ret;
		}

		/// <summary>
		/// Sends one message with SmtpClient and returns "true:", or "false:" followed by an
		/// optional reason. m_sendmailsmessage receives a localized line for the summary. Inputs
		/// not taken from the arguments are sMailPassword and, when SSL is on, the process-wide
		/// ServicePointManager settings. Callers in this file act only on the reason
		/// MailAccountNoFoundOrNotExist.
		/// </summary>
		public string SendMailByNet(string m_sendmailAddress, string m_sendmailContendValue, string m_sendmailTopic/*标题*/, string m_sendmailFrom/*发件人邮箱地址*/, string m_sendmailSenderName, string swContend_type,
										   string m_sendmailCharset, string m_sendmailAttachmentFiles,
										   string m_smtpServer, bool m_bSSL, int m_smtpPort, string m_sendmailaccount/*邮件账号*/, out string m_sendmailsmessage)
		{
			bool returnsuccess = false;
			string returnstatus = "";
			string attachfailedreson = "";
			string replaceTopic = m_sendmailTopic.Replace("\r\n", "");
			replaceTopic = replaceTopic.Replace("\r", "");
			replaceTopic = replaceTopic.Replace("\n", "");

			string ReplacedConValue = "";
			// A body with no <html> tag, in any case, is treated as plain text: each \n becomes
			// <br/>, so line breaks survive in the HTML body.
			if (!(m_sendmailContendValue.ToLower().IndexOf("<html>") == -1))//HTML
			{
				//保持不变
				ReplacedConValue = m_sendmailContendValue;
			}
			else
			{
				ReplacedConValue = m_sendmailContendValue.Replace("\n", "<br/>");
			}
			System.Text.Encoding sendemailencoding = System.Text.Encoding.BigEndianUnicode;

			SmtpClient client = new SmtpClient(m_smtpServer);
			if (m_bSSL)
			{
				// ServicePointManager settings apply to the whole process. After one SSL send,
				// later connections also use TLS 1.2 only and this callback, which accepts a
				// certificate only when validation reports no errors.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OurCertificateValidation);
				// Take care for SSL/TLS1.2  
				ServicePointManager.SecurityProtocol =
				   SecurityProtocolType.Tls12;
			}
			// Windows credentials are switched off so that the explicit account set below is used.
			client.UseDefaultCredentials = false;
			if (m_bSSL)
			{
				client.EnableSsl = true;
			}
			else
			{
				client.EnableSsl = false;
			}
			client.Port = m_smtpPort;
			// Network delivery: the message goes directly to m_smtpServer on m_smtpPort.
			client.DeliveryMethod = SmtpDeliveryMethod.Network;
			// The password always comes from the static field filled by GetMailSetup, while the
			// account name is the row's value or the configured one.
			client.Credentials = new System.Net.NetworkCredential(m_sendmailaccount, sMailPassword);
			//检查发件人是否存在
			if (m_sendmailFrom == "")
			{
				// An empty sender stops here, before any network use, and returns false: with the
				// notice text as the reason. The message box blocks the calling thread until it is
				// closed.
				System.Windows.Forms.MessageBox.Show(null, "邮件信息没有配置，请配置对应的邮箱后再试!", "邮件控制台");
				m_sendmailsmessage = "邮件信息没有配置，请配置对应的邮箱后再试!";
				returnstatus = "false:" + "邮件信息没有配置，请配置对应的邮箱后再试";
				return returnstatus;
			}
			// A body or subject shorter than 5 trimmed characters gets five spaces and the current
			// time appended. A subject of Hi, for example, becomes Hi, five spaces, then the time.
			if (ReplacedConValue.Trim().ToString() == "" || ReplacedConValue.Trim().Length < 5)
			{
				ReplacedConValue = ReplacedConValue + "     " + (System.DateTime.Now.ToString());
			}
			if (replaceTopic.Trim().ToString() == "" || replaceTopic.Trim().Length < 5)
			{
				replaceTopic = replaceTopic + "     " + (System.DateTime.Now.ToString());
			}
			System.Net.Mail.MailAddress m_infomaildisname;
			// A sender that MailAddress cannot parse is replaced by a fixed fallback address, and
			// the display name is kept.
			if (ValidateMailAddress(m_sendmailFrom))
			{
				m_infomaildisname = new System.Net.Mail.MailAddress(m_sendmailFrom.Trim(), m_sendmailSenderName);
			}
			else
			{
				m_infomaildisname = new System.Net.Mail.MailAddress("aaa@gallenex.com.cn", m_sendmailSenderName);
			}
			System.Net.Mail.MailMessage msg;
			try
			{
				msg = new System.Net.Mail.MailMessage(m_infomaildisname.Address/*发送人邮箱地址*/, m_sendmailAddress/*收件人邮箱地址*/, replaceTopic/*邮件主题*/,
								ReplacedConValue/*邮件内容*/);
			}
			catch (Exception ex)
			{
				// A receiver list that is no valid address list fails this mail alone.
				m_sendmailsmessage = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailed")
							  + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailedReson") + ex.Message.ToString();
				return "false:";
			}
			if (m_sendmailFrom != null)
			{
			
				// When the sender's address is on one particular public mail domain, the sender
				// also gets a copy of the message.
				if (m_infomaildisname.Address.ToLower().Contains(@"@163.com"))
				{
					System.Net.Mail.MailAddress copyTo = new System.Net.Mail.MailAddress(m_infomaildisname.Address);
					msg.CC.Add(copyTo);
				}
			}
			//邮件优先级
			//设定为：具有较高的优先权.
			msg.Priority = System.Net.Mail.MailPriority.High;

			//邮件主题
			msg.Subject = replaceTopic;

			//附加信息
			msg.From = m_infomaildisname;
			//设置为html格式
			if (m_sendmailContendValue.IndexOf("<html>", StringComparison.OrdinalIgnoreCase) != -1
				|| m_sendmailContendValue.IndexOf("</html>", StringComparison.OrdinalIgnoreCase) != -1)
			{
				msg.IsBodyHtml = true;
			}
			else
			{
				msg.IsBodyHtml = false;
			}
			msg.IsBodyHtml = true;
			//根据邮件服务器表中的相应字段进行编码
			if (m_sendmailCharset.ToUpper() == "UTF-8".ToUpper())
			{
				// UTF-8 and GB2312 are recognised by name, case-insensitively. Any other charset
				// encodes the subject and body as UTF-16.
				msg.SubjectEncoding = System.Text.Encoding.UTF8;
				msg.BodyEncoding = System.Text.Encoding.UTF8;
			}
			else if (m_sendmailCharset.ToUpper() == "GB2312".ToUpper())
			{
				msg.SubjectEncoding = System.Text.Encoding.GetEncoding("GB2312");
				msg.BodyEncoding = System.Text.Encoding.GetEncoding("GB2312");
			}
			else
			{
				msg.SubjectEncoding = System.Text.Encoding.Unicode;
				msg.BodyEncoding = System.Text.Encoding.Unicode;
			}
			//邮件头的其他信息
			msg.Headers.Add("X-Priority", "3");
			// The message carries fixed priority and mailer headers, and asks for a delivery
			// notification on success.
			msg.Headers.Add("X-MSMail-Priority", "Normal");
			msg.Headers.Add("X-Mailer", "Microsoft Outlook Express 6.00.2900.2869");
			msg.Headers.Add("X-MimeOLE", "Produced By Microsoft MimeOLE V6.00.2900.2869");
			msg.Headers.Add("ReturnReceipt", "1");
			msg.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;

			//从数据库中读取附件
			string[] attachmentfilesarray = null;
			// The attachment list is split by the same rule as in the batch path. Paths that do
			// not exist are skipped silently, so a missing file never blocks the send.
			if (m_sendmailAttachmentFiles.Length > 1)
			{
				if (m_sendmailAttachmentFiles.Contains(";"))
				{
					attachmentfilesarray = m_sendmailAttachmentFiles.Split(';');
				}
				else if (m_sendmailAttachmentFiles.Contains(","))
				{
					attachmentfilesarray = m_sendmailAttachmentFiles.Split(',');
				}
				else
				{
					attachmentfilesarray = m_sendmailAttachmentFiles.Split(',');
				}
			}
			if (attachmentfilesarray != null && attachmentfilesarray.Length != 0)
			{
				foreach (string attachfilename in attachmentfilesarray)
				{
					if (attachfilename != "" && System.IO.File.Exists(attachfilename))
					{
						// Each file goes as base64 application/octet-stream, carrying its own
						// creation, write and access times, with its name in the body encoding.
						System.Net.Mail.Attachment data = new System.Net.Mail.Attachment(attachfilename.ToString(), "application/octet-stream");
						System.Net.Mime.ContentDisposition disposition = data.ContentDisposition;
						disposition.CreationDate = System.IO.File.GetCreationTime(attachfilename);
						disposition.ModificationDate = System.IO.File.GetLastWriteTime(attachfilename);
						disposition.ReadDate = System.IO.File.GetLastAccessTime(attachfilename);
						data.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
						data.NameEncoding = msg.BodyEncoding;
						msg.Attachments.Add(data);
					}
				}
			}
			if (string.IsNullOrEmpty(m_smtpServer))
			{
				OutputDebugStringByNet("请检查应用服务器设置里面的邮件设置等信息是否正确！");
			}
			try
			{
				OutputDebugStringByNet("SmtpClient开始发送邮件");
				OutputDebugStringByNet(msg.From.ToString());
				OutputDebugStringByNet(msg.To[0].ToString());
				// The send runs only when the named status check returns "1". Otherwise, and after
				// any send exception, that name is set to "1" through SetEmailRegistry and this
				// attempt is reported as failed.
				string strmessgaecenter = UFIDA.U8.Pub.MessageCenter.MailSender.CheckMailConnfigStatus("SendMailByNetSendMailAdmin");
				if (strmessgaecenter == "1")
				{
					client.Send(msg);
					// Disposing the attachments and the message releases the attachment files,
					// which this process held open while sending.
					msg.Attachments.Dispose();
					msg.Dispose();
					OutputDebugStringByNet("SendMailSuccess");
					OutputDebugStringByNet("SmtpClient完成发送邮件");
					m_sendmailsmessage = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + " " + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToSuccess");//"已经发送到:"
					returnsuccess = true;
				}
				else
				{
					UFIDA.U8.Pub.MessageCenter.MailSender.SetEmailRegistry("SendMailByNetSendMailAdmin", "1");
					m_sendmailsmessage = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailed")
																		+ ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailedReson");
					returnsuccess = false;
				}
			}
			catch (Exception ex)
			{
				UFIDA.U8.Pub.MessageCenter.MailSender.SetEmailRegistry("SendMailByNetSendMailAdmin", "1");
				msg.Attachments.Dispose();
				msg.Dispose();
				// A closed connection in the inner exception is logged with a hint to switch to
				// port 587 for STARTTLS.
				if (ex.InnerException != null && ex.InnerException.Message.ToString().Contains("net_io_connectionclosed"))
				{
					OutputDebugStringByNet("SendMailBy_SendMailAdmin建议::更换SMTP端口号为 587，来支持STARTTLS加密方式。");
				}
				OutputDebugStringByNet("SendMailBy_SendMailAdmin,Now BY ufmail8.dll::Exception::" + ex.Message.ToString());
				// Any of three fixed phrases in the error text, or a matching rule in the XML
				// file, marks the recipient account as missing. Callers then drop the record
				// instead of retrying it.
				string failedreson = IsNeedDeleteFromSendMailFailedMessageTable(m_smtpServer, m_sendmailAddress, ex.Message.ToString());
				if (ex.Message.ToString().Contains("User not found:") || ex.Message.ToString().Contains("user locked") || ex.Message.ToString().Contains("邮箱不可用") || failedreson.StartsWith("TRUE:"))
				{
					OutputDebugStringByNet("Exception: 接收方邮箱账号找不到,不可用,或者不存在。");
					returnsuccess = false;
					attachfailedreson = "MailAccountNoFoundOrNotExist";
				}
				m_sendmailsmessage = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailed")
							  + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailedReson") + ex.Message.ToString();
				returnsuccess = false;
			}
			if (!returnsuccess)
			{
				returnstatus = "false:" + attachfailedreson;
			}
			if (returnsuccess)
			{
				returnstatus = "true:";
			}
			return returnstatus;
		}

		/// <summary>
		/// 管控是否需要删除 
		/// </summary>
		/// <returns></returns>
		public static string IsNeedDeleteFromSendMailFailedMessageTable(string smtpServer, string sendmailAddress, string sendmailError)
		{
			// Decides from the XML rules whether a send error means the recipient account does not
			// exist. A node matches when its ReturnMessage text occurs in the error and either its
			// mailExition text occurs in the recipient address or its mailServer text occurs in
			// the SMTP server, all compared in lower case. Returns "TRUE:" on any match, otherwise
			// "FALSE:", also when the file is missing or unreadable.
			string ret = "";
			bool flag = false;
			System.Diagnostics.Debug.WriteLine("IsNeedDeleteFromSendMailFailedMessageTable Start ");
			string strXmlDeleteRules = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\MsgCenterSendMail.XML";
			if (System.IO.File.Exists(strXmlDeleteRules))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strXmlDeleteRules);
					XmlNodeList xnlIdentify = doc.SelectNodes("MsgCenterSendMail/mailDealWith/ReveiveMailNotExist");
					foreach (XmlNode xnIdentify in xnlIdentify)
					{
						string strmailServername = xnIdentify.Attributes["mailExition"].Value.ToString().Trim();
						string strmailAddressName = xnIdentify.Attributes["mailServer"].Value.ToString().Trim();
						string strmailReturnMessage = xnIdentify.Attributes["ReturnMessage"].Value.ToString().Trim();
						// A node with an empty ReturnMessage never matches, because every error
						// text would contain an empty string.
						if (strmailServername != "" && strmailReturnMessage != "")
						{
							if (sendmailAddress.ToLower().Contains(strmailServername.ToLower()) && sendmailError.ToLower().Contains(strmailReturnMessage.ToLower()))
							{
								flag = true;
							}
						}
						if (strmailAddressName != "" && strmailReturnMessage != "")
						{
							if (smtpServer.ToLower().Contains(strmailAddressName.ToLower()) && sendmailError.ToLower().Contains(strmailReturnMessage.ToLower()))
							{
								flag = true;
							}
						}
					}
				}
				catch (Exception exp)
				{
					// A node missing one of the three attributes throws and ends the scan. Matches
					// found before that node still count.
					log.DebugFormat("IsNeedDeleteFromSendMailFailedMessageTable: {0}", exp.Message.ToString());
				}
			}
			if (flag)
			{
				ret = "TRUE:";
			}
			if (!flag)
			{
				ret = "FALSE:";
			}
			System.Diagnostics.Debug.WriteLine("IsNeedDeleteFromSendMailFailedMessageTable end ");
			return ret;
		}

		/// <summary>
		/// 按注册表中设置的延时（毫秒）等待，未设置时不等待
		/// </summary>
		public static void SetDelayTime()
		{
			// Sleeps for the number of milliseconds stored as MailDelay under the Login key. A
			// missing key, a missing value or 0 means no wait. A registry error counts as 0, but a
			// value that is not an integer throws from int.Parse, which sits outside the try.
			string registost = "SOFTWARE\\\\SELSARO\\\\WF\\\\V8.700\\\\Login";//注册表地址
			string delaytimes = "MailDelay";
			string m_delaytime = "";
			try
			{
				using (RegistryKey hklm = Registry.LocalMachine)
				{
					using (RegistryKey hklmSoftware = hklm.OpenSubKey(registost))
					{
						if (hklmSoftware != null && hklmSoftware.GetValue(delaytimes) != null)
						{
							if (hklmSoftware.GetValue(delaytimes) != null)
							{
								//获取延时时间
								m_delaytime = hklmSoftware.GetValue(delaytimes).ToString();
							}
							else
							{
								//获取延时时间
								m_delaytime = "0";
							}
						}
					}
				}
			}
			catch
			{
				//获取延时时间
				m_delaytime = "0";
			}
			int delaytime = 0;
			if (m_delaytime != "" && m_delaytime != null && m_delaytime != "0")
			{
				delaytime = int.Parse(m_delaytime);
			}
			else
			{
				delaytime = 0;
			}
			System.Threading.Thread.Sleep(delaytime);
		}
		/// <summary>
		/// 证书验证
		/// </summary>
		/// <param name="s"></param>
		/// <param name="certificate"></param>
		/// <param name="chain"></param>
		/// <param name="sslPolicyErrors"></param>
		/// <returns></returns>
		private static bool OurCertificateValidation(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Returns true only when validation reported no errors at all. A name mismatch or an
			// untrusted chain makes the SSL send fail.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public bool SendMailByUfmail8(string m_sendmailAddress, string m_sendmailContendValue, string m_subject, string[] m_attachList, out string m_sendmessage)
		{
			// Second sending route, through ufmail8.dll, used after SendMailByNet fails. It opens
			// a session, adds each existing attachment, sends once as type 4 with content type
			// text/html, and closes the session. Only a SendMail return of 1 counts as success. A
			// failed IniSend or AddFile is logged and the send is still attempted, and the native
			// error text comes back through a StringBuilder of capacity 200.
			bool ret = false;
			try
			{
				int iStatus = IniSend();
				int nRet = 0;

				StringBuilder sbError = new StringBuilder();
				StringBuilder sbsucmessgage = new StringBuilder();
				if (iStatus != 1)
				{
					OutputDebugStringByNet("邮件服务初始化失败");
				}
				//附件操作
				if (m_attachList != null && m_attachList.Length != 0)
				{
					foreach (string attachfilename in m_attachList)
					{
						if (attachfilename != "" && System.IO.File.Exists(attachfilename))
						{
							nRet = AddFile(attachfilename);
							if (nRet != 1)
							{
								OutputDebugStringByNet("附件加载失败");
							}
						}
					}
				}
				//邮件发送操作
				StringBuilder msg = new StringBuilder(200);
				nRet = SendMail(4/*sendmailtype*/,
								m_sendmailAddress,
								@"text/html", 
								m_sendmailContendValue/*邮件正文内容*/,
								m_subject/*邮件主题*/,
								msg);
				if (nRet == 1)
				{
					sbsucmessgage.AppendLine(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + " " + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToSuccess"));//"已经发送到:"
					m_sendmessage = sbsucmessgage.ToString();
					ret = true;
					OutputDebugStringByNet("ufmail8.Sendmail 邮件发送成功:" + m_sendmailAddress);
				}
				else
				{
					sbError.AppendLine("发送到:" + m_sendmailAddress + " 邮箱失败");
					sbError.AppendLine("失败原因:" + msg.ToString());
					m_sendmessage = sbError.ToString();
					OutputDebugStringByNet(m_sendmessage);
					ret = false;
					OutputDebugStringByNet("ufmail8.Sendmail 邮件发送地址:" + m_sendmailAddress);
				}
				int iStatus2 = CloseSend();
			}
			catch (System.Exception exp)
			{
				CloseSend();
				OutputDebugStringByNet("SendMailByUfmail8" + exp.Message.ToString());
				m_sendmessage = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptTo") + m_sendmailAddress + ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptToFailed");//"已经发送到:"//失败
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// 此方法用来检查发信人的电子邮件格式是否正确
		/// </summary>
		/// <param name="sender">邮箱地址</param>
		/// <returns>true:地址正确/false:地址错误</returns>
		private static bool ValidateMailAddress(string sender)
		{
			// Returns false when MailAddress rejects the text: FormatException for a malformed
			// address, ArgumentException (which includes ArgumentNullException) for null or empty
			// input.
			try
			{
				System.Net.Mail.MailAddress newMail = new System.Net.Mail.MailAddress(sender);
				if (newMail != null)
				{
					return true;
				}
				return false;
			}
			catch (System.FormatException)
			{
				return false;
			}
			catch (System.ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// 根据表中的信息删除全部成功日志的附件。
		/// </summary>
		public void DeleteALLSuccessTableLogsAttachfiles()
		{
			// Collects the timestamp in cell 2 of every row showing the success icon, quoted and
			// comma-joined, and removes those records' attachment files and folders. The database
			// rows are left for the caller to delete, and an empty grid returns at once.
			ResultInfo ret = new ResultInfo();
			StringBuilder strSql = new StringBuilder();
			bool issuccessstatus = false;
			if (this.ultraGrid1.Rows.Count == 0)
			{
				return;
			}
			string ids;
			foreach (UltraGridRow row in this.ultraGrid1.Rows)
			{
				if (row.Cells[8] != null)
				{
					System.Drawing.Bitmap taskstatusimage = (System.Drawing.Bitmap)row.Cells[8].Value;
					if (taskstatusimage == BMPs[0])
					{
						issuccessstatus = true;
					}
					else { issuccessstatus = false; }
				}
				if (issuccessstatus)
				{
					// Apostrophes are not doubled here. The list goes only to
					// DeleteAllAttacheFilesLogsSqlLite, which strips apostrophes and passes each
					// value as a parameter.
					strSql.Append("'" + row.Cells[2].Value.ToString().TrimStart().TrimEnd() + "'");
					strSql.Append(",");
				}
			}
			ids = strSql.ToString();
			if (ids.Length > 0)
			{
				// Drops the trailing comma, so 'a','b', becomes 'a','b'.
				ids = ids.Substring(0, (ids.Length - 1));
			}
			if (ids != "")
			{
				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailSuccessMessageTable", "");
			}
		}
		/// <summary>
		/// 根据表中的信息删除全部失败日志的附件。
		/// </summary>
		public void DeleteALLFailedTableLogsAttachfiles()
		{
			// Mirror of the success version: every row without the success icon is collected. Both
			// failure tables are searched for attachments, because such a row may come from either
			// one.
			ResultInfo ret = new ResultInfo();
			StringBuilder strSql = new StringBuilder();
			//发送删除未发送成功的邮件
			bool issuccessstatus = false;
			if (this.ultraGrid1.Rows.Count == 0)
			{
				return;
			}
			string ids;
			foreach (UltraGridRow row in this.ultraGrid1.Rows)
			{
				if (row.Cells[8] != null)
				{
					System.Drawing.Bitmap taskstatusimage = (System.Drawing.Bitmap)row.Cells[8].Value;
					if (taskstatusimage == BMPs[0])
					{
						issuccessstatus = false;
					}
					else { issuccessstatus = true; }
				}
				if (issuccessstatus)
				{
					strSql.Append("'" + row.Cells[2].Value.ToString().TrimStart().TrimEnd() + "'");
					strSql.Append(",");
				}
			}
			ids = strSql.ToString();
			if (ids.Length > 0)
			{
				ids = ids.Substring(0, (ids.Length - 1));
			}
			if (ids != "")
			{
				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailFailedMessageTable", "");
				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailUserNotFoundMessageTable", "");
			}
		}

		public void DeleteALLTableLogs()
		{
			// Deletes the checked rows and their attachments from all three tables after a Yes/No
			// confirmation. With nothing checked the list stays shorter than two characters and
			// only a notice appears. Only the result of the last table's delete reaches the error
			// box.
			ResultInfo ret = new ResultInfo();
			StringBuilder strSql = new StringBuilder();
			foreach (UltraGridRow row in this.ultraGrid1.Rows)
			{
				bool isselect = false;
				if (row.Cells[1] != null && row.Cells[1].AccessibilityObject != null && !string.IsNullOrEmpty(row.Cells[1].AccessibilityObject.Value))
				{
					bool.TryParse(row.Cells[1].AccessibilityObject.Value, out isselect);
				}
				if (isselect)
				{
					strSql.Append("'" + row.Cells[2].Value.ToString().TrimStart().TrimEnd().Replace("'", "''") + "'");
					strSql.Append(",");
				}
			}
			string ids;
			ids = strSql.ToString();
			if (ids.Length < 2)
			{
				System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.notasksel"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
			}
			else if (System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditloglist.001"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				ids = ids.Substring(0, (ids.Length - 1));

				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailSuccessMessageTable", "");
				ret = ClearAuditLogsFromLoacalMessageCenterDBSqlLite(ids, "SendMailSuccessMessageTable");

				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailFailedMessageTable", "");
				ret = ClearAuditLogsFromLoacalMessageCenterDBSqlLite(ids, "SendMailFailedMessageTable");

				this.DeleteAllAttacheFilesLogsSqlLite(ids, "SendMailUserNotFoundMessageTable", "");
				ret = ClearAuditLogsFromLoacalMessageCenterDBSqlLite(ids, "SendMailUserNotFoundMessageTable");


				if (!ret.Result)
				{
					System.Windows.Forms.MessageBox.Show(ret.Message);
				}
			}
		}
		/// <summary>
		/// 删除发送成功和发送失败的日志
		/// </summary>
		public void DeleteLogs(string tablename)
		{
			// Same flow as DeleteALLTableLogs, restricted to the one table named by the caller.
			ResultInfo ret = new ResultInfo();
			StringBuilder strSql = new StringBuilder();
			foreach (UltraGridRow row in this.ultraGrid1.Rows)
			{
				bool isselect = false;
				if (row.Cells[1] != null && row.Cells[1].AccessibilityObject != null && !string.IsNullOrEmpty(row.Cells[1].AccessibilityObject.Value))
				{
					bool.TryParse(row.Cells[1].AccessibilityObject.Value, out isselect);
				}
				if (isselect)
				{
					strSql.Append("'" + row.Cells[2].Value.ToString().TrimStart().TrimEnd().Replace("'", "''") + "'");
					strSql.Append(",");
				}
			}
			string ids;
			ids = strSql.ToString();
			if (ids.Length < 2)
			{
				System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.notasksel"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
			}
			else if (System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditloglist.001"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				ids = ids.Substring(0, (ids.Length - 1));
				this.DeleteAllAttacheFilesLogsSqlLite(ids, tablename, "");
				ret = ClearAuditLogsFromLoacalMessageCenterDBSqlLite(ids, tablename);
				if (!ret.Result)
				{
					System.Windows.Forms.MessageBox.Show(ret.Message);
				}
			}
		}
		/// <summary>
		/// 根据表信息删掉所选邮件的附件和记录。
		/// </summary>
		public void DeleteAllAttacheFilesLogsSqlLite(string idsdateimes, string tablename, string strDeleteRules)
		{
			// Removes attachment files and folders for a comma-separated list of timestamps, which
			// may be quoted. An entry is used only if it passes strDeleteRules (an empty rule
			// passes everything) and a folder named after it exists under EmailAttachFile. The
			// row's attachment list is then read from tablename, and each existing path and the
			// folder are collected once. The actual deletes run later on a pool thread.
			string[] alldatetimesplits = null;
			// Input of two characters or fewer, such as '' or an empty string, is ignored.
			if (idsdateimes.Length > 2)
			{
				alldatetimesplits = idsdateimes.Split(',');
			}
			if (alldatetimesplits == null || alldatetimesplits.Length == 0)
			{
				return;
			}
			List<string> m_allSendMailDateTimeFiles = new List<string>();
			List<string> m_allSendMailDateTimeDirectorys = new List<string>();
			foreach (var SendMailDateTime in alldatetimesplits)
			{
				string filedatetimes = SendMailDateTime.TrimEnd().TrimStart().Replace("'", "");
				// Folder naming: colons and spaces in the timestamp become dashes, so yyyy-MM-dd
				// HH:mm:ss:fff maps to the folder yyyy-MM-dd-HH-mm-ss-fff. An empty trailing entry
				// from a final comma matches no row in the query below.
				string deletefiledate = filedatetimes.Replace(":", "-").Replace(" ", "-");
				string deletedir = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + @"\EmailAttachFile\" + deletefiledate;
				// The rule and the folder's existence are checked first, so the database is opened
				// only for entries that have something to delete.
				if (!DeleteRules(strDeleteRules, filedatetimes))
				{
					continue;
				}
				if (!System.IO.Directory.Exists(deletedir))
				{
					continue;
				}
				string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";
				using (var cn = new System.Data.SQLite.SQLiteConnection(EngineLogBook.SqLitePath(strLocalMessageCenterDatabse)))
				{
					cn.Open();
					cn.DefaultTimeout = 300;
					if (cn.State != ConnectionState.Open)
					{
						cn.Open();
					}
					try
					{
						var command = cn.CreateCommand();
						// LIKE with a value that has no wildcards works as equality here. The
						// value is passed as a parameter after its apostrophes were stripped.
						string strSelectSQL = "select sendmailAttachmentFiles from " + tablename + " where SendMailDateTime like @SendMailDateTime";
						OutputDebugStringSendMailAdmin("#########DeleteAllAttacheFilesLogsSqlLite GetALL sendmailAttachmentFiles = ############ ");
						OutputDebugStringSendMailAdmin(strSelectSQL);
						command.CommandText = strSelectSQL;
						command.Parameters.AddWithValue("@SendMailDateTime", filedatetimes);
						System.Data.SQLite.SQLiteDataReader dataReader = command.ExecuteReader();
						while (dataReader.Read())
						{
							OutputDebugStringSendMailAdmin(" Start Read Every Row sendmailAttachmentFiles ");
							string sendmailAttachmentFiles = dataReader["sendmailAttachmentFiles"].ToString().TrimStart().TrimEnd();
							// An attachment list of two characters or fewer counts as empty, but
							// the record's folder is still collected in the else branch.
							if (sendmailAttachmentFiles != null && sendmailAttachmentFiles != "" && sendmailAttachmentFiles.Length > 2)
							{
								string[] alldeletefilesplits = null;
								if (sendmailAttachmentFiles.Length > 1)
								{
									if (sendmailAttachmentFiles.Contains(";"))
									{
										alldeletefilesplits = sendmailAttachmentFiles.Split(';');
									}
									else if (sendmailAttachmentFiles.Contains(","))
									{
										alldeletefilesplits = sendmailAttachmentFiles.Split(',');
									}
									else
									{
										alldeletefilesplits = sendmailAttachmentFiles.Split(',');
									}
								}
								if (alldeletefilesplits.Length == 0) { continue; }
								foreach (var deletefile in alldeletefilesplits)
								{
									if (System.IO.File.Exists(deletefile))
									{
										if (!m_allSendMailDateTimeFiles.Contains(deletefile))
										{
											m_allSendMailDateTimeFiles.Add(deletefile);
										}
									}
								}
								if (System.IO.Directory.Exists(deletedir))
								{
									if (!m_allSendMailDateTimeDirectorys.Contains(deletedir))
									{
										m_allSendMailDateTimeDirectorys.Add(deletedir);
									}
								}
							}
							else
							{
								if (System.IO.Directory.Exists(deletedir))
								{
									if (!m_allSendMailDateTimeDirectorys.Contains(deletedir))
									{
										m_allSendMailDateTimeDirectorys.Add(deletedir);
									}
								}
							}
							OutputDebugStringSendMailAdmin("#########sendmailAttachmentFiles = ############ " + sendmailAttachmentFiles);
						}
						dataReader.Close();
					}
					catch (System.Exception ex)
					{
						// A query failure is logged and this entry's files are not collected.
						// Later entries still run, each on a fresh connection.
						cn.Close();
						cn.Dispose();
						OutputDebugStringSendMailAdmin("SendMailAdmin::" + "DeleteAllAttacheFilesLogsSqlLite:" + ex.Message.ToString());
					}
					finally
					{
						if (cn != null) cn.Close();
					}
				}
			}
			System.Threading.ThreadPool.QueueUserWorkItem((e) =>
			{
				// The files go before their folders, on the same thread: a folder's own delete
				// stops at a file that another thread removed under it.
				DeleteFiles(m_allSendMailDateTimeFiles);
				DeleteDirectorys(m_allSendMailDateTimeDirectorys);
			});
		}

		/// <summary>
		/// 删除对应的日志文件
		/// </summary>
		private static void DeleteFiles(List<string> m_NeedDeleteFiles)
		{
			// Attributes are reset to Normal before each delete, so read-only files are removed as
			// well. Each failure is logged and the loop goes on.
			if (m_NeedDeleteFiles.Count > 0)
			{
				foreach (string m_deletefile in m_NeedDeleteFiles)
				{
					try
					{
						if (System.IO.File.Exists(m_deletefile))
						{
							System.IO.File.SetAttributes(m_deletefile, System.IO.FileAttributes.Normal);
							System.IO.File.Delete(m_deletefile);
						}
					}
					catch (Exception exp)
					{
						OutputDebugStringSendMailAdmin("DeleteFiles: " + m_deletefile);
						OutputDebugStringSendMailAdmin("#########Delete File = ############ " + exp.Message.ToString());
					}
				}
			}
		}

		private static void DeleteDirectorys(List<string> m_NeedDeleteDirectorys)
		{

			// Passes each collected folder that still exists to DeleteDirectoryLogs. A failure on
			// one folder is logged and the loop continues.
			if (m_NeedDeleteDirectorys.Count > 0)
			{
				foreach (string m_deletedir in m_NeedDeleteDirectorys)
				{
					try
					{
						if (System.IO.Directory.Exists(m_deletedir))
						{
							DeleteDirectoryLogs(m_deletedir);
						}
					}
					catch (Exception exp)
					{
						OutputDebugStringSendMailAdmin("DeleteDirectorys: " + m_deletedir);
						OutputDebugStringSendMailAdmin("#########Delete Directory = ############ " + exp.Message.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Evaluates a rule of the form Key:Op:Value against a timestamp; TotalDays:&gt;=:30 is
		/// true when the timestamp is at least 30 days before now. Only TotalDays and TotalHours
		/// with &gt;= are recognised. Any other key or operator, a rule with fewer than three
		/// parts, or an unparsable timestamp gives false. An empty rule gives true and an empty
		/// timestamp false, checked in that order.
		/// </summary>
		private bool DeleteRules(string strDeleteRules, string m_datetime)
		{
			bool ret = false;
			if (strDeleteRules == "")
			{
				ret = true;
				return ret;
			}
			if (m_datetime == "")
			{
				ret = false;
				return ret;
			}
			DateTime nowtime = DateTime.Now;
			try
			{
				string changedmdatatime = "";
				// Table timestamps contain dashes. Only the first three colon-separated pieces are
				// kept, so yyyy-MM-dd HH:mm:ss:fff becomes yyyy-MM-dd HH:mm:ss.
				if (m_datetime.Contains("-"))
				{
					string[] splitmddate = m_datetime.Split(':');
					changedmdatatime = splitmddate[0] + ":" + splitmddate[1] + ":" + splitmddate[2];
				}
				else
				{
					// Timestamps rebuilt from folder names use colons throughout, such as
					// yyyy:MM:dd:HH:mm:ss:fff. Six or more pieces give a date and time; fewer give
					// only the date.
					string[] splitmddate = m_datetime.Split(':');
					if (splitmddate.Length < 6)
					{
						changedmdatatime = splitmddate[0] + "-" + splitmddate[1] + "-" + splitmddate[2];
					}
					else
					{
						changedmdatatime = splitmddate[0] + "-" + splitmddate[1] + "-" + splitmddate[2] + " " + splitmddate[3] + ":" + splitmddate[4] + ":" + splitmddate[5];
					}
				}
				// Convert.ToDateTime parses with the current culture. A failure lands in the catch
				// and the rule returns false.
				DateTime datetimevalue = System.Convert.ToDateTime(changedmdatatime);
				string[] splitstrDeleteRules = strDeleteRules.Split(':');
				if (splitstrDeleteRules.Length > 0 && splitstrDeleteRules.Length < 3)
				{
					ret = false;
					return ret;
				}
				string key = splitstrDeleteRules[0].ToString();
				string keyvaluecompare = splitstrDeleteRules[1].ToString();
				string keyvalue = splitstrDeleteRules[2].ToString();
				if (key == "TotalDays" && keyvaluecompare == ">=")
				{
					// The Value part is read with int.Parse. A non-integer value throws and the
					// rule evaluates to false.
					if ((nowtime - datetimevalue).TotalDays >= int.Parse(keyvalue))
					{
						ret = true;
					}

				}
				if (key == "TotalHours" && keyvaluecompare == ">=")
				{
					if ((nowtime - datetimevalue).TotalHours >= int.Parse(keyvalue))
					{
						ret = true;
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin(" DeleteRules " + exp.Message.ToString());
				ret = false;
			}
			return ret;
		}
		/// <summary>
		/// 根据SendMailDateTime删除所有附件
		/// </summary>
		/// <param name="tablename"></param>
		/// <param name="strDeleteRules"></param>
		public void DeleteAllAttacheFilesLogsByTableSqlLite(string tablename, string strDeleteRules)
		{
			// Gathers every SendMailDateTime longer than 24 characters in the table, unquoted and
			// comma-joined with a trailing comma. It passes them with the rule to
			// DeleteAllAttacheFilesLogsSqlLite. A read error is logged, and the values gathered so
			// far are still processed.
			string idsdateimes = "";
			string strLocalMessageCenterDatabse = "Data Source=" + UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + "\\MsgCenterSendMail.dll" + " ;Version=3;";
			try
			{
				using (var cn = new System.Data.SQLite.SQLiteConnection(EngineLogBook.SqLitePath(strLocalMessageCenterDatabse)))
				{
					cn.Open();
					cn.DefaultTimeout = 300;
					if (cn.State != ConnectionState.Open)
					{
						cn.Open();
					}
					try
					{
						var command = cn.CreateCommand();
						string strSelectSQL = "select SendMailDateTime from " + tablename + "";
						OutputDebugStringSendMailAdmin("#########DeleteAllAttacheFilesLogsByTableSqlLite GetALL SendMailDateTime = ############ ");
						OutputDebugStringSendMailAdmin(strSelectSQL);
						command.CommandText = strSelectSQL;
						System.Data.SQLite.SQLiteDataReader dataReader = command.ExecuteReader();
						OutputDebugStringSendMailAdmin(" Start Read Every  SendMailDateTime Start");
						while (dataReader.Read())
						{
							string SendMailDateTime = dataReader["SendMailDateTime"].ToString().TrimStart().TrimEnd();
							if (SendMailDateTime != null && SendMailDateTime != "" && SendMailDateTime.Length > 24)
							{
								idsdateimes = SendMailDateTime + "," + idsdateimes;
							}
						}
						dataReader.Close();
						OutputDebugStringSendMailAdmin(" Start Read Every  SendMailDateTime End");
					}
					catch (System.Exception ex)
					{
						cn.Close();
						cn.Dispose();
						OutputDebugStringSendMailAdmin("SendMailAdmin::" + "DeleteAllAttacheFilesLogsByTableSqlLite:" + ex.Message.ToString());
					}
					finally
					{
						if (cn != null) cn.Close();
					}
				}
				this.DeleteAllAttacheFilesLogsSqlLite(idsdateimes, tablename, strDeleteRules);
			}
			catch (System.Exception ex)
			{
				OutputDebugStringSendMailAdmin(" DeleteAllAttacheFilesLogsByTableSqlLite:" + ex.Message.ToString());
			}
		}
		/// <summary>
		/// 根据目录删除所有附件
		/// </summary>
		public void DeleteAllAttacheFilesLogsAllContain()
		{
			// Removes every folder below EmailAttachFile, at any depth, together with its files.
			// It consults neither the database nor any rule, and the EmailAttachFile folder itself
			// stays.
			try
			{
				string deletedir = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + @"\EmailAttachFile";
				if (!System.IO.Directory.Exists(deletedir))
				{
					return;
				}
				string[] currentsimdir = Directory.GetDirectories(@deletedir, "*", System.IO.SearchOption.AllDirectories);
				foreach (string dir in currentsimdir)
				{
					if (Directory.Exists(dir))
					{
						DeleteDirectoryLogs(dir);
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("DeleteAllAttacheFilesLogsAllContain:" + exp.Message.ToString());
			}
		}

		/// <summary>
		/// 根据目录删除所有附件
		/// </summary>
		public void DeleteAllAttacheFilesLogsAllContain(string strDeleteRules)
		{
			// Rule-driven variant. Each folder name below EmailAttachFile is turned back into a
			// timestamp and checked with DeleteRules. A matching folder has its files and empty
			// subfolders removed through DeleteTargetLogsAllContainFilesDirectorys with an age of
			// 0 days, which covers every file last written before now.
			string deletedir = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallPath() + @"\EmailAttachFile";
			if (!System.IO.Directory.Exists(deletedir))
			{
				return;
			}
			try
			{
				string[] currentsimdir = Directory.GetDirectories(@deletedir, "*", System.IO.SearchOption.AllDirectories);
				foreach (string dir in currentsimdir)
				{
					if (Directory.Exists(dir))
					{
						string currentdir = System.IO.Path.GetFileName(dir);
						// Dashes become colons, so a folder name shaped yyyy-MM-dd-HH-mm-ss-fff
						// turns into yyyy:MM:dd:HH:mm:ss:fff, which DeleteRules reads in its colon
						// branch.
						string md = currentdir.TrimEnd().TrimStart().Replace("-", ":").Replace("-", " ");
						if (DeleteRules(strDeleteRules, md))
						{
							this.DeleteTargetLogsAllContainFilesDirectorys(dir, 0);
						}
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("DeleteAllAttacheFilesLogsAllContain:" + exp.Message.ToString());
			}
		}
		/// <summary>
		/// 根据目录删除所有日志目录、无内容的目录
		/// </summary>
		/// <param name="m_targetdir"></param>
		/// <param name="m_DayCount"></param>
		public void DeleteTargetLogsAllContainFilesDirectorys(string m_targetdir, int m_DayCount)
		{
			// Age-based sweep of one folder tree: files last written more than m_DayCount days ago
			// are deleted first, then empty subfolders. The whole sweep is skipped while the
			// MailDebug check returns "1".
			string ret = UFIDA.U8.Pub.MessageCenter.MailSender.CheckMailRegistry("MailDebug");
			if (ret == "1") { return; }
			try
			{
				this.DeleteTargetLogsAllContainFiles(m_targetdir, m_DayCount);
				this.DeleteTargetLogsAllContainDirectorys(m_targetdir, m_DayCount);
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("DeleteTargetLogsAllContainFilesDirectorys::" + exp.Message.ToString());
			}
		}
		/// <summary>
		/// 根据目录删除所有无内容的目录
		/// </summary>
		public void DeleteTargetLogsAllContainDirectorys(string m_targetdir, int m_DayCount)
		{
			//路径赋值给dir
			try
			{
				// Walks the child folders. A child that has subfolders is recursed into; one
				// without them is deleted with the non-recursive Directory.Delete, which succeeds
				// only if it also holds no files. The first exception leaves the loop through the
				// catch, so the remaining siblings wait for a later run. A folder emptied by
				// recursion is itself removed only on a later run.
				string dir = m_targetdir;
				if (!System.IO.Directory.Exists(dir))
				{
					return;
				}
				//创建DirectoryInfo帮助递归删除空目录
				DirectoryInfo deleteinfo = new DirectoryInfo(dir);
				DirectoryInfo[] alldirsnv = deleteinfo.GetDirectories();

				foreach (DirectoryInfo deldirectoryv in alldirsnv)
				{
					DirectoryInfo tmpdir = new DirectoryInfo(deldirectoryv.FullName);
					DirectoryInfo[] alldirsnv2 = tmpdir.GetDirectories();
					if (alldirsnv2.Length != Convert.ToInt16("0"))
					{
						DeleteTargetLogsAllContainDirectorys(deldirectoryv.FullName, m_DayCount);
					}
					else
					{
						Directory.Delete(deldirectoryv.FullName);
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
			}
		}
		/// <summary>
		/// 根据目录删除所有有内容的目录中的文件
		/// </summary>
		public void DeleteTargetLogsAllContainFiles(string m_targetdir, int m_DayCount)
		{
			//路径赋值给dir
			try
			{
				// Deletes every file at any depth whose last write is more than m_DayCount days
				// old. With 10, a file written 10.5 days ago is deleted and one written 9 days ago
				// stays. A failure is logged for that file alone.
				string dir = m_targetdir;
				if (!System.IO.Directory.Exists(dir))
				{
					return;
				}
				string[] alldirsv = Directory.GetFiles(@dir, "*", System.IO.SearchOption.AllDirectories);
				//删除所有有内容的目录中的文件
				//判断时间
				foreach (string itemv in alldirsv)
				{
					FileInfo ifileifov = new FileInfo(itemv);
					DateTime ttimectimev = ifileifov.LastWriteTime;
					DateTime dtimedtimev = System.DateTime.Now;
					long ticksiiiv = dtimedtimev.Ticks - ttimectimev.Ticks;
					System.TimeSpan ifiiifi = new TimeSpan(ticksiiiv);
					if (ifiiifi.TotalDays > m_DayCount)
					{
						try
						{
							System.IO.File.SetAttributes(itemv, System.IO.FileAttributes.Normal);
							System.IO.File.Delete(itemv);
						}
						catch (Exception exp)
						{
							OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
						}
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
			}
		}

		public void DeleteTarget3rdProgramesPDFFiles()
		{
			//路径赋值给dir
			try
			{
				// Same age sweep, fixed at 10 days and limited to PDFs that match the file pattern
				// below in a third-party folder under the install root.
				string dir = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\3rdPrograms\qvPDF";
				if (!System.IO.Directory.Exists(dir))
				{
					return;
				}
				string[] alldirsv = Directory.GetFiles(@dir, "ZABlAGYAYQ==tmp*.PDF", System.IO.SearchOption.AllDirectories);
				//删除所有有内容的目录中的文件
				//判断时间
				foreach (string itemv in alldirsv)
				{
					FileInfo ifileifov = new FileInfo(itemv);
					DateTime ttimectimev = ifileifov.LastWriteTime;
					DateTime dtimedtimev = System.DateTime.Now;
					long ticksiiiv = dtimedtimev.Ticks - ttimectimev.Ticks;
					System.TimeSpan ifiiifi = new TimeSpan(ticksiiiv);
					if (ifiiifi.TotalDays > 10)
					{
						try
						{
							System.IO.File.SetAttributes(itemv, System.IO.FileAttributes.Normal);
							System.IO.File.Delete(itemv);
						}
						catch (Exception exp)
						{
							OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
						}
					}
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::" + exp.Message.ToString());
			}
		}

		/// <summary>
		/// Sets isattachfilespacebig to 0 on every config row. It always returns 0, and SQL errors
		/// propagate to the caller.
		/// </summary>
		public int UpdateSendmailconfigspacebigSqlLite(string m_SendMailConfig)
		{
			int ret = 0;
			OutputDebugStringSendMailAdmin("SendMailAdmin:UpdateSendmailconfigspacebigSqlLite Start!");
			string sql = "update " + m_SendMailConfig + " set isattachfilespacebig=0 ";
			EngineLogBook.SqLiteExecuteNonQuery(sql);
			OutputDebugStringSendMailAdmin("SendMailAdmin:UpdateSendmailconfigspacebigSqlLite End!");
			return ret;
		}

		/// <summary>
		/// Sets isfailedcountbig to 0 on every config row. It always returns 0, and SQL errors
		/// propagate to the caller.
		/// </summary>
		public int UpdateSendmailconfigcountbigSqlLite(string m_SendMailConfig)
		{
			int ret = 0;
			OutputDebugStringSendMailAdmin("SendMailAdmin:UpdateSendmailconfigcountbigSqlLite Start!");
			string sql = "update " + m_SendMailConfig + " set isfailedcountbig=0 ";
			EngineLogBook.SqLiteExecuteNonQuery(sql);
			OutputDebugStringSendMailAdmin("SendMailAdmin:UpdateSendmailconfigcountbigSqlLite End!");
			return ret;
		}

		/// <summary>
		/// Runs SQLite VACUUM, which rewrites the database file to reclaim free pages, only when
		/// JudgeIsFitStartTime allows it. Returns 0 either way.
		/// </summary>
		public static int VacuumMsgCenterSendMail()
		{
			int ret = 0;
			OutputDebugStringSendMailAdmin("SendMailAdmin:VacuumMsgCenterSendMail Start!");
			string vsql = " vacuum ";
			bool isfitstarttime = JudgeIsFitStartTime();
			if (isfitstarttime)
			{
				EngineLogBook.SqLiteExecuteNonQuery(vsql);
			}
			else
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin:VacuumMsgCenterSendMail 占时不执行!");
			}
			OutputDebugStringSendMailAdmin("SendMailAdmin:VacuumMsgCenterSendMail End!");

			return ret;
		}
		/// <summary>
		/// 判断当前时间是否在配置的执行时间段内
		/// </summary>
		/// <returns></returns>
		public static bool JudgeIsFitStartTime()
		{
			// True when the current time is later than today's begin time or earlier than today's
			// end time. With the defaults 23:00 and 7:00 this is an overnight window: 23:30 and
			// 02:00 pass, 12:00 fails. A parse error in either configured time gives false.
			bool flag = false;
			try
			{
				string nowday = DateTime.Today.ToString("yyyy-MM-dd");
				string beginTime = GetMsgCenterSendMailbeginDataTime();
				string endTime = GetMsgCenterSendMailEndDataTime();
				string strbeginTime = nowday + " " + beginTime;
				string strendTime = nowday + " " + endTime;
				DateTime d1 = DateTime.Parse(strbeginTime);
				DateTime d2 = DateTime.Parse(strendTime);
				string nowtimestring = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
				DateTime d3 = DateTime.Parse(nowtimestring);
				if (d3 > d1)
				{
					flag = true;
				}
				if (d3 < d2)
				{
					flag = true;
				}
			}
			catch (Exception exp)
			{
				log.DebugFormat("JudgeIsFitStartTime: {0}", exp.Message.ToString());
			}
			return flag;
		}

		/// <summary>
		/// Begin time of the maintenance window, 23:00:00.000 unless the XML sets beginDataTime on
		/// a tasks/task/StartTime node. With several nodes the last one wins, and a node missing
		/// the attribute ends the scan.
		/// </summary>
		public static string GetMsgCenterSendMailbeginDataTime()
		{
			string m_ret = "23:00:00.000";
			string strXmlDeleteRules = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\MsgCenterSendMail.XML";
			if (System.IO.File.Exists(strXmlDeleteRules))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strXmlDeleteRules);
					XmlNodeList xnlIdentify = doc.SelectNodes("MsgCenterSendMail/tasks/task/StartTime");
					foreach (XmlNode xnIdentify in xnlIdentify)
					{
						m_ret = xnIdentify.Attributes["beginDataTime"].Value.ToString().Trim();
					}
				}
				catch (Exception exp)
				{
					log.DebugFormat("GetMsgCenterSendMailbeginDataTime: {0}", exp.Message.ToString());
				}
			}
			return m_ret;
		}

		/// <summary>
		/// Repeat limit for resends: the smaller of resendMaxCount and resendMinCount in the last
		/// RepeatSendMail node. 30 and 20 give 20; 10 and 20 give 10. Returns 20 when the file is
		/// missing or any read or parse error occurs.
		/// </summary>
		public static string GetRepeatSendMailCount()
		{
			string m_ret = "20";
			string resendMaxCount = "20";
			string resendMinCount = "20";
			string strXml = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\MsgCenterSendMail.XML";
			if (System.IO.File.Exists(strXml))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strXml);
					XmlNodeList xnlIdentify = doc.SelectNodes("MsgCenterSendMail/mailDealWith/RepeatSendMail");
					foreach (XmlNode xnIdentify in xnlIdentify)
					{
						resendMaxCount = xnIdentify.Attributes["resendMaxCount"].Value.ToString().Trim();
						resendMinCount = xnIdentify.Attributes["resendMinCount"].Value.ToString().Trim();
						if (int.Parse(resendMaxCount) >= int.Parse(resendMinCount))
						{
							resendMaxCount = resendMinCount;
						}

					}
					m_ret = resendMaxCount;
				}
				catch (Exception exp)
				{
					log.DebugFormat("GetRepeatSendMailCount: {0}", exp.Message.ToString());
				}
			}
			return m_ret;
		}

		/// <summary>
		/// End time of the maintenance window, 7:00:00.000 by default. It is read like the begin
		/// time, from the endDataTime attribute.
		/// </summary>
		public static string GetMsgCenterSendMailEndDataTime()
		{
			string m_ret = "7:00:00.000";
			string strXmlDeleteRules = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\MsgCenterSendMail.XML";
			if (System.IO.File.Exists(strXmlDeleteRules))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strXmlDeleteRules);
					XmlNodeList xnlIdentify = doc.SelectNodes("MsgCenterSendMail/tasks/task/StartTime");
					foreach (XmlNode xnIdentify in xnlIdentify)
					{
						m_ret = xnIdentify.Attributes["endDataTime"].Value.ToString().Trim();
					}
				}
				catch (Exception exp)
				{
					log.DebugFormat("GetMsgCenterSendMailEndDataTime: {0}", exp.Message.ToString());
				}
			}
			return m_ret;
		}

		/// <summary>
		/// isResendMail from the last tasks/task/MailResend node. Without the file or the node the
		/// value stays "1", which leaves batch retry on.
		/// </summary>
		public static string GetReSendMailStatus()
		{
			string m_ret = "1";
			string strXmlDeleteRules = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.GetInstallU8Path() + @"\MessageCenter\MsgCenterSendMail.XML";
			if (System.IO.File.Exists(strXmlDeleteRules))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strXmlDeleteRules);
					XmlNodeList xnlIdentify = doc.SelectNodes("MsgCenterSendMail/tasks/task/MailResend");
					foreach (XmlNode xnIdentify in xnlIdentify)
					{
						m_ret = xnIdentify.Attributes["isResendMail"].Value.ToString().Trim();
					}
				}
				catch (Exception exp)
				{
					log.DebugFormat("GetReSendMailStatus: {0}", exp.Message.ToString());
				}
			}
			return m_ret;
		}

		/// <summary>
		/// Deletes every file in the folder tree, clearing attributes first, and then the folder
		/// itself. That last delete is not recursive, so it succeeds only when no subfolders
		/// remain; an error is logged.
		/// </summary>
		private static void DeleteDirectoryLogs(string m_directorypath)
		{

			try
			{
				if (!System.IO.Directory.Exists(m_directorypath))
				{
					return;
				}
				//检查目录中是否存在文件，存在则先删除文件再删除目录。
				string[] currentsimdir2 = Directory.GetFiles(@m_directorypath, "*.*", System.IO.SearchOption.AllDirectories);
				if (currentsimdir2.Length != 0)
				{
					foreach (string deletefile in currentsimdir2)
					{
						if (System.IO.File.Exists(deletefile))
						{
							File.SetAttributes(deletefile, FileAttributes.Normal);
							System.IO.File.Delete(deletefile);
						}
					}

					Directory.Delete(m_directorypath);
				}
				else
				{
					Directory.Delete(m_directorypath);
				}
			}
			catch (Exception exp)
			{
				OutputDebugStringSendMailAdmin("SendMailAdmin::DeleteDirectoryLogs:" + exp.Message.ToString());
			}
		}

		public void DeleteAllSuccessLogs()
		{
			// After the user confirms, stops the mail service named in the call and waits one
			// second. It then removes attachments of the success rows on screen, empties the
			// success table and starts the service again. The restart also runs when the cleanup
			// throws.
			ResultInfo ret = new ResultInfo();
			if (System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditloglistsuccess.001"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				try
				{
					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StopService("U8SendMailAdmin");
					System.Threading.Thread.Sleep(1000);
				}
				catch (Exception exp)
				{
					OutputDebugStringByNet("关闭服务::" + exp.Message.ToString());
				}

				try
				{
					this.DeleteALLSuccessTableLogsAttachfiles();
					ret = ClearAllSuccessAuditLogsFromLoacalMessageCenterDBSqlLite();

					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StartService("U8SendMailAdmin");
				}
				catch (Exception exp)
				{
					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StartService("U8SendMailAdmin");
					OutputDebugStringByNet("启动服务::" + exp.Message.ToString());
				}
				if (!ret.Result)
				{
					System.Windows.Forms.MessageBox.Show(ret.Message);
				}
			}
		}

		public void DeleteAllFailedLogs()
		{
			// Failed-log counterpart of DeleteAllSuccessLogs. It stops the service, removes
			// attachments of the non-success rows on screen, empties both failure tables and
			// restarts the service, with the same restart in the catch.
			ResultInfo ret = new ResultInfo();
			if (System.Windows.Forms.MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditloglistsuccess.001"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				try
				{
					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StopService("U8SendMailAdmin");
					System.Threading.Thread.Sleep(1000);
				}
				catch (Exception exp)
				{
					OutputDebugStringByNet("关闭服务::" + exp.Message.ToString());
				}

				try
				{
					this.DeleteALLFailedTableLogsAttachfiles();
					ret = ClearAllFailedAuditLogsFromLoacalMessageCenterDBSqlLite();

					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StartService("U8SendMailAdmin");
				}
				catch (Exception exp)
				{
					UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.StartService("U8SendMailAdmin");
					OutputDebugStringByNet("启动服务::" + exp.Message.ToString());
				}
				if (!ret.Result)
				{
					System.Windows.Forms.MessageBox.Show(ret.Message);
				}
			}
		}

		/// <summary>
		/// Retention in hours from SendMailConfig. It starts from ishourcount and replaces it with
		/// the day, week or month span (×24, ×168, ×720) whenever that span is not larger than
		/// ishourcount; the last span that fits wins. The seeded values 148,7,1,1 give 148, since
		/// 168, 168 and 720 all exceed it. Hour 200 with day 7 and week 1 gives 168, and a negative
		/// ishourcount leaves the default of 1.
		/// </summary>
		public static int GetSmallTimeFromAllTime()
		{
			int smallcount = 1;//默认1
			int ishourcount = GetSendMailConfigishourcountSqlLite("SendMailConfig");
			int isdaycount = GetSendMailConfigisdaycountSqlLite("SendMailConfig");
			int isweekcount = GetSendMailConfigisweekcountSqlLite("SendMailConfig");
			int ismonthcount = GetSendMailConfigismonthcountSqlLite("SendMailConfig");
			if (ishourcount >= 0)
			{
				smallcount = ishourcount;
			}
			if (isdaycount >= 0)
			{
				if (isdaycount * 24 <= ishourcount)
				{
					smallcount = isdaycount * 24;
				}
			}
			if (isweekcount >= 0)
			{
				if (isweekcount * 7 * 24 <= ishourcount)
				{
					smallcount = isweekcount * 7 * 24;
				}
			}
			if (ismonthcount >= 0)
			{
				if (ismonthcount * 30 * 24 <= ishourcount)
				{
					smallcount = ismonthcount * 30 * 24;
				}
			}
			return smallcount;
		}

		/// <summary>
		/// Reads the ishourcount column as an integer through SqLiteExecuteGetID. The three readers
		/// below differ only in the column they select.
		/// </summary>
		public static int GetSendMailConfigishourcountSqlLite(string m_SendMailConfig)
		{
			string sql = "select ishourcount as countVaule from " + m_SendMailConfig + "";
			string wherestring = "";
			int ret = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.SqLiteExecuteGetID(sql, wherestring);
			return ret;
		}
		public static int GetSendMailConfigisdaycountSqlLite(string m_SendMailConfig)
		{
			string sql = "select isdaycount as countVaule from " + m_SendMailConfig + "";
			string wherestring = "";
			int ret = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.SqLiteExecuteGetID(sql, wherestring);
			return ret;
		}
		public static int GetSendMailConfigisweekcountSqlLite(string m_SendMailConfig)
		{
			string sql = "select isweekcount as countVaule from " + m_SendMailConfig + "";
			string wherestring = "";
			int ret = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.SqLiteExecuteGetID(sql, wherestring);
			return ret;
		}
		public static int GetSendMailConfigismonthcountSqlLite(string m_SendMailConfig)
		{
			string sql = "select ismonthcount as countVaule from " + m_SendMailConfig + "";
			string wherestring = "";
			int ret = UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.SqLiteExecuteGetID(sql, wherestring);
			return ret;
		}

		private void DisplayLocalized()
		{
			// Applies localized captions to the pager and to the grid columns. The page label
			// shows x and y placeholders until ShowLog fills in real page numbers. Columns are
			// looked up by key, so renaming one in InitializeComponent makes construction throw
			// here.
			btnGo.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00238");
			label1.Text = String.Format(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00239"), "x", "y");
			label2.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00240");
			label3.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00241");
			btnFrist.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00242");
			btnPriv.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00243");
			btnNext.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00244");
			btnLast.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00245");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["ID"].Hidden = true;
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["isSelected"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["isSelected"].Header.Caption = "";
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["SendMailDateTime"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.result002");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["smtpServer"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.sendmail.abandonsettings.00118");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["smtpPort"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.158");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailaccount"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.SendMail.sendmailaccount.00279");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailFrom"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.sendmailFromName");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailAddress"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.sendmailAcceptName");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["TaskState"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendState");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["SendCount"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.sendCount");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailError"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.failResion");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailContend_type"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.Contend.type");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailTopic"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailTopic");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailSenderName"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailSenderName");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["bSSL"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["bSSL"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.sendmail.ssl.00448");

			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailCharset"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailCharset");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailAttachmentFiles"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailAttachmentFiles");
			this.ultraGrid1.DisplayLayout.Bands[0].Columns["sendmailContendValue"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailContent");
		}

		/// <summary>
		/// 构造函数之二：用于直接显示审核日志
		/// </summary>
		/// <param name="bookID">日志本ID</param>
		/// <param name="type">日志本类型</param>
		public AuditLogList(string EngineName, string bookID, int type, int action)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			DisplayLocalized();

			txtPagesize.Text = PageSize.ToString();

			ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(ultraGrid1_InitializeLayout);
			Action = "Frist";
			BMPs = this.GetFlowStatusBMP();

			// Unlike the other engine constructor, this one reads through the workflow SQL Server
			// connection and keeps the EngineName it is given. action chooses show, clear or
			// archive for living books, and show or clear for history books.
			logManger = new EngineLogBookManager(LoginInfo.getWFConString(), EngineName);
			if (type == EngineLogType.Living)
			{
				ShowLivingLog(action, "");
			}
			if (type == EngineLogType.History)
			{
				ShowHistoryLog(bookID, action, "");
			}
			ultraGrid1.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(ultraGrid1_DoubleClickRow);
			ultraGrid1.DoubleClick += new EventHandler(ultraGrid1_DoubleClick);
			ultraGrid1.KeyUp += new KeyEventHandler(ultraGrid1_KeyUp);


			btnGo.KeyUp += new KeyEventHandler(btnGo_KeyUp);


			btnLast.KeyUp += new KeyEventHandler(btnLast_KeyUp);

			btnNext.KeyUp += new KeyEventHandler(btnNext_KeyUp);

			btnPriv.KeyUp += new KeyEventHandler(btnPriv_KeyUp);

			btnFrist.KeyUp += new KeyEventHandler(btnFrist_KeyUp);

			txtTurnPage.KeyUp += new KeyEventHandler(txtTurnPage_KeyUp);
		}
		/// <summary>
		/// 得到流程状态图标
		/// </summary>
		/// <returns></returns>
		private System.Drawing.Bitmap[] GetFlowStatusBMP()
		{
			// Slot 0 holds the success icon and slot 1 the error icon. Slot 2 stays null, so a
			// TaskState of 2 shows no icon, and any other value outside 0 to 2 throws inside
			// ShowLog.
			System.Drawing.Bitmap[] m_bitMap = new System.Drawing.Bitmap[3];
			System.Drawing.Bitmap b2 = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.CheckSuccess.png");
			System.Drawing.Bitmap b3 = BitmapContainer.GetBitmap("UFIDA.U8.Workflow.Admin.Icon.Error.bmp");
			m_bitMap[0] = b2;
			m_bitMap[1] = b3;
			return m_bitMap;
		}

		private void ShowAuditLog(string filename)
		{
			// The InitData marker skips loading entirely, so the parameterless constructor can
			// create the control without touching a log book.
			if (filename == "InitData")
			{
				return;
			}
			logBook = null;
			logBook = logManger.GetLivingLogBook();

			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			logBook.BookType = LogBookType.AuditLog;
			// Audit view: every paging control is hidden. ShowLog then reuses label2 and
			// txtPagesize to show the total row count.
			btnGo.Visible = false;
			label1.Visible = false;
			label2.Visible = false;
			label3.Visible = false;
			btnFrist.Visible = false;
			btnPriv.Visible = false;
			btnNext.Visible = false;
			btnLast.Visible = false;
			txtPagesize.Visible = false;
			txtTurnPage.Visible = false;
			this.ShowLog(this.logBook.GetLogs(
				ref msg
				, ref PageSize
				, ref CurPageNum
				, ref PageNum
				, ref TotalPages
				, ref TotalRecords
				, ref CursorBegin
				, ref CursorEnd
				, ref EndCursorBegin
				, ref EndCursorEnd
				, ref Action));
		}
		/// <summary>
		/// 发送成功日志
		/// </summary>
		private void ShowSuccessAuditLog(string filename)
		{
			// Loads the living book typed as the success log. The three mail loaders differ only
			// in BookType, which is set after the optional export and before GetLogs.
			logBook = null;
			logBook = logManger.GetLivingLogBook();
			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			logBook.BookType = LogBookType.SendmailSuccessLog;
			OutputDebugStringByNet(" ShowLog ShowSuccessAuditLog");
			this.ShowLog(this.logBook.GetLogs(ref msg,
				ref PageSize,
				ref CurPageNum,
				ref PageNum,
				ref TotalPages,
				ref TotalRecords,
				ref CursorBegin,
				ref CursorEnd,
				ref EndCursorBegin,
				ref EndCursorEnd,
				ref Action));
		}

		/// <summary>
		/// 发送失败日志
		/// </summary>
		private void ShowFailedAuditLog(string filename)
		{
			logBook = null;
			logBook = logManger.GetLivingLogBook();
			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			logBook.BookType = LogBookType.SendmailFailedLog;

			this.ShowLog(this.logBook.GetLogs(ref msg,
				ref PageSize,
				ref CurPageNum,
				ref PageNum,
				ref TotalPages,
				ref TotalRecords,
				ref CursorBegin,
				ref CursorEnd,
				ref EndCursorBegin,
				ref EndCursorEnd,
				ref Action));
		}

		/// <summary>
		/// 发送邮件的邮箱用户找不到
		/// </summary>
		private void ShowUserNoFoundAuditLog(string filename)
		{
			logBook = null;
			logBook = logManger.GetLivingLogBook();
			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			logBook.BookType = LogBookType.SendmailUserNoFoundLog;

			this.ShowLog(this.logBook.GetLogs(ref msg,
				ref PageSize,
				ref CurPageNum,
				ref PageNum,
				ref TotalPages,
				ref TotalRecords,
				ref CursorBegin,
				ref CursorEnd,
				ref EndCursorBegin,
				ref EndCursorEnd,
				ref Action));
		}
		private void ShowLivingLog(int action, string filename)
		{
			// KeepInArchive moves the living records to history before the living book is fetched.
			// Clear empties the book after it is fetched. Any export to filename then works on
			// whatever remains.
			logBook = null;
			if (action == EngineLogAction.KeepInArchive)
			{
				//转移到历史日志本
				msg = logManger.KeepInArchives();
			}
			logBook = logManger.GetLivingLogBook();
			if (action == EngineLogAction.Clear)
			{
				//清空
				logBook.ClearLogs();
			}
			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			this.ShowLog(logBook.GetLogs(
				ref msg
				, ref PageSize
				, ref CurPageNum
				, ref PageNum
				, ref TotalPages
				, ref TotalRecords
				, ref CursorBegin
				, ref CursorEnd
				, ref EndCursorBegin
				, ref EndCursorEnd
				, ref Action));
		}

		public override void Refresh()
		{
			// Rebuilds rather than repaints. A new list is created for the node selected in the
			// admin tree and handed to the workplace in place of this control, and then this
			// instance disposes itself.
			AuditLogList logList = this.SetRefershLogListSelect();
			logList.Dock = DockStyle.Fill;
			logList.Show();
			Agency.GetWorkPlace().ControlDispose();
			Agency.GetWorkPlace().Refresh(logList);

			this.Dispose();
			base.Refresh();
		}
		//重置加载页面
		public AuditLogList SetRefershLogListSelect()
		{
			// Maps the selected tree node to a new list. One fixed tag selects the audit list;
			// other tags have the form bookID|type, so B1|2 gives bookID B1 and type 2. The
			// constructor call passes bookID in the EngineName slot, which that constructor
			// replaces with the machine name, and passes the type text as bookID. Types with no
			// branch fall back to the empty parameterless list.
			AuditLogList logList;
			AdminSetting adminset = Agency.GetAdminSetting();
			System.Windows.Forms.TreeNode selectNode = adminset.treeView1.SelectedNode;
			string machineName = System.Environment.MachineName;
			string bookID = "";
			string bookType = "";
			int type = 0;
			if (selectNode.Tag.ToString() == "000000000000000000")
			{
				type = EngineLogType.audtList;//AuditLog Book
			}
			else
			{
				string[] aa = selectNode.Tag.ToString().Split('|');
				string bb = selectNode.Tag.ToString();
				bookID = aa[0];
				bookType = aa[1];
				type = System.Convert.ToInt32(aa[1]);
			}
			if (type == EngineLogType.mailsuccess)
			{
				logList = new AuditLogList(bookID, bookType, EngineLogType.mailsuccess, "");
			}
			else if (type == EngineLogType.mailfailed)
			{
				logList = new AuditLogList(bookID, bookType, EngineLogType.mailfailed, "");
			}
			else if (type == EngineLogType.usernofound)
			{
				logList = new AuditLogList(bookID, bookType, EngineLogType.usernofound, "");
			}
			else if (type == EngineLogType.audtList)
			{
				logList = new AuditLogList(bookID, bookType, EngineLogType.audtList, "");
			}
			else
			{
				logList = new AuditLogList();
			}
			return logList;
		}
		/// <summary>
		/// 显示日志，刷新日志列表
		/// </summary>
		private void ShowLog(DataSet logData)
		{
			// Copies the first table of logData into ultraDataSource1 row by row. SetCount(1)
			// makes sure a row exists whose ParentCollection is the root row list, which is then
			// resized to the table's row count; with no table, one blank row remains. Empty values
			// fall back to port 25, status 1 (error icon), SendCount 1 and no SSL. An exception
			// stops the fill at the current row and is only logged.
			OutputDebugStringSendMailAdmin("START:ShowLog ");
			try
			{
				//构造日志列表
				UltraDataBand bandUFLog = ultraDataSource1.Band;
				bandUFLog.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
				bandUFLog.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
				ultraDataSource1.Rows.SetCount(1);
				UltraDataRow datarow = ultraDataSource1.Rows[0];
				UltraDataRowsCollection datarows = datarow.ParentCollection;
				if (logData.Tables.Count > 0)
				{
					DataTable dt = logData.Tables[0];
					datarows.SetCount(dt.Rows.Count);
					// When the pager labels are hidden, as in the audit view, label2 and
					// txtPagesize are reused to show the total row count.
					if (!label2.Visible)
					{
						label2.Text = "总行数";
						label2.Visible = true;
						txtPagesize.Text = dt.Rows.Count.ToString();
						txtPagesize.Visible = true;
					}
					int i = 0;
					foreach (DataRow dr in dt.Rows)
					{
						if (i == 0) CursorBegin = System.Convert.ToInt32(dr["ID"]);
						int checkboxstatus = System.Convert.ToInt32(dr["isSelected"]);
						datarows[i]["isSelected"] = ((checkboxstatus == 1) ? true : false);
						datarows[i]["SendMailDateTime"] = dr["SendMailDateTime"].ToString();
						datarows[i]["smtpServer"] = dr["smtpServer"].ToString();
						if (dr["smtpPort"].ToString() != null && dr["smtpPort"].ToString() != "")
						{
							datarows[i]["smtpPort"] = System.Convert.ToInt32(dr["smtpPort"]);
						}
						else
						{
							datarows[i]["smtpPort"] = 25;
						}

						datarows[i]["sendmailaccount"] = dr["sendmailaccount"].ToString();
						datarows[i]["sendmailFrom"] = dr["sendmailFrom"].ToString();
						datarows[i]["sendmailAddress"] = dr["sendmailAddress"].ToString();
						int taskstatus = 1;
						if (dr["TaskState"] != null && dr["TaskState"].ToString() != "")
						{
							taskstatus = System.Convert.ToInt32(dr["TaskState"]);
						}
						else
						{
							taskstatus = 1;
						}
						// The bitmap instance itself is stored, which is what the reference checks
						// against BMPs[0] depend on.
						datarows[i]["TaskState"] = BMPs[taskstatus];
						if (dr["SendCount"] != null && dr["SendCount"].ToString() != "")
						{
							datarows[i]["SendCount"] = System.Convert.ToInt32(dr["SendCount"]);
						}
						else
						{
							datarows[i]["SendCount"] = 1;
						}
						string FailedReason = dr["sendmailError"].ToString();
						if (FailedReason == null || FailedReason == "(null)") { FailedReason = ""; }//修改默认为null值的情况
						datarows[i]["sendmailError"] = FailedReason;
						datarows[i]["sendmailContend_type"] = dr["sendmailContend_type"].ToString();
						datarows[i]["sendmailTopic"] = dr["sendmailTopic"].ToString();
						datarows[i]["sendmailSenderName"] = dr["sendmailSenderName"].ToString();
						int bSSL = 0;
						if (dr["bSSL"] != null && dr["bSSL"].ToString() != "")
						{
							bSSL = System.Convert.ToInt32(dr["bSSL"]);
						}
						else
						{
							bSSL = 0;
						}
						datarows[i]["bSSL"] = ((bSSL == 1) ? true : false);
						datarows[i]["sendmailCharset"] = dr["sendmailCharset"].ToString();
						string Attachmentfiles = dr["sendmailAttachmentFiles"].ToString();
						if (Attachmentfiles == ";") { Attachmentfiles = ""; }
						datarows[i]["sendmailAttachmentFiles"] = Attachmentfiles;
						// Stored ^ characters are shown as apostrophes.
						String ContendValue = dr["sendmailContendValue"].ToString().Replace("^", (System.Convert.ToChar(39).ToString()));
						datarows[i]["sendmailContendValue"] = ContendValue;

						datarows[i].Tag = dr["ID"];
						i = i + 1;
						if (i == dt.Rows.Count) CursorEnd = System.Convert.ToInt32(dr["ID"]);
					}
				}
				txtTurnPage.Text = CurPageNum.ToString();
				label1.Text = String.Format(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00239"), CurPageNum.ToString(), TotalPages.ToString());
			}
			catch (Exception exp)
			{
				OutputDebugStringByNet("ERROR！ ShowLog(System.Data.DataSet logData) " + exp.Message.ToString());
			}
		}
		/// <summary>
		/// datetime的格式为yyyy-MM-dd HH:mm:ss.fff，例如：2013-09-23 10:01:10.031
		/// </summary>
		/// <param name="stime"></param>
		/// <returns></returns>
		private string ConvertDateTimeToString(DateTime stime)
		{
			// Zero-pads each part to a fixed width, so month 9 becomes 09 and millisecond 31
			// becomes 031, and the resulting text sorts in time order.
			string tyear = stime.Year.ToString();
			string tmonth = stime.Month.ToString();
			if (tmonth.Length == 1)
			{
				tmonth = "0" + tmonth;
			}
			string tday = stime.Day.ToString();
			if (tday.Length == 1)
			{
				tday = "0" + tday;
			}
			string thour = stime.Hour.ToString();
			if (thour.Length == 1)
			{
				thour = "0" + thour;
			}
			string tminute = stime.Minute.ToString();
			if (tminute.Length == 1)
			{
				tminute = "0" + tminute;
			}
			string tsecond = stime.Second.ToString();
			if (tsecond.Length == 1)
			{
				tsecond = "0" + tsecond;
			}
			string tmillisecond = stime.Millisecond.ToString();
			if (tmillisecond.Length == 1)
			{
				tmillisecond = "00" + tmillisecond;
			}
			else if (tmillisecond.Length == 2)
			{
				tmillisecond = "0" + tmillisecond;
			}
			string stringsendmailtime = tyear + "-" + tmonth + "-" + tday + " " + thour + ":" + tminute + ":" + tsecond + "." + tmillisecond;
			return stringsendmailtime;
		}
		/// <summary>
		/// 显示历史日志
		/// </summary>
		/// <param name="BookID">Book ID</param>
		/// <param name="action">0-显示 1-清空 2-转储</param>
		private void ShowHistoryLog(string BookID, int action, string filename)
		{
			// Returns before loading anything when BookID is null or empty. logBook then stays
			// null, so the paging buttons do nothing. Clear empties the history book before the
			// optional export and the display.
			logBook = null;
			if (BookID == null || BookID == "") return;
			logBook = logManger.GetHistoryLogBook(BookID, ref msg);
			if (action == EngineLogAction.Clear)
			{
				logBook.ClearLogs();
			}
			if (filename.Trim() != "")
			{
				//追加写入而不改变之前的记录,不做日志本转移
				msg = this.logBook.ExportLogRecords(filename, LogBookExportType.Append);
			}
			this.ShowLog(this.logBook.GetLogs(
				ref msg
				, ref PageSize
				, ref CurPageNum
				, ref PageNum
				, ref TotalPages
				, ref TotalRecords
				, ref CursorBegin
				, ref CursorEnd
				, ref EndCursorBegin
				, ref EndCursorEnd
				, ref Action));
		}

		/// <summary>
		/// 显示历史日志。
		/// </summary>
		/// <param name="action">0-显示 1-清空 2-转储</param>
		private void ShowHistoryLog_old(int action, string filename)
		{
			// Builds a two-level view in ultraDataSource3: one parent row per history book
			// (server, user, source, save time) and a child band per book holding its records.
			// Action 1 first clears every history book. A non-empty filename appends each book's
			// records to that file before they are read.
			ArrayList engineLogBooks = null;
			if (action == 1)
			{
				engineLogBooks = logManger.GetHistoryLogBooksIDList(ref msg);
				if (engineLogBooks.Count > 0)
				{
					for (int i = 0; i < engineLogBooks.Count; i++)
					{
						EngineLogBook engineLogBook = (EngineLogBook)engineLogBooks[i];
						engineLogBook.ClearLogs();
					}
				}
			}
			UltraDataBand band = ultraDataSource3.Band;
			band.Columns.Clear();
			band.Columns.Add("服务器", typeof(System.String));
			band.Columns.Add("用户", typeof(System.String));
			band.Columns.Add("来源", typeof(System.String));
			band.Columns.Add("时间", typeof(System.String));

			engineLogBooks = logManger.GetHistoryLogBooksIDList(ref msg);
			if (engineLogBooks.Count > 0)
			{
				ultraDataSource3.Rows.SetCount(engineLogBooks.Count);
				int index = 0;

				//遍历引擎集合
				for (int i = 0; i < engineLogBooks.Count; i++)
				{
					EngineLogBook engineLogBook = (EngineLogBook)engineLogBooks[i];
					if (filename.Trim() != "")
					{
						//追加写入而不改变之前的记录,不做日志本转移
						msg = engineLogBook.ExportLogRecords(filename, LogBookExportType.Append);
					}
					DataSet logData = engineLogBook.GetLogs(ref msg);
					ultraDataSource3.ReadOnly = true;
					// Each book gets its own child band, named ChildBand followed by its index, so
					// each book's records sit in their own band under that book's parent row.
					UltraDataBand band2 = ultraDataSource3.Band.ChildBands.Add("ChildBand" + i.ToString());
					UltraDataBand pBand = band2.ParentBand;
					pBand.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
					pBand.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
					pBand.ReadOnly = Infragistics.Win.DefaultableBoolean.True;

					//show
					UltraDataRow pRow = ultraDataSource3.Rows[i];
					pRow["服务器"] = engineLogBook.EngineServerName;
					pRow["用户"] = engineLogBook.KeepUser;
					pRow["来源"] = engineLogBook.LogBookName;
					pRow["时间"] = engineLogBook.SaveTime;
					band2.Columns.Add("日期", typeof(System.String));
					band2.Columns.Add("时间", typeof(System.String));
					band2.Columns.Add("数据来源", typeof(System.String));
					band2.Columns.Add("消息类别", typeof(System.Int32));
					band2.Columns.Add("消息", typeof(System.String));
					band2.AllowAdd = Infragistics.Win.DefaultableBoolean.False;
					band2.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
					band2.ReadOnly = Infragistics.Win.DefaultableBoolean.True;
					UltraDataRow row = ultraDataSource3.Rows[i];
					UltraDataRowsCollection rows = row.GetChildRows("ChildBand" + i.ToString());
					DataTable dt = logData.Tables[0];
					rows.SetCount(dt.Rows.Count);
					int j = 0;
					foreach (DataRow dr in dt.Rows)
					{
						rows[j]["日期"] = dr["Createdate"];
						rows[j]["时间"] = dr["createtime"];
						rows[j]["数据来源"] = dr["logfrompc"];
						rows[j]["消息类别"] = dr["mestype"];
						rows[j]["消息"] = dr["mesinfo"];
						j = j + 1;
					}
					index = index + 1;
				}
			}
		}

		/// <summary>
		/// 清除组件内存
		/// </summary>
		/// <param name="disposing"></param>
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
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ID = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ID");
			Infragistics.Win.UltraWinGrid.UltraGridColumn isSelected = new Infragistics.Win.UltraWinGrid.UltraGridColumn("isSelected");
			isSelected.Width = 20;
			this.m_defaultSort = Infragistics.Win.UltraWinGrid.SortIndicator.Descending;
			Infragistics.Win.UltraWinGrid.UltraGridColumn SendMailDateTime = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SendMailDateTime", -1, null, 0, m_defaultSort, false);
			SendMailDateTime.Width = 160;
			Infragistics.Win.UltraWinGrid.UltraGridColumn smtpServer = new Infragistics.Win.UltraWinGrid.UltraGridColumn("smtpServer");
			Infragistics.Win.UltraWinGrid.UltraGridColumn smtpPort = new Infragistics.Win.UltraWinGrid.UltraGridColumn("smtpPort");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailaccount = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailaccount");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailFrom = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailFrom");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailAddress = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailAddress");
			Infragistics.Win.UltraWinGrid.UltraGridColumn TaskState = new Infragistics.Win.UltraWinGrid.UltraGridColumn("TaskState");
			Infragistics.Win.UltraWinGrid.UltraGridColumn SendCount = new Infragistics.Win.UltraWinGrid.UltraGridColumn("SendCount");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailError = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailError");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailContend_type = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailContend_type");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailTopic = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailTopic");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailSenderName = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailSenderName");
			Infragistics.Win.UltraWinGrid.UltraGridColumn bSSL = new Infragistics.Win.UltraWinGrid.UltraGridColumn("bSSL");
			bSSL.Width = 100;
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailCharset = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailCharset");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailAttachmentFiles = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailAttachmentFiles");
			Infragistics.Win.UltraWinGrid.UltraGridColumn sendmailContendValue = new Infragistics.Win.UltraWinGrid.UltraGridColumn("sendmailContendValue");
			Infragistics.Win.UltraWinScrollBar.ScrollBarLook scrollBarLook1 = new Infragistics.Win.UltraWinScrollBar.ScrollBarLook();
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_ID = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ID");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_isSelected = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("isSelected");
			ultraDataRowsData_isSelected.DataType = typeof(System.Boolean);
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_SendMailDateTime = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("SendMailDateTime");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_smtpServer = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("smtpServer");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_smtpPort = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("smtpPort");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailaccount = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailaccount");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailFrom = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailFrom");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailAddress = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailAddress");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_TaskState = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("TaskState");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_SendCount = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("SendCount");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailError = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailError");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailContend_type = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailContend_type");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailTopic = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailTopic");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailSenderName = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailSenderName");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_bSSL = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("bSSL");
			ultraDataRowsData_bSSL.DataType = typeof(System.Boolean);
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailCharset = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailCharset");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailAttachmentFiles = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailAttachmentFiles");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailContendValue = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailContendValue");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_ID2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ID");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_isSelected2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("isSelected");
			ultraDataRowsData_isSelected2.DataType = typeof(System.Boolean);
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_SendMailDateTime2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("SendMailDateTime");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_smtpServer2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("smtpServer");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_smtpPort2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("smtpPort");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailaccount2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailaccount");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailFrom2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailFrom");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailAddress2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailAddress");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_TaskState2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("TaskState");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_SendCount2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("SendCount");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailError2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailError");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailContend_type2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailContend_type");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailTopic2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailTopic");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_bSSL2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("bSSL");
			ultraDataRowsData_bSSL2.DataType = typeof(System.Boolean);
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailCharset2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailCharset");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailAttachmentFiles2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailAttachmentFiles");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataRowsData_sendmailContendValue2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("sendmailContendValue");
			this.ultraGrid1 = new ExtendedUltraGrid();
			ultraGrid1.SelectAllColumnName = "isSelected";
			ultraGrid1.CheckState = CheckState.Unchecked;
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
			ultraGridBand1.Columns.AddRange(new object[] {
            ID,
            isSelected,
            smtpServer,
            smtpPort,
            sendmailaccount,
            sendmailFrom,
            sendmailAddress,
            TaskState,
            SendCount,
            sendmailError,
            sendmailContend_type,
            sendmailTopic,
            sendmailSenderName,
            bSSL,
            sendmailCharset,
            SendMailDateTime,
            sendmailAttachmentFiles,
            sendmailContendValue});
			ultraGridBand1.GroupHeadersVisible = false;
			ultraGridBand1.Columns["ID"].Hidden = true;
			this.ultraGrid1.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.ultraGrid1.DisplayLayout.EmptyRowSettings.Style = Infragistics.Win.UltraWinGrid.EmptyRowStyle.HideRowSelector;
			this.ultraGrid1.DisplayLayout.GroupByBox.Hidden = true;
			this.ultraGrid1.DisplayLayout.GroupByBox.Prompt = " ";
			this.ultraGrid1.DisplayLayout.GroupByBox.ShowBandLabels = Infragistics.Win.UltraWinGrid.ShowBandLabels.None;
			this.ultraGrid1.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.ultraGrid1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			scrollBarLook1.ScrollBarArrowStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarArrowStyle.BothAtLeftTop;
			this.ultraGrid1.DisplayLayout.ScrollBarLook = scrollBarLook1;
			this.ultraGrid1.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ultraGrid1.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ultraGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
			this.ultraGrid1.Name = "ultraGrid1";
			this.ultraGrid1.Size = new System.Drawing.Size(754, 468);
			this.ultraGrid1.TabIndex = 0;
			this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
			ultraDataRowsData_TaskState.DataType = typeof(System.Drawing.Bitmap);
			ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataRowsData_ID,
            ultraDataRowsData_isSelected,
            ultraDataRowsData_SendMailDateTime,
            ultraDataRowsData_smtpServer,
            ultraDataRowsData_smtpPort,
            ultraDataRowsData_sendmailaccount,
            ultraDataRowsData_sendmailFrom,
            ultraDataRowsData_sendmailAddress,
            ultraDataRowsData_TaskState,
            ultraDataRowsData_SendCount,
            ultraDataRowsData_sendmailError,
            ultraDataRowsData_sendmailContend_type,
            ultraDataRowsData_sendmailTopic,
            ultraDataRowsData_sendmailSenderName,
            ultraDataRowsData_bSSL,
            ultraDataRowsData_sendmailCharset,
            ultraDataRowsData_sendmailAttachmentFiles,
            ultraDataRowsData_sendmailContendValue});
			ultraDataRowsData_sendmailTopic2.DataType = typeof(System.Drawing.Bitmap);
			ultraDataSource3.Band.Columns.AddRange(new object[] {
            ultraDataRowsData_isSelected2,
            ultraDataRowsData_ID2,
            ultraDataRowsData_SendMailDateTime2,
            ultraDataRowsData_smtpServer2,
            ultraDataRowsData_smtpPort2,
            ultraDataRowsData_sendmailaccount2,
            ultraDataRowsData_sendmailFrom2,
            ultraDataRowsData_sendmailAddress2,
            ultraDataRowsData_TaskState2,
            ultraDataRowsData_SendCount2,
            ultraDataRowsData_sendmailError2,
            ultraDataRowsData_sendmailContend_type2,
            ultraDataRowsData_sendmailTopic2,
            ultraDataRowsData_bSSL2,
            ultraDataRowsData_sendmailCharset2,
            ultraDataRowsData_sendmailAttachmentFiles2,
            ultraDataRowsData_sendmailContendValue2});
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
			// AuditLogList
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

		private void EngineLogList_Load(object sender, System.EventArgs e)
		{

		}

		private void ultraGrid1_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// Runs whenever the grid builds its layout. It repeats the captions from
			// DisplayLocalized and decides which columns accept edits. Timestamp, status, count,
			// format, charset and attachments are disabled. Server, port, account, sender,
			// recipient, error, subject, sender name and body can be edited, and the resend
			// methods read these cells, so a manual resend uses the edited values.
			e.Layout.EmptyRowSettings.ShowEmptyRows = false;
			e.Layout.Bands[0].Columns["ID"].Hidden = true;
			e.Layout.Bands[0].Columns["isSelected"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			e.Layout.Bands[0].Columns["isSelected"].Header.Caption = "";
			e.Layout.Bands[0].Columns["SendMailDateTime"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.result002");
			e.Layout.Bands[0].Columns["smtpServer"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.sendmail.abandonsettings.00118");
			e.Layout.Bands[0].Columns["smtpPort"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.158");
			e.Layout.Bands[0].Columns["sendmailaccount"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.SendMail.sendmailaccount.00279");
			e.Layout.Bands[0].Columns["sendmailFrom"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.sendmailFromName");
			e.Layout.Bands[0].Columns["sendmailAddress"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.sendmailAcceptName");
			e.Layout.Bands[0].Columns["TaskState"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendState");
			e.Layout.Bands[0].Columns["SendCount"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.sendCount");
			e.Layout.Bands[0].Columns["sendmailError"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.auditlog.failResion");
			e.Layout.Bands[0].Columns["sendmailContend_type"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.Contend.type");
			e.Layout.Bands[0].Columns["sendmailTopic"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailTopic");
			e.Layout.Bands[0].Columns["sendmailSenderName"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailSenderName");
			e.Layout.Bands[0].Columns["bSSL"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			e.Layout.Bands[0].Columns["bSSL"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("U8.sendmail.ssl.00448");

			e.Layout.Bands[0].Columns["sendmailCharset"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailCharset");
			e.Layout.Bands[0].Columns["sendmailAttachmentFiles"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailAttachmentFiles");
			e.Layout.Bands[0].Columns["sendmailContendValue"].Header.Caption = ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailContent");
			#region 根据设计，日志界面的显示发生了变化。

			e.Layout.Bands[0].Columns["SendMailDateTime"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["smtpServer"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["smtpPort"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailaccount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailFrom"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailAddress"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["TaskState"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["SendCount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["sendmailError"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailContend_type"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["sendmailTopic"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailSenderName"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			e.Layout.Bands[0].Columns["sendmailCharset"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["sendmailAttachmentFiles"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			e.Layout.Bands[0].Columns["sendmailContendValue"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
			#endregion
		}

		private void ultraGrid1_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
		{
		}

		private void ultraGrid1_DoubleClickCell(object sender, Infragistics.Win.UltraWinGrid.DoubleClickCellEventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			this.GridDoubleClick(grid);
		}
		private void ultraGrid1_DoubleClick(object sender, EventArgs e)
		{
			Infragistics.Win.UltraWinGrid.UltraGrid grid = sender as Infragistics.Win.UltraWinGrid.UltraGrid;
			this.GridDoubleClick(grid);
		}
		private void GridDoubleClick(Infragistics.Win.UltraWinGrid.UltraGrid grid)
		{
			// Opens the process instance for the row under the pointer, after
			// Agency.ToolBarVisible(20), which runs on every double-click. The row's Tag holds the
			// record ID set in ShowLog. A double-click on the same ID as last time returns without
			// reopening. Errors go to FlowAdminException.LogException.
			Agency.ToolBarVisible(20);
			try
			{
				// 使用“UIElement”方法获取“RowUIElement”
				Infragistics.Win.UIElement elem = grid.DisplayLayout.UIElement.LastElementEntered;
				// 检查控件或者CELL是否获得焦点
				if (elem == null) return;
				Infragistics.Win.UltraWinGrid.RowUIElement rowElem;
				// 如果elem本身为RowUIElement，那么直接取出，否则获取其所属的RowUIElement对象
				if (elem is Infragistics.Win.UltraWinGrid.RowUIElement)
					rowElem = (Infragistics.Win.UltraWinGrid.RowUIElement)elem;
				else
				{
					rowElem = (Infragistics.Win.UltraWinGrid.RowUIElement)elem.GetAncestor(typeof(Infragistics.Win.UltraWinGrid.RowUIElement));
				}
				// 检查是否存在所属的RowUIElement对象，比如点击网格的左上角时就没有RowUIElement对象
				if (rowElem == null) return;
				// 获取相关联的UltraGridRow对象
				Infragistics.Win.UltraWinGrid.UltraGridRow gridRow = (Infragistics.Win.UltraWinGrid.UltraGridRow)rowElem.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridRow));
				if (gridRow == null) return;

				// 点击的是不是CheckBox
				if (elem.AdjustableElementFromPoint(Control.MousePosition) != null)
				{
					return;
				}
				// 使用“Selected”属性选中对应的行
				gridRow.Selected = true;
				string flowID = "";
				// 保存选中的FlowID
				try
				{
					flowID = ((Infragistics.Win.UltraWinDataSource.UltraDataRow)gridRow.ListObject).Tag.ToString();
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex.Message);
					return;
				}
				if (SelectFlowID == flowID)
				{
					return;
				}
				SelectFlowID = flowID;
				ShowProcessInstance(SelectFlowID);
			}
			catch (Exception exception)
			{
				FlowAdminException.LogException(exception);
			}
		}
		/// <summary>
		/// 显示流程实例
		/// </summary>
		/// <param name="strID">日志记录的ID</param>
		public void ShowProcessInstance(string strID)
		{
			// Looks up the process-instance ID for a log record ID in the workflow database, then
			// reads its scheme, process and version. An empty result at either step returns
			// without showing a dialog. The dialog is created anew in the static _info field,
			// shown modally on top, and every result it returns is ignored.
			if (strID == null || strID == "") return;
			string piid = EngineLogBook.GetPIIDFromID(LoginInfo.getWFConString(), strID);
			if (piid == null || piid == "") return;
			string schemeCode = "";
			string processCode = "";
			string version = "";
			Contraller.FlowInstance.ReadInstanceInfo(LoginInfo.getWFConString(), piid, ref schemeCode, ref processCode, ref version);
			if (schemeCode == "" || processCode == "" || version == "")
			{
				return;
			}
			_info = new InstanceInfo(schemeCode, processCode, piid);
			_info.TopMost = true;
			DialogResult result = _info.ShowDialog();
			switch (result)
			{
				case DialogResult.Cancel:
				case DialogResult.OK:
				case DialogResult.Abort:
					break;
			}
		}

		/// <summary>
		/// Shared dialog field. ShowProcessInstance replaces it on each call, so the instance
		/// created here is used only until the first call.
		/// </summary>
		private static InstanceInfo _info = new InstanceInfo();

		private void btnGo_Click(object sender, System.EventArgs e)
		{
			// PageSize is read from txtPagesize outside the try. The page number must lie in
			// 1..TotalPages before a Jump request is made; with 4 pages, an entry of 0 or 5 does
			// nothing.
			PageSize = System.Convert.ToInt32(this.txtPagesize.Text);
			try
			{
				PageNum = System.Convert.ToInt32(this.txtTurnPage.Text);
			}
			catch (Exception exp)
			{
				System.Console.WriteLine(exp.Message);
				return;
			}
			if (this.PageNum < 1) return;
			if (this.PageNum > this.TotalPages)
			{
				return;
			}
			if (logBook != null)
			{
				Action = "Jump";
				this.ShowLog(logBook.GetLogs(
					ref msg
					, ref PageSize
					, ref CurPageNum
					, ref PageNum
					, ref TotalPages
					, ref TotalRecords
					, ref CursorBegin
					, ref CursorEnd
					, ref EndCursorBegin
					, ref EndCursorEnd
					, ref Action));
			}
		}

		private void btnFrist_Click(object sender, System.EventArgs e)
		{
			// Already on page one, so First does nothing; Back uses the same guard.
			if (this.CurPageNum <= 1) return;
			if (logBook != null)
			{
				Action = "Frist";
				this.ShowLog(logBook.GetLogs(
					ref msg
					, ref PageSize
					, ref CurPageNum
					, ref PageNum
					, ref TotalPages
					, ref TotalRecords
					, ref CursorBegin
					, ref CursorEnd
					, ref EndCursorBegin
					, ref EndCursorEnd
					, ref Action));
			}
		}

		private void btnPriv_Click(object sender, System.EventArgs e)
		{
			if (this.CurPageNum <= 1) return;
			if (logBook != null)
			{
				Action = "Back";
				this.ShowLog(logBook.GetLogs(
					ref msg
					, ref PageSize
					, ref CurPageNum
					, ref PageNum
					, ref TotalPages
					, ref TotalRecords
					, ref CursorBegin
					, ref CursorEnd
					, ref EndCursorBegin
					, ref EndCursorEnd
					, ref Action));
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// On the last page Next and End do nothing. The test is equality, so it relies on
			// GetLogs never leaving CurPageNum above TotalPages.
			if (this.CurPageNum == this.TotalPages) return;
			if (logBook != null)
			{
				Action = "Next";
				this.ShowLog(logBook.GetLogs(
					ref msg
					, ref PageSize
					, ref CurPageNum
					, ref PageNum
					, ref TotalPages
					, ref TotalRecords
					, ref CursorBegin
					, ref CursorEnd
					, ref EndCursorBegin
					, ref EndCursorEnd
					, ref Action));
			}
		}

		private void btnLast_Click(object sender, System.EventArgs e)
		{
			if (this.CurPageNum == this.TotalPages) return;
			if (logBook != null)
			{
				Action = "End";
				this.ShowLog(logBook.GetLogs(
					ref msg
					, ref PageSize
					, ref CurPageNum
					, ref PageNum
					, ref TotalPages
					, ref TotalRecords
					, ref CursorBegin
					, ref CursorEnd
					, ref EndCursorBegin
					, ref EndCursorEnd
					, ref Action));
			}
		}

		/// <summary>
		/// Managed copy of the native setup record that GetSetupInfo fills. The sequential layout
		/// and the fixed array sizes must match the native field order and sizes exactly. Boolean
		/// marshals as a 4-byte BOOL by default, and the text fields arrive as NUL-padded UTF-16
		/// bytes that GetMailSetup decodes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct SETUPINFO
		{
			public Int32 bSetup;                                 // 是否已设置

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
			public Byte[] sPop3;								// POP3服务器地址
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
			public Byte[] sSmtp;								// SMTP服务器地址
			public Int32 nPop3Port;								// POP3端口
			public Int32 nSmtpPort;								// SMTP端口
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public Byte[] sMailUser;							// 邮件账号
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public Byte[] sMailPassword;						// 密码

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public Byte[] sPostUser;							// 通信系统中的账号
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public Byte[] sPostPath;							// 邮箱位置
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public Byte[] sUserAddr;							// 邮箱地址

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public Byte[] sMailCharset;							// 字符集
			public Boolean bSmtpSSL;							// SSL
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
			public Byte[] sSenderName;							// 邮件账号姓名

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public Byte[] sMailUser_big;						// 邮件账号（超过64长度时）
		}

		/// <summary>
		/// Key of a record to retire: its timestamp, recipient and source table. It is gathered
		/// while the reader is open and applied after the reader closes.
		/// </summary>
		public struct DeleteMailInfos
		{
			public string idsdateimestime;
			public string m_sendmailAddress;
			public string tablename;
		}

		/// <summary>
		/// Snapshot of one queued record, decoded from the reader with port 25 and SendCount 1 for
		/// empty values, bSSL as a bool and ^ turned into apostrophes. The connection can therefore
		/// close before any mail is sent.
		/// </summary>
		public struct SendMailInfo
		{
			public string SendMailDateTime;
			public string SmtpServer;
			public int SmtpPort;
			public string SendmailAccount;
			public string SendmailFrom;
			public string SendmailAddress;
			public int SendCount;
			public string SendmailError;
			public string SendmailContend_type;
			public string SendmailTopic;
			public string SendmailSenderName;
			public bool bSmtpSSL;
			public string SendmailCharset;
			public string SendmailAttachmentFiles;
			public string SendmailContendValue;
		}
	}
}
