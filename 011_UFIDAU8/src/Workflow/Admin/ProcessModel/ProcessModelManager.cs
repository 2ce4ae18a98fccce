/*
 * Reads workflow designs, their release records, account data and the workflow kind tree from SQL
 * Server, and returns them as DataSets, ArrayLists of info objects or a dictionary. Instance
 * methods query through the connection string stored at construction and report failure through a
 * ResultInfo passed by ref. Static methods take the connection string as an argument, show a
 * SqlException in a message box and return what they had collected up to that point. Each call
 * opens its own SqlConnection and closes it in a finally block, so calls share no connection. A
 * kind tree is built in steps: GetTopNodes returns the roots, then getChildKinds attaches children
 * recursively and fills each child's workflow cells through getKindCells. In the list methods,
 * type 0 selects designs not yet released or edited since release, and any other value selects
 * release rows.
 */
namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Windows.Forms;
    using peldavik.U8.SendMail.ProcessResourceManager;

    /// <summary>
    /// The connection string is the only state, and only the instance methods read it; static
    /// members get their connection string from the caller.
    /// </summary>
    public class ProcessModelManager
    {
        private string mConnectionString = "";

        /// <summary>
        /// Stores the string as given without opening or testing a connection, so a bad string only
        /// fails when a query method opens it.
        /// </summary>
        public ProcessModelManager(string ConnectionString)
        {
            this.mConnectionString = ConnectionString;
        }

        public ResultInfo CancelPublish(string ModelID, string AccountID, string year)
        {
            return null;
        }

        /// <summary>
        /// Returns one AccountInfo per ua_account row whose cAcc_Id equals accid, filling Acc_Id,
        /// Acc_Name and Year as strings and leaving EndYear unset. The list is empty when nothing
        /// matches, and it is still returned when the query fails.
        /// </summary>
        public static ArrayList GetAccountList(string ConnectionString, string accid)
        {
            SqlConnection connection = null;
            ArrayList list = new ArrayList();
            try
            {
                SqlDataReader reader;
                connection = new SqlConnection(ConnectionString);
                string cmdText = "select cAcc_Id,cAcc_Name,iYear from ua_account where cAcc_Id = @cAcc_Id";
                SqlCommand command = new SqlCommand(cmdText, connection);
                // No size is given, so SqlClient takes the parameter length from the value; a null
                // accid is sent as an empty string rather than DBNull.
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar));
                command.Parameters["@cAcc_Id"].Value = accid ?? "";
                connection.Open();
                // HasRows only guards the read loop; the reader is closed on both paths before the
                // connection is closed in finally.
                if ((reader = command.ExecuteReader()).HasRows)
                {
                    while (reader.Read())
                    {
                        AccountInfo info = new AccountInfo();
                        info.Acc_Id = reader["cAcc_Id"].ToString();
                        info.Acc_Name = reader["cAcc_Name"].ToString();
                        info.Year = reader["iYear"].ToString();
                        list.Add(info);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                // Any SqlException is written to the console and shown as a warning box, with the
                // exception type and message placed between localized text pieces. The method then
                // returns the list, which keeps any rows read before the failure.
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return list;
            }
            finally
            {
                connection.Close();
            }
            // Only a SqlException is caught here; any other exception type leaves the method after
            // finally has closed the connection.
            return list;
        }

        /// <summary>
        /// Picks the single account-database row with the latest iBeginYear that is not after
        /// iYear. For example, with begin years 10, 13 and 16 and iYear 14, the rows at 10 and 13
        /// qualify, and TOP 1 with DESC order keeps 13. When that row has no iEndYear, the SQL uses
        /// the largest iyear in ua_period for the account where bisdelete is 0. The list holds at
        /// most one AccountInfo, and this is the only account query that fills EndYear.
        /// </summary>
        public static ArrayList GetAccountYearList(string ConnectionString, string AccountID, string iYear)
        {
            SqlConnection connection = null;
            ArrayList list = new ArrayList();
            try
            {
                SqlDataReader reader;
                connection = new SqlConnection(ConnectionString);
                string cmdText = "SELECT Top 1 UA_AccountDatabase.cAcc_Id,cAcc_Name,UA_AccountDatabase.iBeginYear as iYear, isnull(UA_AccountDatabase.iEndYear,(select max(iyear) from ua_period where cacc_id = @cAcc_Id  and bisdelete=0)) as iEndYear ";
                cmdText = cmdText + " FROM UA_AccountDatabase,UA_Account  ";
                cmdText = cmdText + " where UA_Account.cAcc_Id = UA_AccountDatabase.cAcc_Id ";
                cmdText = cmdText + " and UA_Account.cAcc_Id=@cAcc_Id and UA_AccountDatabase.iBeginYear<=@year ORDER BY UA_AccountDatabase.iBeginYear DESC ";
                SqlCommand command = new SqlCommand(cmdText, connection);
                // With a declared size of 3, SqlClient sends at most three characters of
                // AccountID.
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = AccountID;
                command.Parameters.Add(new SqlParameter("@year", SqlDbType.SmallInt));
                // The string is converted to SmallInt only when the command runs. A non-numeric or
                // out-of-range year fails with a conversion exception, which the SqlException
                // handler below does not catch.
                command.Parameters["@year"].Value = iYear;
                connection.Open();
                if ((reader = command.ExecuteReader()).HasRows)
                {
                    while (reader.Read())
                    {
                        AccountInfo info = new AccountInfo();
                        info.Acc_Id = reader["cAcc_Id"].ToString();
                        info.Acc_Name = reader["cAcc_Name"].ToString();
                        info.Year = reader["iYear"].ToString();
                        info.EndYear = reader["iEndYear"].ToString();
                        list.Add(info);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return list;
            }
            finally
            {
                connection.Close();
            }
            return list;
        }

        /// <summary>
        /// Returns the release history of one workflow, newest release first, as one table in the
        /// DataSet. Version is renamed ReleaseVersion, DesignVersion is renamed Version, and Status
        /// is always the literal '0'. Any failure, including a strFlowID that is not a GUID or a
        /// non-numeric Year, sets ErrorMessage.Result to false with the exception text and returns
        /// the DataSet empty.
        /// </summary>
        public DataSet GetModelHistoryList(string AccountID, string Year, string strFlowID, ref ResultInfo ErrorMessage)
        {
            // The caller's ResultInfo is always replaced by a new object, so values the caller put
            // in it are not kept.
            ErrorMessage = new ResultInfo();
            DataSet dataSet = new DataSet();
            // ORDER BY names the alias ReleaseVersion, so rows sort by the Version column. NOLOCK
            // reads without waiting for locks held by other writers.
            string selectCommand = "select  PDID,UniqueKey,WorkflowName,ReleaseTime as LastUpdatedDateTime, '0' as Status,cBizEventId,Version as ReleaseVersion, DesignVersion as Version,WK_ID from Table_WorkFlowReleaseHistory   WITH (NOLOCK) where WK_ID=@WK_ID Order By ReleaseVersion DESC";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.mConnectionString);
                SqlCommand command = new SqlCommand(selectCommand, connection);
                command.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                // new Guid throws FormatException on a malformed id and ArgumentNullException on
                // null; the general catch below turns either into a failed ResultInfo.
                command.Parameters["@WK_ID"].Value = new Guid(strFlowID);
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = AccountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(Year);
                connection.Open();
                // The query text passed to this constructor never runs, because the next line
                // replaces SelectCommand with the parameterized command. Fill uses the connection
                // already opened above and leaves it open for finally to close.
                SqlDataAdapter adapter = new SqlDataAdapter("select  top 1 UniqueKey ReleaseVersion from Table_WorkFlowReleaseHistory   WITH (NOLOCK) where UniqueKey = 0", connection);
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                ErrorMessage.Result = true;
            }
            catch (Exception exception)
            {
                ErrorMessage.Result = false;
                ErrorMessage.Message = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return dataSet;
        }

        /// <summary>
        /// Fills one table of workflows of one kind; strKind "" means workflows with no kind, and
        /// any other value must parse as a GUID. With type 0, it returns active designs (Status =
        /// 1) that either have no release row or whose Version is greater than their release row's
        /// DesignVersion. Any other type returns the release rows of that kind, with ReleaseTime
        /// shown as LastUpdatedDateTime and DesignVersion as Version.
        /// </summary>
        public DataSet GetModelList(int type, string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage)
        {
            ErrorMessage = new ResultInfo();
            DataSet dataSet = new DataSet();
            string selectCommand = "";
            if (type == 0)
            {
                selectCommand = "select  WorkflowName,LastUpdatedDateTime,Status,cBizEventId,Version,WK_ID from Table_WorkFlow   WITH (NOLOCK) where  Status = 1 ";
                // The same empty-or-GUID test picks the KindID filter for each half of the union
                // and decides below whether @KindID is added, so the SQL text and the parameters
                // stay in step.
                if (strKind == "")
                {
                    selectCommand = selectCommand + " And KindID is Null ";
                }
                else
                {
                    selectCommand = selectCommand + " And KindID=@KindID ";
                }
                selectCommand = selectCommand + " And WK_ID not In ";
                selectCommand = selectCommand + " (Select WK_ID From Table_WorkFlowRelease )";
                // UNION removes duplicate rows, so a workflow that meets both conditions appears
                // once. Only the first half reads with NOLOCK.
                selectCommand = selectCommand + " union ";
                selectCommand = selectCommand + " select  WorkflowName,LastUpdatedDateTime,Status,cBizEventId,Version,WK_ID from Table_WorkFlow where  Status = 1 ";
                if (strKind == "")
                {
                    selectCommand = selectCommand + " And KindID is Null ";
                }
                else
                {
                    selectCommand = selectCommand + " And KindID=@KindID ";
                }
                selectCommand = selectCommand + " And WK_ID  In ";
                selectCommand = selectCommand + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                selectCommand = selectCommand + " Where Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                // Example: a design at Version 5 whose release row has DesignVersion 4 is listed
                // again as unpublished, and at Version 4 it is not.
                selectCommand = selectCommand + " And Table_WorkFlow.Version > Table_WorkFlowRelease.DesignVersion ";
                selectCommand = selectCommand + " )";
            }
            else
            {
                selectCommand = "select  WorkflowName,ReleaseTime as LastUpdatedDateTime, Status,cBizEventId,DesignVersion as Version,WK_ID from Table_WorkFlowRelease WITH (NOLOCK) where 1=1 ";
                if (strKind == "")
                {
                    selectCommand = selectCommand + " And KindID is Null ";
                }
                else
                {
                    selectCommand = selectCommand + " And KindID=@KindID ";
                }
            }
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.mConnectionString);
                SqlCommand command = new SqlCommand(selectCommand, connection);
                // A null strKind passes this test and the KindID=@KindID branches above, then new
                // Guid(null) throws, which the general catch reports through ErrorMessage.
                if (strKind != "")
                {
                    command.Parameters.Add(new SqlParameter("@KindID", SqlDbType.UniqueIdentifier));
                    command.Parameters["@KindID"].Value = new Guid(strKind);
                }
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = AccountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(Year);
                connection.Open();
                // As in the history query, the constructor text is replaced by the command on the
                // next line before Fill runs.
                SqlDataAdapter adapter = new SqlDataAdapter("select  * from Table_WorkFlow", connection);
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                ErrorMessage.Result = true;
            }
            catch (Exception exception)
            {
                ErrorMessage.Result = false;
                ErrorMessage.Message = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the same two kinds of list as GetModelList, with each row's business-object name
        /// in the UI language. The type 0 branch adds status, subsystem and support-type filters
        /// and sorts the result.
        /// </summary>
        public DataSet GetModelList872(int type, string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage, bool includeDEL)
        {
            ErrorMessage = new ResultInfo();
            DataSet dataSet = new DataSet();
            string selectCommand = "";
            // The current thread's UI culture name is sent as @LangID and matched against the
            // Lang_ID and localeid columns, so results depend on the culture set on the calling
            // thread.
            string name = Thread.CurrentThread.CurrentUICulture.Name;
            if (type == 0)
            {
                selectCommand = "select  t.WorkflowName,t.LastUpdatedDateTime,r.Status,t.cBizEventId,t.Version,t.WK_ID,abol.cBizObjectName as \r\n";
                // The first half keeps active designs whose release row is missing or has status 0
                // or 2. It also requires the class category to be a subsystem used by the account
                // (dsubsysused set) or one with ntype 1 or null, and a support type that is null,
                // 1 or 3. The WHERE conditions on cl, sa and abol columns drop rows that the left
                // joins left unmatched.
                selectCommand = (selectCommand + "cBizObjectName ,sa.iOrder,abo.fShowOrder\r\nfrom Table_WorkFlow t  join AuditBizObjects_lang as abol  WITH (NOLOCK)  on t.cBizObjectId = abol.cBizObjectId left join auditbizobjects abo on abo.cbizobjectid =abol.cbizobjectid\r\n" + "                left join UFSystem..ua_subsys_base  sa on abo.cCategoryId = sa.cSub_Id \r\n" + "                left join cClassName_Lang cl on abo.cClassName= cl.cClassName  \r\n") + "left join Table_WorkFlowRelease r on r.WK_ID=t.WK_ID\r\n" + "where (r.status is null or r.status in(2,0) ) and t.Status = 1 and cl.Lang_ID=@LangID and abol.Lang_ID =@LangID  and sa.localeid =@LangID and cl.cCategoryId in (select cSub_Id from ufsystem..UA_Account_sub where dsubsysused is not null UNION  SELECT cSub_Id FROM UFSystem..UA_Subsys WHERE (ntype=1 OR ntype IS NULL )) and isnull(abo.iSupportType,1)  in (1,3) and  t.Status = 1";
                // This half filters on KindID only when a kind is given; unlike the second half,
                // it adds no KindID is Null test for an empty strKind.
                selectCommand = (strKind != "") ? (selectCommand + " And t.KindID=@KindID ") : selectCommand;
                selectCommand = selectCommand + " And t.WK_ID not In ";
                selectCommand = selectCommand + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                selectCommand = selectCommand + "  Where Table_WorkFlowRelease.status =0 and Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                // This step excludes workflows whose release row has status 0 and a DesignVersion
                // at least equal to the design's Version. For example, Version 3 with
                // DesignVersion 3 is excluded, and Version 4 with DesignVersion 3 stays.
                selectCommand = selectCommand + " And Table_WorkFlow.Version <= Table_WorkFlowRelease.DesignVersion ";
                selectCommand = selectCommand + " )";
                selectCommand = selectCommand + " union ";
                selectCommand = selectCommand + " select  t.WorkflowName,t.LastUpdatedDateTime,r.Status,t.cBizEventId,t.Version,t.WK_ID,abol.cBizObjectName as \r\n";
                selectCommand = selectCommand + "cBizObjectName ,sa.iOrder,abo.fShowOrder\r\n from Table_WorkFlow t  join AuditBizObjects_lang as abol on t.cBizObjectId = abol.cBizObjectId \r\n";
                // The second half covers only the two listed business-object ids. It accepts them
                // when the language and subsystem locale match, or when they also pass the
                // category test.
                selectCommand = selectCommand + "  left join auditbizobjects abo on abo.cbizobjectid =abol.cbizobjectid\r\n" + "left join Table_WorkFlowRelease r on r.WK_ID=t.WK_ID\r\n" + "                left join UFSystem..ua_subsys_base  sa on abo.cCategoryId = sa.cSub_Id \r\n" + "                left join cClassName_Lang cl on abo.cClassName= cl.cClassName " + " where t.cbizobjectid in('UAPFORM.ApplyCustomersNo','UAPFORM.U870_0003') and (( t.Status = 1 and " + " abol.lang_id = @LangID and sa.localeid =@LangID   )or ( cl.Lang_ID=@LangID and abol.Lang_ID =@LangID and sa.localeid =@LangID  and cl.cCategoryId in (select cSub_Id from ufsystem..UA_Account_sub where dsubsysused is not null  UNION SELECT cSub_Id FROM UFSystem..UA_Subsys WHERE (ntype=1 OR ntype IS NULL )))) and isnull(abo.iSupportType,1)  in (1,3) and t.Status = 1 ";
                selectCommand = (strKind != "") ? (selectCommand + " And t.KindID=@KindID ") : (selectCommand + " And t.KindID is Null ");
                selectCommand = selectCommand + " And (t.WK_ID  In ";
                selectCommand = selectCommand + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                selectCommand = selectCommand + " Where Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                selectCommand = selectCommand + " And Table_WorkFlow.Version > Table_WorkFlowRelease.DesignVersion ";
                // In the second half, a workflow qualifies when its design is newer than its
                // release or its release row is missing or has status 2.
                selectCommand = selectCommand + " )or (r.status is null  or r.status in(2) ))";
                // This ORDER BY sorts the whole union by subsystem order and then by show order;
                // both columns are in each select list, which UNION ordering needs.
                selectCommand = selectCommand + "order by sa.iOrder asc ,abo.fShowOrder asc";
            }
            else
            {
                // Release rows are joined to the language table, so only releases with a name row
                // in the current UI culture are returned.
                selectCommand = "select  WorkflowName,ReleaseTime as LastUpdatedDateTime, Status,cBizEventId,DesignVersion as Version,WK_ID,AuditBizObjects.cBizObjectName as cBizObjectName from Table_WorkFlowRelease join AuditBizObjects_lang as AuditBizObjects WITH (NOLOCK) on Table_WorkFlowRelease.cBizObjectId = AuditBizObjects.cBizObjectId where 1=1  and AuditBizObjects.lang_id=@LangID ";
                selectCommand = (strKind != "") ? (selectCommand + " And KindID=@KindID ") : selectCommand;
            }
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.mConnectionString);
                SqlCommand command = new SqlCommand(selectCommand, connection);
                if (strKind != "")
                {
                    command.Parameters.Add(new SqlParameter("@KindID", SqlDbType.UniqueIdentifier));
                    command.Parameters["@KindID"].Value = new Guid(strKind);
                }
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = AccountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(Year);
                command.Parameters.Add(new SqlParameter("@LangID", SqlDbType.NVarChar));
                command.Parameters["@LangID"].Value = name;
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter("select  * from Table_WorkFlow", connection);
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                ErrorMessage.Result = true;
            }
            catch (Exception exception)
            {
                ErrorMessage.Result = false;
                ErrorMessage.Message = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return dataSet;
        }

        /// <summary>
        /// Works like GetModelList872, but uses a different type 0 query, and includeDEL decides
        /// whether release rows with status 2 count.
        /// </summary>
        public DataSet GetModelList891(int type, string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage, bool includeDEL)
        {
            ErrorMessage = new ResultInfo();
            DataSet dataSet = new DataSet();
            string selectCommand = "";
            string name = Thread.CurrentThread.CurrentUICulture.Name;
            if (type == 0)
            {
                selectCommand = "select  WorkflowName,LastUpdatedDateTime,Status,cBizEventId,Version,WK_ID,AuditBizObjects.cBizObjectName as cBizObjectName from Table_WorkFlow join AuditBizObjects_lang as AuditBizObjects  WITH (NOLOCK)  on Table_WorkFlow.cBizObjectId = AuditBizObjects.cBizObjectId where  Status = 1 and AuditBizObjects.lang_id=@LangID ";
                selectCommand = (strKind != "") ? (selectCommand + " And KindID=@KindID ") : selectCommand;
                selectCommand = selectCommand + " And WK_ID not In ";
                selectCommand = selectCommand + " (Select WK_ID From Table_WorkFlowRelease ";
                // When includeDEL is false, a release row with status 2 does not exclude a design,
                // so a workflow whose only release row has status 2 is listed as unpublished. When
                // it is true, any release row excludes it.
                selectCommand = (!includeDEL) ? (selectCommand + " where Status<>2)") : (selectCommand + " )");
                selectCommand = selectCommand + " union ";
                selectCommand = selectCommand + " select  WorkflowName,LastUpdatedDateTime,Status,cBizEventId,Version,WK_ID,AuditBizObjects.cBizObjectName as cBizObjectName from Table_WorkFlow join AuditBizObjects_lang as AuditBizObjects on Table_WorkFlow.cBizObjectId = AuditBizObjects.cBizObjectId where  Status = 1 and AuditBizObjects.lang_id=@LangID ";
                // The second half tests KindID is Null when no kind is given, while the first half
                // applies no kind filter in that case.
                selectCommand = (strKind != "") ? (selectCommand + " And KindID=@KindID ") : (selectCommand + " And KindID is Null ");
                selectCommand = selectCommand + " And WK_ID  In ";
                selectCommand = selectCommand + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                selectCommand = selectCommand + " Where Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                selectCommand = selectCommand + " And Table_WorkFlow.Version > Table_WorkFlowRelease.DesignVersion ";
                selectCommand = selectCommand + " )";
            }
            else
            {
                // The released list keeps status 0 or 1 rows that pass the language,
                // subsystem-category and support-type filters. It then unions the kind-less
                // releases of the two listed business objects, and that second part ignores
                // strKind.
                selectCommand = "select  WorkflowName,ReleaseTime as LastUpdatedDateTime, Status,cBizEventId,DesignVersion as \r\n";
                selectCommand = selectCommand + "Version,WK_ID,abol.cBizObjectName as cBizObjectName \r\n  from Table_WorkFlowRelease join AuditBizObjects_lang as abol  WITH (NOLOCK) on Table_WorkFlowRelease.cBizObjectId = \r\n";
                selectCommand = selectCommand + "abol.cBizObjectId  left join  auditbizobjects abo on abo.cbizobjectid = abol.cbizobjectid\r\n";
                selectCommand = selectCommand + "  left join UFSystem..ua_subsys_base  sa on abo.cCategoryId = sa.cSub_Id \r\n";
                selectCommand = (selectCommand + "left join cClassName_Lang cl on abo.cClassName= cl.cClassName \r\n") + " where status in (0,1) and cl.Lang_ID=@LangID and abol.Lang_ID =@LangID and sa.localeid =@LangID and cl.cCategoryId in (select cSub_Id from ufsystem..UA_Account_sub where dsubsysused is not null UNION SELECT cSub_Id FROM UFSystem..UA_Subsys WHERE (ntype=1 OR ntype IS NULL )) and isnull(abo.iSupportType,1)  in (1,3)  ";
                selectCommand = (strKind != "") ? (selectCommand + " And KindID=@KindID ") : selectCommand;
                // This step adds an explicit Status<>2 test only when deleted releases are not
                // wanted.
                if (!includeDEL)
                {
                    selectCommand = selectCommand + " And Status<>2";
                }
                selectCommand = selectCommand + " union SELECT WorkflowName,ReleaseTime as LastUpdatedDateTime, Status,cBizEventId,DesignVersion as Version,WK_ID,abol.cBizObjectName as cBizObjectName FROM Table_WorkFlowRelease \r\n";
                selectCommand = selectCommand + "left join AuditBizObjects_lang as abol  WITH (NOLOCK) on Table_WorkFlowRelease.cBizObjectId = \r\n";
                selectCommand = selectCommand + "abol.cBizObjectId Where  (Table_WorkFlowRelease.KindID IS NULL) and Table_WorkFlowRelease.status in(0,1) and Table_WorkFlowRelease.cbizobjectid in('UAPFORM.ApplyCustomersNo','UAPFORM.U870_0003') and abol.lang_id = @LangID";
            }
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.mConnectionString);
                SqlCommand command = new SqlCommand(selectCommand, connection);
                if (strKind != "")
                {
                    command.Parameters.Add(new SqlParameter("@KindID", SqlDbType.UniqueIdentifier));
                    command.Parameters["@KindID"].Value = new Guid(strKind);
                }
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = AccountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(Year);
                command.Parameters.Add(new SqlParameter("@LangID", SqlDbType.NVarChar));
                command.Parameters["@LangID"].Value = name;
                connection.Open();
                SqlDataAdapter adapter = new SqlDataAdapter("select  * from Table_WorkFlow", connection);
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                ErrorMessage.Result = true;
            }
            catch (Exception exception)
            {
                ErrorMessage.Result = false;
                ErrorMessage.Message = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return dataSet;
        }

        public DataSet GetNoPublishModelList(string AccountID, string Year)
        {
            return null;
        }

        /// <summary>
        /// Gives the unpublished list by calling GetModelList with type 0.
        /// </summary>
        public DataSet GetNoPublishModelList(string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage)
        {
            return this.GetModelList(0, AccountID, Year, strKind, ref ErrorMessage);
        }

        /// <summary>
        /// Gives the unpublished list by calling GetModelList872 with type 0, passing the flag
        /// along.
        /// </summary>
        public DataSet GetNoPublishModelList872(string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage, bool incluedDEL)
        {
            return this.GetModelList872(0, AccountID, Year, strKind, ref ErrorMessage, incluedDEL);
        }

        /// <summary>
        /// Maps each listed workflow id that has a release row to that row's raw designversion
        /// value, which is DBNull when the column is null. Keys are the Guid text of wk_id from the
        /// database, so a caller comparing them with its own strings must use the same format.
        /// </summary>
        public Dictionary<string, object> GetNoPublishModelStatus(List<string> ids)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int index = 0;
            foreach (string str in ids)
            {
                // Builds one numbered placeholder per id. For example, three ids give
                // "@id0,@id1,@id2," and the trailing comma is removed below.
                builder.Append("@id" + index + ",");
                index++;
            }
            string placeholders = builder.ToString();
            // An empty id list gives an empty string and returns at once without opening a
            // connection. A single id already gives "@id0,", which is five characters, so this
            // check passes on for every non-empty list.
            if (placeholders.Length <= 2)
            {
                return dictionary;
            }
            placeholders = placeholders.Substring(0, placeholders.Length - 1);
            SqlConnection connection = null;
            try
            {
                SqlDataReader reader;
                connection = new SqlConnection(this.mConnectionString);
                string cmdText = string.Format("select wk_id ,designversion from  Table_WorkFlowrelease where wk_id in( {0})", placeholders);
                SqlCommand command = new SqlCommand(cmdText, connection);
                // Parameter names are rebuilt with the same index sequence as the placeholders, so
                // @idN always binds ids[N]; a null id is sent as an empty string.
                for (int i = 0; i < ids.Count; i++)
                {
                    SqlParameter parameter = new SqlParameter("@id" + i, SqlDbType.NVarChar);
                    parameter.Value = ids[i] ?? "";
                    command.Parameters.Add(parameter);
                }
                connection.Open();
                if ((reader = command.ExecuteReader()).HasRows)
                {
                    while (reader.Read())
                    {
                        // Dictionary.Add throws ArgumentException if the same wk_id appears in two
                        // release rows, and that exception is not a SqlException, so the handler
                        // below does not catch it.
                        dictionary.Add(reader["wk_id"].ToString(), reader["designversion"]);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                connection.Close();
            }
            return dictionary;
        }

        public DataSet GetPublishModelList(string AccountID, string Year)
        {
            return null;
        }

        /// <summary>
        /// Gives the published list by calling GetModelList with type 1.
        /// </summary>
        public DataSet GetPublishModelList(string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage)
        {
            return this.GetModelList(1, AccountID, Year, strKind, ref ErrorMessage);
        }

        /// <summary>
        /// Gives the published list by calling GetModelList872 with type 1, passing the flag along.
        /// </summary>
        public DataSet GetPublishModelList872(string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage, bool incluedDEL)
        {
            return this.GetModelList872(1, AccountID, Year, strKind, ref ErrorMessage, incluedDEL);
        }

        /// <summary>
        /// Gives the published list by calling GetModelList891 with type 1.
        /// </summary>
        public DataSet GetPublishModelList891(string AccountID, string Year, string strKind, ref ResultInfo ErrorMessage, bool includeDEL)
        {
            return this.GetModelList891(1, AccountID, Year, strKind, ref ErrorMessage, includeDEL);
        }

        /// <summary>
        /// Returns a WorkFlowKind for each Table_Kind row with no parent, and these are the roots
        /// for getChildKinds. Their Childs and Cells are not filled here.
        /// </summary>
        public static ArrayList GetTopNodes(string ConnectionString)
        {
            SqlConnection connection = null;
            ArrayList list = new ArrayList();
            try
            {
                SqlDataReader reader;
                connection = new SqlConnection(ConnectionString);
                string cmdText = "SELECT  KindID,FatherID,KindName FROM Table_Kind Where  (FatherID IS NULL) ";
                SqlCommand command = new SqlCommand(cmdText, connection);
                connection.Open();
                if ((reader = command.ExecuteReader()).HasRows)
                {
                    while (reader.Read())
                    {
                        WorkFlowKind kind = new WorkFlowKind();
                        kind.KindID = reader["KindID"].ToString();
                        // A null FatherID reads as DBNull, whose ToString gives an empty string,
                        // so every root has an empty FatherID.
                        kind.FatherID = reader["FatherID"].ToString();
                        kind.KindName = reader["KindName"].ToString();
                        list.Add(kind);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return list;
            }
            finally
            {
                connection.Close();
            }
            return list;
        }

        /// <summary>
        /// Appends the direct children of wkind to its Childs, fills each child's Cells through
        /// getKindCells, then recurses into each child so the whole subtree is built. It does not
        /// fill wkind's own Cells and never clears Childs, so calling it twice on one node adds the
        /// children twice. It follows FatherID links with no visited set, so the links must form a
        /// tree. wkind.KindID must parse as a GUID, because the FormatException from new Guid is
        /// not caught here.
        /// </summary>
        public static WorkFlowKind getChildKinds(string ConnectionString, WorkFlowKind wkind, int type, string year, string accountID, bool includeDeleted)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(ConnectionString);
                string cmdText = "SELECT  KindID,FatherID,KindName FROM Table_Kind Where  (FatherID =@FatherID) ";
                SqlCommand command = new SqlCommand(cmdText, connection);
                command.Parameters.Add(new SqlParameter("@FatherID", SqlDbType.UniqueIdentifier));
                command.Parameters["@FatherID"].Value = new Guid(wkind.KindID);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        WorkFlowKind kind = new WorkFlowKind();
                        kind.KindID = reader["KindID"].ToString();
                        kind.FatherID = reader["FatherID"].ToString();
                        kind.KindName = reader["KindName"].ToString();
                        // getKindCells opens its own connection, so this runs while the reader on
                        // this connection is still open.
                        kind = getKindCells(ConnectionString, kind, type, year, accountID, includeDeleted);
                        wkind.Childs.Add(kind);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                connection.Close();
            }
            // Recursion starts only after this connection is closed, so each tree level holds at
            // most one open connection during the loop. After a SqlException, the children read so
            // far are still processed.
            if (wkind.Childs.Count > 0)
            {
                for (int i = 0; i < wkind.Childs.Count; i++)
                {
                    WorkFlowKind wflowkind = (WorkFlowKind) wkind.Childs[i];
                    wflowkind = getChildKinds(ConnectionString, wflowkind, type, year, accountID, includeDeleted);
                    // getChildKinds returns the same object it was given, so this assignment
                    // leaves the same instance in the list.
                    wkind.Childs[i] = wflowkind;
                }
            }
            return wkind;
        }

        /// <summary>
        /// Appends WorkFlowCell entries for the workflows of one kind to wkind.Cells and returns
        /// the same object. With type 0, the cells are active designs that have no release row
        /// other than status 2, or that were edited after release. With any other type, the cells
        /// are release rows with status 0 or 1, and includeDeleted false adds a Status != 2 test.
        /// </summary>
        public static WorkFlowKind getKindCells(string ConnectionString, WorkFlowKind wkind, int type, string year, string accountID, bool includeDeleted)
        {
            SqlConnection connection = null;
            try
            {
                string d = "";
                connection = new SqlConnection(ConnectionString);
                if (type == 0)
                {
                    d = "select   WK_ID,ProcessID,WorkflowName,Version from Table_WorkFlow where  Status = 1 ";
                    d = d + " And KindID=@KindID ";
                    d = d + " And WK_ID not In ";
                    d = d + " (Select WK_ID From Table_WorkFlowRelease where status not in (2))";
                    d = d + " union ";
                    d = d + " select   WK_ID,ProcessID,WorkflowName,Version  from Table_WorkFlow where  Status = 1 ";
                    d = d + " And KindID=@KindID ";
                    d = d + " And WK_ID  In ";
                    d = d + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                    d = d + " Where Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                    d = d + " And Table_WorkFlow.Version > Table_WorkFlowRelease.DesignVersion ";
                    d = d + " )";
                }
                else
                {
                    // For released cells, DesignVersion is renamed Version so both branches fill
                    // cell.Version from the same column name.
                    d = "SELECT  WK_ID,ProcessID,WorkflowName,DesignVersion as Version FROM Table_WorkFlowRelease Where status in( 0,1) and  (KindID =@KindID)  ";
                    if (!includeDeleted)
                    {
                        d = d + " and Status != 2 ";
                    }
                }
                SqlCommand command = new SqlCommand(d, connection);
                command.Parameters.Add(new SqlParameter("@KindID", SqlDbType.UniqueIdentifier));
                command.Parameters["@KindID"].Value = new Guid(wkind.KindID);
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = accountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(year);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        WorkFlowCell cell = new WorkFlowCell();
                        cell.WK_ID = reader["WK_ID"].ToString();
                        cell.ProcessID = reader["ProcessID"].ToString();
                        cell.WorkflowName = reader["WorkflowName"].ToString();
                        cell.Version = reader["Version"].ToString();
                        wkind.Cells.Add(cell);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // On a SqlException, the node is returned with whatever cells were appended before
                // the failure.
                return wkind;
            }
            finally
            {
                connection.Close();
            }
            return wkind;
        }

        /// <summary>
        /// Returns WorkFlowCell entries for workflows that have no kind, using the same type 0 and
        /// other split as getKindCells.
        /// </summary>
        public static ArrayList getNOKindCells(string ConnectionString, int type, string year, string accountID, bool includeDeleted)
        {
            ArrayList list = new ArrayList();
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(ConnectionString);
                // With includeDeleted true, only release rows with status other than 2 exclude a
                // design, so a design whose only release row has status 2 appears. With false,
                // release rows with status 0, 1 or 2 exclude it.
                string statusFilter = includeDeleted ? "status not in (2)" : "status=2 or status =0 or status =1";
                string s = "";
                if (type == 0)
                {
                    s = "select   WK_ID,ProcessID,WorkflowName,Version from Table_WorkFlow where  Status = 1 ";
                    s = s + " And KindID is null ";
                    s = s + " And WK_ID not In ";
                    s = s + " (Select WK_ID From Table_WorkFlowRelease where " + statusFilter + " )";
                    s = s + " union ";
                    s = s + " select   WK_ID,ProcessID,WorkflowName,Version  from Table_WorkFlow where  Status = 1 ";
                    s = s + " And KindID is null ";
                    s = s + " And WK_ID  In ";
                    s = s + " (select Table_WorkFlowRelease.WK_ID From Table_WorkFlowRelease ,Table_WorkFlow ";
                    s = s + " Where Table_WorkFlow.WK_ID =Table_WorkFlowRelease.WK_ID ";
                    s = s + " And Table_WorkFlow.Version > Table_WorkFlowRelease.DesignVersion ";
                    s = s + " )";
                }
                else
                {
                    // Released cells are kind-less release rows with status 0 or 1, and
                    // includeDeleted false adds Status != 2.
                    s = "SELECT  WK_ID,ProcessID,WorkflowName,DesignVersion as Version FROM Table_WorkFlowRelease Where  (KindID IS NULL) and status in(0,1) ";
                    if (!includeDeleted)
                    {
                        s = s + " and Status != 2 ";
                    }
                }
                SqlCommand command = new SqlCommand(s, connection);
                command.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                command.Parameters["@cAcc_Id"].Value = accountID;
                command.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                command.Parameters["@cYear"].Value = Convert.ToInt32(year);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        WorkFlowCell cell = new WorkFlowCell();
                        cell.WK_ID = reader["WK_ID"].ToString();
                        cell.ProcessID = reader["ProcessID"].ToString();
                        cell.WorkflowName = reader["WorkflowName"].ToString();
                        cell.Version = reader["Version"].ToString();
                        // Unlike getKindCells, cells go into a new list rather than onto a
                        // WorkFlowKind.
                        list.Add(cell);
                    }
                }
                reader.Close();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + e.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + e.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                connection.Close();
            }
            return list;
        }

        public static ArrayList getNOKindPublishedCellsWithoutDeleted(string ConnectionString, int type, string year, string accountID)
        {
            return new ArrayList();
        }

        public ResultInfo PausePublish(string ModelID, string AccountID, string year)
        {
            return null;
        }

        public ResultInfo PublishDataModel(string ModelID, string AccountID, string Year, string ModelXML)
        {
            return null;
        }

        public ResultInfo ReusePublish(string ModelID, string AccountID, string year)
        {
            return null;
        }
    }
}
