/*
 * Reads, pages, clears and exports one log book, taking the provider from the connection string
 * and the tables from bookType. IsMailBook makes Open choose SQLite, through SqLitePath, or SQL
 * Server. SelectSql, IdSql and ClearLogs turn bookType into SQL, Command binds @BookID and the
 * @IDn list, and Fill reads the rows through Load into a table with no key. Paging reads every ID
 * first, cuts one page from that list in memory, then selects only those IDs. The static members
 * read instance logs from SQL Server, run statements on the mail-log file, and start or stop a
 * Windows service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;
using Microsoft.Win32;

namespace UFIDA.U8.WorkFlow.Admin.Engine
{
    /// <summary>
    /// One log book: the engine's living log (WF_CurrentLog), an archived book (wf_hislog rows of
    /// one wf_hisLogIndex entry), or a mail log of the message center's SQLite file
    /// (MsgCenterSendMail.dll: success, failed, recipient-not-found, or all three). A connection
    /// string with "Version=3" is a SQLite one; any other is a SQL Server one.
    /// </summary>
    public class EngineLogBook
    {
        /// <summary>
        /// PDName comes from a subquery over the instance's flows joined to their releases, so a
        /// row whose PIID has no active flow gets null; max picks one name when several flows
        /// match.
        /// </summary>
        private const string EngineColumns = "l.ID,l.CreateTime,l.PIID,(select max(r.WorkflowName) from WF_ActiveFlow f inner join Table_WorkFlowRelease r on r.PDID = f.PDID where f.PIID = l.PIID) as PDName,l.LogFromPC as logfrompc,l.MesType as mestype,l.MesInfo as mesinfo,l.ErrType,l.ErrMsg,l.StackTrace";
        /// <summary>
        /// {0} becomes the literal 0 or 1 for TaskState, so rows from the three mail tables can
        /// still be told apart once they are united.
        /// </summary>
        private const string MailColumns = "ID,0 as isSelected,SendMailDateTime,smtpServer,smtpPort,sendmailaccount,sendmailFrom,sendmailAddress,{0} as TaskState,SendCount,sendmailError,sendmailContend_type,sendmailTopic,sendmailSenderName,bSSL,sendmailCharset,sendmailAttachmentFiles,sendmailContendValue";

        private string mConnectionString;
        private string mEngineName;
        /// <summary>
        /// A new book is the living log until BookType is set.
        /// </summary>
        private LogBookType bookType = LogBookType.LivingLogBook;
        private string keepUser = "";
        private string logBookID = "";
        private string saveTime = "";

        public EngineLogBook(string ConnectionString, string EngineName)
        {
            mConnectionString = ConnectionString;
            mEngineName = EngineName;
        }

        public LogBookType BookType { get { return bookType; } set { bookType = value; } }
        public string KeepUser { get { return keepUser; } set { keepUser = value; } }
        public string LogBookID { get { return logBookID; } set { logBookID = value; } }
        public string SaveTime { get { return saveTime; } set { saveTime = value; } }
        public string EngineServerName { get { return mEngineName; } }

        /// <summary>
        /// An archived book is named by its archive time, the living book by its engine.
        /// </summary>
        public string LogBookName
        {
            get { return bookType == LogBookType.HistoryLogBook ? saveTime : mEngineName; }
        }

        private bool IsMailBook
        {
            // Any string that contains Version=3, in any letter case, counts as SQLite;
            // MailLogConnectionString's "...;Version=3;" does, and a SQL Server string without it
            // does not.
            get { return mConnectionString != null && mConnectionString.IndexOf("Version=3", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        #region the rows
        /// <summary>
        /// The select of this book's rows, newest first; the mail books add the grid's columns
        /// isSelected and TaskState (0 success, 1 failed). With ids, only those rows, passed as the
        /// parameters @ID0, @ID1... (see Command).
        /// </summary>
        private string SelectSql(List<long> ids)
        {
            string idFilter = null;
            if (ids != null)
            {
                string[] names = new string[ids.Count];
                // Three ids give "@ID0,@ID1,@ID2". Command binds the same names in the same order,
                // so the two must stay in step.
                for (int i = 0; i < names.Length; i++) names[i] = "@ID" + i;
                idFilter = string.Join(",", names);
            }
            string where = idFilter == null ? "" : " where ID in (" + idFilter + ")";
            if (IsMailBook)
            {
                switch (bookType)
                {
                    case LogBookType.SendmailSuccessLog:
                        return "select " + string.Format(MailColumns, 0) + " from SendMailSuccessMessageTable" + where + " order by ID desc";
                    case LogBookType.SendmailFailedLog:
                        return "select " + string.Format(MailColumns, 1) + " from SendMailFailedMessageTable" + where + " order by ID desc";
                    case LogBookType.SendmailUserNoFoundLog:
                        return "select " + string.Format(MailColumns, 1) + " from SendMailUserNotFoundMessageTable" + where + " order by ID desc";
                    default:
                        // The union is wrapped in a subquery so that the where and the order by
                        // SendMailDateTime apply to the united rows; IdSql returns null for this
                        // book, so GetLogs never pages it.
                        return "select * from (select " + string.Format(MailColumns, 0) + " from SendMailSuccessMessageTable union all select "
                            + string.Format(MailColumns, 1) + " from SendMailFailedMessageTable union all select "
                            + string.Format(MailColumns, 1) + " from SendMailUserNotFoundMessageTable) a" + where + " order by SendMailDateTime desc";
                }
            }
            // The archived book's SQL names @BookID, and Command binds it because it finds that
            // name in the text.
            if (bookType == LogBookType.HistoryLogBook)
                return "select " + EngineColumns + " from wf_hislog l where l.HisLogsID = @BookID" + (idFilter == null ? "" : " and l.ID in (" + idFilter + ")") + " order by l.ID desc";
            return "select " + EngineColumns + " from WF_CurrentLog l" + (idFilter == null ? "" : " where l.ID in (" + idFilter + ")") + " order by l.ID desc";
        }

        private string IdSql()
        {
            if (IsMailBook)
            {
                switch (bookType)
                {
                    case LogBookType.SendmailSuccessLog: return "select ID from SendMailSuccessMessageTable order by ID desc";
                    case LogBookType.SendmailFailedLog: return "select ID from SendMailFailedMessageTable order by ID desc";
                    case LogBookType.SendmailUserNoFoundLog: return "select ID from SendMailUserNotFoundMessageTable order by ID desc";
                    // null marks the all-mail book as having no pages, and GetLogs then returns
                    // every row.
                    default: return null;
                }
            }
            if (bookType == LogBookType.HistoryLogBook)
                return "select ID from wf_hislog where HisLogsID = @BookID order by ID desc";
            return "select ID from WF_CurrentLog order by ID desc";
        }

        private DbConnection Open()
        {
            // The caller owns the opened connection and must dispose it; SQLite strings pass
            // through SqLitePath first so that Windows paths open on other systems.
            DbConnection cn = IsMailBook ? (DbConnection)new SQLiteConnection(SqLitePath(mConnectionString)) : new SqlConnection(mConnectionString);
            cn.Open();
            return cn;
        }

        private DbCommand Command(DbConnection cn, string sql, List<long> ids = null)
        {
            DbCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            // @BookID is bound only when the SQL names it, so the living and mail books run
            // without it; a null logBookID is sent as "".
            if (sql.Contains("@BookID"))
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@BookID";
                p.Value = logBookID ?? "";
                cmd.Parameters.Add(p);
            }
            for (int i = 0; ids != null && i < ids.Count; i++)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@ID" + i;
                p.Value = ids[i];
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        private DataSet Fill(string sql, List<long> ids = null)
        {
            DataSet ds = new DataSet();
            // The connection and the reader close once the table is loaded; the DataSet keeps the
            // copied rows.
            using (DbConnection cn = Open())
            using (DbDataReader reader = Command(cn, sql, ids).ExecuteReader())
                ds.Tables.Add(Load(reader));
            return ds;
        }

        /// <summary>
        /// The reader's rows as they come: the all-mail book unites three tables whose IDs overlap,
        /// so no key is taken over from the source.
        /// </summary>
        private static DataTable Load(DbDataReader reader)
        {
            DataTable table = new DataTable("Log");
            for (int i = 0; i < reader.FieldCount; i++)
                table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
                // Rows.Add copies the values into a new row, so one array serves every read.
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// All rows of the book.
        /// </summary>
        public DataSet GetLogs(ref ResultInfo msg)
        {
            // Errors come back in msg instead of being thrown. On failure the DataSet has no
            // tables, so callers check msg.Result before reading Tables[0], as ExportLogRecords
            // does.
            msg = new ResultInfo();
            try
            {
                DataSet ds = Fill(SelectSql(null));
                msg.Result = true;
                return ds;
            }
            catch (Exception exp)
            {
                msg.Result = false;
                msg.Message = exp.Message;
                return new DataSet();
            }
        }

        /// <summary>
        /// One page of the book, newest first. Action moves the page: Frist, Back, Next, End, or
        /// Jump to PageNum. The counts and the IDs of the page's first and last rows come back.
        /// The all-mail book has no pages: it gives every row.
        /// </summary>
        public DataSet GetLogs(ref ResultInfo msg, ref int PageSize, ref int CurPageNum, ref int PageNum, ref int TotalPages, ref int TotalRecords,
            ref int CursorBegin, ref int CursorEnd, ref int EndCursorBegin, ref int EndCursorEnd, ref string Action)
        {
            msg = new ResultInfo();
            try
            {
                string idSql = IdSql();
                if (idSql == null)
                {
                    // Without pages, the totals describe one page that holds every row, and the
                    // cursor values stay as the caller passed them.
                    DataSet all = Fill(SelectSql(null));
                    TotalRecords = all.Tables[0].Rows.Count;
                    TotalPages = 1;
                    CurPageNum = 1;
                    msg.Result = true;
                    return all;
                }
                List<long> ids = new List<long>();
                using (DbConnection cn = Open())
                using (DbDataReader reader = Command(cn, idSql).ExecuteReader())
                    while (reader.Read())
                        ids.Add(Convert.ToInt64(reader[0]));

                // A page size below 1 becomes 50 and is written back to the caller through the ref
                // parameter.
                if (PageSize < 1) PageSize = 50;
                TotalRecords = ids.Count;
                // This is ceiling division with at least one page: 120 ids at 50 a page give
                // (120+49)/50 = 3 pages, and no ids still give 1.
                TotalPages = Math.Max(1, (ids.Count + PageSize - 1) / PageSize);
                // An Action that matches no case leaves CurPageNum as passed, so the current page
                // is read again.
                switch (Action)
                {
                    case UFIDA.U8.Workflow.Admin.UI.ButtonAction.Back: CurPageNum = CurPageNum - 1; break;
                    case UFIDA.U8.Workflow.Admin.UI.ButtonAction.Next: CurPageNum = CurPageNum + 1; break;
                    case UFIDA.U8.Workflow.Admin.UI.ButtonAction.Jump: CurPageNum = PageNum; break;
                    case UFIDA.U8.Workflow.Admin.UI.ButtonAction.End: CurPageNum = TotalPages; break;
                    case UFIDA.U8.Workflow.Admin.UI.ButtonAction.Frist: CurPageNum = 1; break;
                }
                // Clamping keeps the page in 1..TotalPages, so Back on page 1 stays on page 1 and
                // Next on the last page stays there.
                CurPageNum = Math.Max(1, Math.Min(TotalPages, CurPageNum));
                int first = (CurPageNum - 1) * PageSize;
                // With 120 ids, page 3 starts at 100 and takes min(50, 20) = 20 ids; the Min and
                // Max calls keep GetRange inside the list even when it is empty.
                List<long> page = ids.GetRange(Math.Min(first, ids.Count), Math.Max(0, Math.Min(PageSize, ids.Count - first)));
                int lastFirst = (TotalPages - 1) * PageSize;
                // With 120 ids, lastFirst is 100, so the last page runs from ids[100] to ids[119].
                // IDs are cast to int, and an empty list gives 0.
                EndCursorBegin = ids.Count > lastFirst ? (int)ids[lastFirst] : 0;
                EndCursorEnd = ids.Count > 0 ? (int)ids[ids.Count - 1] : 0;
                // The ids are newest first, so CursorBegin is the page's highest ID and CursorEnd
                // its lowest.
                CursorBegin = page.Count > 0 ? (int)page[0] : 0;
                CursorEnd = page.Count > 0 ? (int)page[page.Count - 1] : 0;

                // An empty page would leave "in ()" in the SQL. The id -1 keeps the list
                // non-empty, so the query still returns the book's columns.
                if (page.Count == 0) page.Add(-1);
                DataSet ds = Fill(SelectSql(page), page);
                msg.Result = true;
                return ds;
            }
            catch (Exception exp)
            {
                msg.Result = false;
                msg.Message = exp.Message;
                return new DataSet();
            }
        }

        /// <summary>
        /// Empties the book: the living log, the archived book with its index row, or the mail
        /// table(s).
        /// </summary>
        public ResultInfo ClearLogs()
        {
            ResultInfo msg = new ResultInfo();
            string sql;
            if (IsMailBook)
            {
                switch (bookType)
                {
                    case LogBookType.SendmailSuccessLog: sql = "delete from SendMailSuccessMessageTable"; break;
                    case LogBookType.SendmailFailedLog: sql = "delete from SendMailFailedMessageTable"; break;
                    case LogBookType.SendmailUserNoFoundLog: sql = "delete from SendMailUserNotFoundMessageTable"; break;
                    // The all-mail book clears its three tables with one command text that holds
                    // three statements.
                    default: sql = "delete from SendMailSuccessMessageTable;delete from SendMailFailedMessageTable;delete from SendMailUserNotFoundMessageTable"; break;
                }
            }
            else if (bookType == LogBookType.HistoryLogBook)
                sql = "delete from wf_hislog where HisLogsID = @BookID;delete from wf_hisLogIndex where HisLogsID = @BookID";
            else
                sql = "delete from WF_CurrentLog";
            try
            {
                // The archived book deletes its log rows before its index row, both by @BookID, in
                // a single command.
                using (DbConnection cn = Open())
                    Command(cn, sql).ExecuteNonQuery();
                msg.Result = true;
            }
            catch (Exception exp)
            {
                msg.Result = false;
                msg.Message = exp.Message;
            }
            return msg;
        }

        /// <summary>
        /// Writes the book's rows to a file: Append adds them as tab-separated lines to what the
        /// file holds, XmlFile writes them as an XML data set.
        /// </summary>
        public ResultInfo ExportLogRecords(string filename, LogBookExportType exportType)
        {
            ResultInfo msg = new ResultInfo();
            // Export reads every row through GetLogs, so paging does not limit it, and a read
            // failure is returned as GetLogs reported it.
            DataSet ds = GetLogs(ref msg);
            if (!msg.Result) return msg;
            try
            {
                DataTable table = ds.Tables[0];
                if (exportType == LogBookExportType.XmlFile)
                {
                    // WriteSchema stores the column types with the rows, so the file can be read
                    // back into a DataSet.
                    ds.WriteXml(filename, XmlWriteMode.WriteSchema);
                }
                else
                {
                    // Passing true appends, so exporting twice to one file writes the lines twice;
                    // the tab format has no header line.
                    using (StreamWriter w = new StreamWriter(filename, true, System.Text.Encoding.UTF8))
                    {
                        foreach (DataRow row in table.Rows)
                            w.WriteLine(string.Join("\t", Array.ConvertAll(row.ItemArray, v => Convert.ToString(v))));
                    }
                }
                msg.Result = true;
            }
            catch (Exception exp)
            {
                msg.Result = false;
                msg.Message = exp.Message;
            }
            return msg;
        }
        #endregion

        #region instance logs
        /// <summary>
        /// The living log's rows of one process instance.
        /// </summary>
        public static DataSet GetInstanceLogs(ref ResultInfo msg, string ConnectionString, string PIID)
        {
            msg = new ResultInfo();
            DataSet ds = new DataSet();
            try
            {
                using (SqlConnection cn = new SqlConnection(ConnectionString))
                {
                    cn.Open();
                    // This always uses the SQL Server provider and reads only WF_CurrentLog,
                    // whatever bookType an instance would have.
                    SqlCommand cmd = new SqlCommand("select " + EngineColumns + " from WF_CurrentLog l where l.PIID = @PIID order by l.ID desc", cn);
                    cmd.Parameters.AddWithValue("@PIID", PIID ?? "");
                    using (SqlDataReader reader = cmd.ExecuteReader())
                        ds.Tables.Add(Load(reader));
                }
                msg.Result = true;
            }
            catch (Exception exp)
            {
                msg.Result = false;
                msg.Message = exp.Message;
            }
            return ds;
        }

        /// <summary>
        /// The process instance of a log row (living log first, then the archives); "" when none.
        /// </summary>
        public static string GetPIIDFromID(string ConnectionString, string ID)
        {
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                // WF_CurrentLog is tried first. A null or missing PIID there falls through to
                // wf_hislog, and an ID found in neither gives "".
                foreach (string table in new[] { "WF_CurrentLog", "wf_hislog" })
                {
                    SqlCommand cmd = new SqlCommand("select PIID from " + table + " where ID = @ID", cn);
                    cmd.Parameters.AddWithValue("@ID", ID ?? "");
                    object piid = cmd.ExecuteScalar();
                    if (piid != null && piid != DBNull.Value)
                        return piid.ToString();
                }
            }
            return "";
        }
        #endregion

        #region the message center's mail-log file
        /// <summary>
        /// The install folder (HKLM\SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath).
        /// </summary>
        public static string GetInstallU8Path()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath"))
            {
                object path = key == null ? null : key.GetValue("");
                // Trailing backslashes are cut so that GetInstallPath can add its own; a missing
                // key or value gives "".
                return path == null ? "" : path.ToString().TrimEnd('\\');
            }
        }

        /// <summary>
        /// The message center's folder, where its mail-log file lies (ends with a backslash).
        /// </summary>
        public static string GetInstallPath()
        {
            return GetInstallU8Path() + "\\MessageCenter\\";
        }

        /// <summary>
        /// A SQLite connection string whose file name this system's native SQLite library takes as it is.
        /// </summary>
        public static string SqLitePath(string connectionString)
        {
            // On Windows the string is returned unchanged.
            if (Path.DirectorySeparatorChar == '\\') return connectionString;
            // The native SQLite library takes the file name as it is: the Windows separators
            // become this system's.
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(connectionString, @"Data Source=([^;]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!m.Success) return connectionString;
            string file = System.Text.RegularExpressions.Regex.Replace(m.Groups[1].Value.Trim().Replace('\\', '/'), "/+", "/");
            return connectionString.Replace(m.Value, "Data Source=" + file);
        }

        private static string MailLogConnectionString()
        {
            // The mail log is the file MsgCenterSendMail.dll in the message center folder, opened
            // as a SQLite version 3 database.
            return SqLitePath("Data Source=" + GetInstallPath() + "MsgCenterSendMail.dll;Version=3;");
        }

        public static int SqLiteExecuteNonQuery(string sql)
        {
            using (SQLiteConnection cn = new SQLiteConnection(MailLogConnectionString()))
            {
                cn.Open();
                // Runs sql as given, with no parameters, and returns the count of affected rows.
                return new SQLiteCommand(sql, cn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first value that sql (with wherestring after it) gives, as a number; 0 when none.
        /// </summary>
        public static int SqLiteExecuteGetID(string sql, string wherestring)
        {
            using (SQLiteConnection cn = new SQLiteConnection(MailLogConnectionString()))
            {
                cn.Open();
                // sql and wherestring are joined with nothing between them, so wherestring must
                // bring its own leading space.
                object value = new SQLiteCommand(sql + wherestring, cn).ExecuteScalar();
                // A first value that is not numeric makes Convert.ToInt32 throw.
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
        }
        #endregion

        #region the mail service
        public static void StopService(string serviceName)
        {
            ControlService(serviceName, false);
        }

        public static void StartService(string serviceName)
        {
            ControlService(serviceName, true);
        }

        private static void ControlService(string serviceName, bool start)
        {
            try
            {
                using (System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(serviceName))
                {
                    // Only a stopped service is started and only a running one is stopped; other
                    // states, such as pending ones, are left alone. Each wait lasts up to 30
                    // seconds, and any error, including a timeout, goes to the debug output and is
                    // not thrown.
                    if (start && sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        sc.Start();
                        sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    else if (!start && sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        sc.Stop();
                        sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception exp)
            {
                OutputDebugStringSendMailAdmin("ControlService " + serviceName + ": " + exp.Message);
            }
        }

        public static void OutputDebugStringSendMailAdmin(string message)
        {
            // Debug.WriteLine writes only in builds that define DEBUG.
            System.Diagnostics.Debug.WriteLine("OutputDebugStringSendMailAdmin::" + message);
        }
        #endregion
    }
}
