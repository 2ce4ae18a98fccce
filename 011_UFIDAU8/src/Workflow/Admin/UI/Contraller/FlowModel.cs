/*
 * Static helpers that move workflow models between a design table (Table_WorkFlow), a release
 * table (Table_WorkFlowRelease) and a release history table (Table_WorkFlowReleaseHistory) in SQL
 * Server, and build a WinForms tree of flow kinds and flows. Publishing copies the design row into
 * the release row, either inserting it with a new PDID or archiving the current release and
 * raising its version, then stores the flow XML from a file. Inside the same transaction it
 * notifies the add-ins listed in ReleaseServices.xml, so a failing add-in rolls the database
 * changes back. Status changes, cancel cleanup, delete checks and lookups by WK_ID, PDID or
 * UniqueKey each open and close their own connection. Most of them log exceptions through
 * FlowAdminException and return a default value instead of throwing. GetReleaseProcessPDID is
 * always called on its own connection, either before a transaction starts or beside an open one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;

using peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI.Contraller
{
    /// <summary>
    /// 流程模型的数据操作
    /// </summary>
    public class FlowModel
    {
        /// <summary>
        /// Every member of the class is static and no fields exist, so an instance carries no
        /// state.
        /// </summary>
        public FlowModel()
        {
        }

        /// <summary>
        /// 获取正确的SQL连接
        /// </summary>
        /// <param name="OleDBConnectionString"></param>
        /// <returns></returns>
        public static string GetSQLConnctionStr(string OleDBConnectionString)
        {
            // A null argument throws at the IndexOf call, because nothing checks for it first.
            string Olestr = OleDBConnectionString;
            // The match ignores case, so the "Provider" key is found in any case. For
            // example, "PROVIDER=SQLOLEDB;Data Source=s" becomes "Data Source=s".
            int iPos = Olestr.IndexOf("PROVIDER", StringComparison.OrdinalIgnoreCase);
            // With no provider key present, the input is returned exactly as given.
            if (iPos < 0)
            {
                return OleDBConnectionString;
            }

            // The search starts one character past the key, so it finds the semicolon that ends
            // the provider pair rather than any earlier one.
            int iPos1 = Olestr.IndexOf(";", iPos + 1);
            if (iPos1 < 0)
            {
                // When no semicolon follows, everything from the key onward is dropped: "Data
                // Source=s;Provider=SQLOLEDB" has the key at index 14 and returns "Data
                // Source=s;".
                return OleDBConnectionString.Substring(0, iPos);
            }
            // The removed segment runs from the key through its semicolon, and Replace drops every
            // occurrence of that exact text, not only the one found; "Provider=SQLOLEDB;Data
            // Source=s;Initial Catalog=d" becomes "Data Source=s;Initial Catalog=d".
            return OleDBConnectionString.Replace(OleDBConnectionString.Substring(iPos, iPos1 - iPos + 1), "");

        }

        /// <summary>
        /// 根据SQLSERVER连接，获得可用于OLE DB的连接
        /// </summary>
        /// <param name="SQLDBConnectionString"></param>
        /// <returns></returns>
        public static string GetOLEConnctionStr(string SQLDBConnectionString)
        {
            string Olestr = SQLDBConnectionString;
            // The same check, ignoring case, so a string that already names its provider gets no
            // second one.
            int iPos = Olestr.IndexOf("PROVIDER", StringComparison.OrdinalIgnoreCase);
            // Example: "Data Source=s;Initial Catalog=d" becomes "Provider=SQLOLEDB; Data
            // Source=s;Initial Catalog=d", with a space after the added semicolon.
            if (iPos < 0)
            {
                return "Provider=SQLOLEDB; " + Olestr;
            }

            // A string that already contains the key is passed through unchanged, even if it names
            // some other provider.
            return SQLDBConnectionString;

        }

        /// <summary>
        /// 发布服务
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <param name="PDID"></param>
        /// <returns></returns>
        public static bool PublishServices(string accountID, string year, string ModelID, string PDID)
        {
            // Notifies every publish add-in listed in ReleaseServices.xml that the model has been
            // published, and returns false at the first failure. Add-ins notified before a failure
            // are not told to undo their work, so a caller that rolls back its own database
            // changes still leaves those add-ins published.
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // A relative path in XmlDocument.Load resolves against the process's current
                // directory, while the add-in assemblies below are found under
                // Application.StartupPath; the two can differ.
                xmlDoc.Load("ReleaseServices.xml");
                // If the U8Services/Services element is missing, node is null and the foreach
                // throws into the outer catch, so the method returns false.
                XmlNode node = xmlDoc.SelectSingleNode("U8Services/Services");
                // Each child element describes one add-in, and they are notified in document
                // order. An element with no children makes the loop do nothing, and the method
                // returns true.
                foreach (XmlNode xn in node.ChildNodes)
                {
                    string processId = xn.Attributes["Id"].Value;
                    string serviceID = xn.Attributes["Id"].Value;
                    // A child without an Id, Assambly or Provider attribute makes the indexer
                    // return null, and reading Value then throws into the outer catch, ending the
                    // whole loop with false.
                    string Assambly = xn.Attributes["Assambly"].Value;
                    string provider = xn.Attributes["Provider"].Value;
                    // An empty Assambly attribute skips that element, so an entry can be disabled
                    // without removing it.
                    if (Assambly != "")
                    {
                        // Assembly.LoadFile needs an absolute path, which is why the file name is
                        // joined to the application's startup folder.
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(Application.StartupPath + "\\" + Assambly);
                        // GetType returns null when the provider type name is not in the assembly.
                        // Activator.CreateInstance then throws, and the outer catch turns that
                        // into false.
                        Type t = assembly.GetType(provider);
                        // The provider type must have a public parameterless constructor, since no
                        // arguments are passed.
                        object o = Activator.CreateInstance(t);
                        // A new context object is built for each add-in from the current login,
                        // the app server and the four arguments; PDID reaches the add-in only
                        // through this object.
                        LgInfor logInfo = new LgInfor(LoginInfo.getU8Login(), year, LoginInfo.getAppServer(), accountID, ModelID, PDID);
                        // The add-in's string parameter is the model ID, which is the same value
                        // passed as ModelID to the context.
                        string param = ModelID;
                        try
                        {
                            //发布发消息服务,
                            ((UFIDA.U8.Workflow.Designtime.ExcuterExtend.IPublishAddIn)o).OnPublished(logInfo, param);
                        }
                        catch (Exception ee)
                        {
                            // A failed cast to the add-in interface also lands here, because the
                            // cast is inside this try. The user sees the message before it is
                            // logged, and the method stops without notifying the remaining
                            // add-ins.
                            string info = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00039");
                            MessageBox.Show(ee.Message + "\n", info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            FlowAdminException.LogError(info, ee);
                            return false;
                        }
                    }
                }
            }
            catch (System.Exception ee)
            {
                // Failures outside an add-in call, such as a missing file, bad XML or an
                // unloadable assembly, are only logged; no message box is shown.
                FlowAdminException.LogException(ee);
                string info = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                return false;
            }

            // Reaching this point reports success.
            return true;
        }

        /// <summary>
        /// 停发布服务
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <param name="PDID"></param>
        /// <returns></returns>
        public static bool StopPublishServices(string accountID, string year, string ModelID, string PDID)
        {
            // Mirror of PublishServices that calls OnStoped on each listed add-in instead of
            // OnPublished. It reads the same configuration file, skips the same entries and stops
            // at the first failure in the same way. In this method the error is logged before the
            // message box appears.
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load("ReleaseServices.xml");
                XmlNode node = xmlDoc.SelectSingleNode("U8Services/Services");
                foreach (XmlNode xn in node.ChildNodes)
                {
                    string processId = xn.Attributes["Id"].Value;
                    string serviceID = xn.Attributes["Id"].Value;
                    string Assambly = xn.Attributes["Assambly"].Value;
                    string provider = xn.Attributes["Provider"].Value;
                    // As in PublishServices, an entry with an empty Assambly attribute is skipped.
                    if (Assambly != "")
                    {
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(Application.StartupPath + "\\" + Assambly);
                        Type t = assembly.GetType(provider);
                        object o = Activator.CreateInstance(t);

                        // The context carries the PDID, so the add-in can tell which released
                        // version it is being asked to stop.
                        LgInfor logInfo = new LgInfor(LoginInfo.getU8Login(), year, LoginInfo.getAppServer(), accountID, ModelID, PDID);
                        string param = ModelID;
                        try
                        {
                            //停止发消息服务,
                            ((UFIDA.U8.Workflow.Designtime.ExcuterExtend.IPublishAddIn)o).OnStoped(logInfo, param);
                        }
                        catch (Exception ee)
                        {
                            // An add-in that throws ends the loop, and the later add-ins are never
                            // told to stop.
                            string info = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00039");
                            FlowAdminException.LogError(info, ee);
                            MessageBox.Show(ee.Message + "\n", info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }
                    }
                }
            }
            catch (System.Exception ee)
            {
                FlowAdminException.LogException(ee);
                string info = ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                return false;
            }

            // Reached only when every non-skipped add-in returned from OnStoped without throwing.
            return true;
        }

        #region 更新流程流程模型状态

        /// <summary>
        /// 停止发布
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool PausePublish(string ConnectString, string AccountID, string year, string ModelID)
        {
            // Changes only the release row's status. UpdateFlowModelStatus calls add-ins only for
            // the cancel status, so pausing leaves the published services running.
            return UpdateFlowModelStatus(ConnectString, AccountID, year, ModelID, FlowModelStatus.Pause);
        }


        /// <summary>
        /// 取消发布
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool CancelPublish(string ConnectString, string AccountID, string year, string ModelID)
        {
            //更新状态
            bool bSuc = UpdateFlowModelStatus(ConnectString, AccountID, year, ModelID, FlowModelStatus.Cancle);

            // UpdateFlowModelStatus has already stopped the services for the cancel status inside
            // its transaction. After it succeeds, this method reads the PDID and calls
            // StopPublishServices a second time, outside any transaction.
            if (bSuc)
            {
                //获取PDID
                string PDID = GetReleaseProcessPDID(ConnectString, AccountID, year, ModelID);
                //停止服务
                bSuc = StopPublishServices(AccountID, year, ModelID, PDID);
            }

            //删除未使用过的取消发布的流程记录
            bSuc = DeleteUnUsedCanceledPublishFlowMode(ConnectString) && bSuc;

            // The cleanup call sits to the left of && so it always runs, even after an earlier
            // step failed. The result is true only when the status update, the service stop and
            // the cleanup all succeeded.
            return bSuc;
        }

        /// <summary>
        /// 检查删除的数据
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool CanDeletePublishModel(string ConnectString, string ModelID)
        {
            // Returns true when no active flow instance uses the released version of this model.
            // That is, no WF_ActiveFlow row matches the release row's PDID together with its
            // DesignVersion.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);

            try
            {
                con.Open();

                //查找发布表，是否有已发布的流程实例
                string sql =
                        " select a.PDID from Table_WorkFlowRelease  a inner join WF_ActiveFlow b"
                    + " on a.PDID = b.PDID and a.DesignVersion = b.Version"
                    + " where a.WK_ID =@WK_ID";

                SqlCommand checkCmd = new SqlCommand(sql, con);
                checkCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                checkCmd.Parameters["@WK_ID"].Value = new Guid(ModelID);
                // ExecuteScalar returns only the first column of the first row. It gives null when
                // no row matches, and DBNull, whose ToString is empty, when the PDID is null.
                object obj = checkCmd.ExecuteScalar();

                // Both null and an empty value mean no running instance, so deleting is allowed.
                if (obj == null || string.IsNullOrEmpty(obj.ToString()))
                    return true;
                else
                    return false;

            }
            catch (SqlException sqlex)
            {
                // Any failure, including a ModelID that is not a GUID, returns false. Callers
                // therefore treat an error the same as "cannot delete".
                FlowAdminException.LogException(sqlex);
                return false;
            }
            catch (System.Exception ex)
            {
                FlowAdminException.LogException(ex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// 删除发布模型数据
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="ModelID"></param>
        /// <param name="isRelease"></param>
        /// <returns></returns>
        public static bool DeletePublishModel(string ConnectString, string ModelID, bool isRelease)
        {
            // Deletes every row for the model from one table: isRelease chooses the release table,
            // otherwise the design table. Related history and audit rows are left as they are.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);

            try
            {
                con.Open();

                string sql = "";

                if (isRelease)
                    sql = " delete FROM Table_WorkFlowRelease Where WK_ID = @WK_ID";
                else
                    sql = " delete FROM Table_WorkFlow Where WK_ID = @WK_ID";

                SqlCommand deleteCmd = new SqlCommand(sql, con);
                deleteCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                deleteCmd.Parameters["@WK_ID"].Value = new Guid(ModelID);
                // The affected row count is ignored, so deleting a model with no rows still
                // returns true.
                deleteCmd.ExecuteNonQuery();

                return true;
            }
            catch (SqlException sqlex)
            {
                // The connection is closed in finally on every path. A bad GUID in ModelID throws
                // a FormatException, which is caught by the general handler below and returns
                // false.
                FlowAdminException.LogException(sqlex);
                return false;
            }
            catch (System.Exception ex)
            {
                FlowAdminException.LogException(ex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// 删除未使用过的取消发布的流程记录
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <returns></returns>
        public static bool DeleteUnUsedCanceledPublishFlowMode(string ConnectString)
        {
            //定义连接
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);

            try
            {
                con.Open();

                // Deletes release rows with Status 2 whose PDID appears in neither the history
                // table nor WF_ActiveFlow. The statement is not limited to one model and runs
                // across the whole release table.
                string sql = "	Delete FROM Table_WorkFlowRelease Where Status = 2 ";
                sql += " and PDID Not In ( select PDID from Table_WorkFlowReleaseHistory ) ";
                sql += " and PDID Not In ( select PDID from WF_ActiveFlow )  ";

                SqlCommand updateCmd = new SqlCommand(sql, con);
                // No transaction is used, and the deleted row count is not checked.
                updateCmd.ExecuteNonQuery();

                return true;
            }
            catch (SqlException sqlex)
            {
                FlowAdminException.LogException(sqlex);
                return false;
            }
            catch (System.Exception ex)
            {
                FlowAdminException.LogException(ex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// 重新启用
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool ReusePublish(string ConnectString, string AccountID, string year, string ModelID)
        {
            // Sets the status back to FlowModelStatus.Use. Like pausing, this calls no add-ins, so
            // services stay in whatever state they were left.
            return UpdateFlowModelStatus(ConnectString, AccountID, year, ModelID, FlowModelStatus.Use);
        }

        /// <summary>
        /// 得到流程模型 ：因为现在区分模型是否曾经发布，所以需要表table_WorkflowRelease和Table_WorkFlow.
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool GetFlowModelForBool(string ConnectString, string ModelID)
        {
            // The connection is opened outside the try, so a connection failure propagates to the
            // caller instead of being logged.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            bool bHave = false;
            // Counts matching rows in the release table and in the design table. UNION removes
            // duplicate rows, so when both counts are equal, for example both 1, only one row
            // comes back; the loop below checks every row that does.
            string sql = "SELECT count(cast(WK_ID as varchar(40)))  FROM Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID = @WK_ID union SELECT count(cast(WK_ID as varchar(40))) FROM Table_WorkFlow   WITH (NOLOCK) Where WK_ID = @WK_ID  ";
            try
            {

                SqlCommand kindCmd = new SqlCommand(sql, con);
                // The ID is sent as a 40-character string rather than a GUID, so no GUID parsing
                // happens here and SQL Server compares it with WK_ID itself.
                kindCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.NVarChar, 40));
                kindCmd.Parameters["@WK_ID"].Value = ModelID;
                SqlDataReader kindReader = kindCmd.ExecuteReader();
                // Example: release count 0 and design count 1 give two rows, 0 and 1, and the 1
                // sets bHave to true.
                while (kindReader.Read())
                {
                    int num = kindReader.GetInt32(0);
                    if (num > 0) bHave = true;
                }
            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            // Returns false both when no row exists in either table and when the query failed.
            return bHave;

        }

        /// <summary>
        /// 获取流程模型状态
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static int GetFlowModelStatus(string ConnectString, string AccountID, string year, string ModelID)
        {
            // The connection is opened outside the try, so only errors after the open are caught.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            // -1 is returned when the release row is missing and also when anything fails,
            // including a ModelID that is not a GUID or a year that is not a number.
            int nStatus = -1;

            string sql = "SELECT Status FROM Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID = @WK_ID   ";

            try
            {
                SqlCommand getCmd = new SqlCommand(sql, con);
                getCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                getCmd.Parameters["@WK_ID"].Value = new Guid(ModelID);
                getCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                getCmd.Parameters["@cAcc_Id"].Value = AccountID;
                getCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                getCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);

                SqlDataReader objectReader = getCmd.ExecuteReader();

                // Only the first returned row is read. The query matches on WK_ID, so a second
                // matching row would be ignored.
                if (objectReader.HasRows)
                {
                    if (objectReader.Read())
                    {
                        // The status value is converted through its string form, so a NULL status
                        // becomes an empty string and makes Convert throw, which the catch turns
                        // into -1.
                        nStatus = Convert.ToInt32(objectReader["Status"].ToString());
                    }
                }
                objectReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            return nStatus;

        }
        /// <summary>
        /// 更新流程模型状态
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="year"></param>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        private static bool UpdateFlowModelStatus(string ConnectString, string AccountID, string year, string ModelID, int iStatus)
        {
            // Sets the release row's status in a transaction. For the cancel status it also stops
            // the published services and rolls the status back if they fail to stop, so the row
            // never shows cancelled while its services still run.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            SqlTransaction myTrans = null;
            try
            {
                con.Open();

                // The transaction spans only the UPDATE. The services are called separately, so
                // their effects are not undone by a rollback.
                myTrans = con.BeginTransaction();

                string sql = "	Update Table_WorkFlowRelease Set Status=@Status Where WK_ID = @WK_ID   ";
                SqlCommand delCmd = new SqlCommand(sql, con);
                delCmd.Transaction = myTrans;
                delCmd.Parameters.Add(new SqlParameter("@Status", SqlDbType.Int));
                delCmd.Parameters["@Status"].Value = iStatus;

                delCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                delCmd.Parameters["@WK_ID"].Value = new Guid(ModelID);
                delCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                delCmd.Parameters["@cAcc_Id"].Value = AccountID;
                delCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                delCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);

                // The affected row count is not checked, so a model with no release row still
                // commits and returns true.
                delCmd.ExecuteNonQuery();

                // Only the cancel status triggers add-in calls; pause and reuse change the row
                // alone.
                if (iStatus == FlowModelStatus.Cancle)
                {
                    //获取PDID
                    string PDID = GetReleaseProcessPDID(ConnectString, AccountID, year, ModelID);

                    //停止服务
                    bool bSuc = StopPublishServices(AccountID, year, ModelID, PDID);

                    // Services that failed to stop leave the row with its previous status.
                    if (!bSuc)
                    {
                        myTrans.Rollback();
                        return false;
                    }
                }
                // The status update is committed only after the add-ins finished, or right away
                // for any status other than cancel.
                myTrans.Commit();
                return true;
            }
            catch (SqlException p)
            {
                // myTrans is null when the open or BeginTransaction failed, so the rollback is
                // guarded before the error is logged.
                if (myTrans != null) myTrans.Rollback();
                FlowAdminException.LogException(p);
                return false;
            }
            catch (System.Exception pex)
            {
                if (myTrans != null) myTrans.Rollback();
                FlowAdminException.LogException(pex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }
        #endregion

        /// <summary>
        /// 发布最新应用
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="processId"></param>
        /// <param name="EventID"></param>
        /// <param name="version"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ReleaseOldVersion(string ConnectString, string accountID, string year, string processId, string EventID, string version, string fileName)
        {
            // Puts an older released version back as the current release. It archives the current
            // release row, copies the chosen history version over it with a raised version number,
            // stores the XML from fileName plus ".xml", and then restarts the services. A service
            // failure rolls the database changes back.
            string sBizObjectId = "", sBizEventId = "";
            try
            {
                // EventID is a '|'-separated string whose fourth and fifth segments are the
                // business object and event IDs. With fewer than five segments, or a null EventID,
                // the exception is only written to the console, and both IDs stay empty and are
                // saved as empty strings.
                string[] sEventInfo = EventID.Split('|');
                sBizObjectId = sEventInfo[3];
                sBizEventId = sEventInfo[4];
            }
            catch (System.Exception eell)
            {
                System.Console.WriteLine(eell.Message);
            }
            // The PDID is read on a separate connection before the transaction starts; the add-in
            // calls below receive it.
            string PDID = GetReleaseProcessPDID(ConnectString, accountID, year, processId);

            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            // The open is outside the try, so a connection failure reaches the caller directly.
            con.Open();
            SqlTransaction myTrans = null;

            try
            {
                myTrans = con.BeginTransaction();

                // The current release row is archived first, so the version being replaced is kept
                // before the restore overwrites it. The history insert keeps PDID, which the
                // restore step below uses to join history to release.
                string sql = "	insert into Table_WorkFlowReleaseHistory(PDID,WK_ID,ProcessID,KindID,cAcc_Id,cYear,SL_ID,SolutionID,WorkflowName,Description,DesignVersion,Version,BinaryData,EventID,RuleID,RouterExp,"
                    + "cBizObjectId,cBizEventId,ReleaseTime,LastUpdatedDateTime,bModifyBizData,bCheckDataPopedom) "
                    + "select PDID,WK_ID,ProcessID,KindID,cAcc_Id,cYear,SL_ID,SolutionID,WorkflowName,Description,DesignVersion,Version,BinaryData,EventID,RuleID,RouterExp,"
                    + "cBizObjectId,cBizEventId,ReleaseTime,LastUpdatedDateTime,bModifyBizData,bCheckDataPopedom "
                    + "from Table_WorkFlowRelease where WK_ID = @WK_ID  And cAcc_Id=@cAcc_Id And cYear=@cYear ";
                SqlCommand Cmd = new SqlCommand(sql, con);
                Cmd.Transaction = myTrans;
                Cmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                Cmd.Parameters["@WK_ID"].Value = new Guid(processId);
                Cmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                Cmd.Parameters["@cAcc_Id"].Value = accountID;
                Cmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                Cmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                Cmd.ExecuteNonQuery();


                // Copies the fields of the history row with the requested Version and the same
                // PDID onto the release row, while the release row's own Version goes up by one.
                // Example: the current release is version 3 and version 2 is restored; version 3
                // is archived, version 2's content is copied in, and the release row becomes
                // version 4.
                sql = " update b set b.ProcessID=a.ProcessID,b.SL_ID=a.SL_ID,b.SolutionID=a.SolutionID,b.WorkflowName=a.WorkflowName,"
                    + "b.Description=a.Description,b.DesignVersion=a.DesignVersion,b.Version=b.Version+1,b.BinaryData=a.BinaryData,b.EventID=a.EventID,"
                    + "b.RuleID=a.RuleID,b.RouterExp=a.RouterExp,b.cBizObjectId=a.cBizObjectId,b.cBizEventId=a.cBizEventId,b.XML=a.XML,"
                    + "b.ReleaseTime=getDate(),b.LastUpdatedDateTime=a.LastUpdatedDateTime,b.bModifyBizData=a.bModifyBizData ,b.bCheckDataPopedom=a.bCheckDataPopedom "
                    + " From Table_WorkFlowReleaseHistory a,Table_WorkFlowRelease b where a.PDID = b.PDID and a.WK_ID = @WK_ID "
                    + " and a.Version=@Version";
                SqlCommand ifCmd = new SqlCommand(sql, con);
                ifCmd.Transaction = myTrans;
                ifCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                ifCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                ifCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                ifCmd.Parameters["@cAcc_Id"].Value = accountID;
                ifCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                ifCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                ifCmd.Parameters.Add(new SqlParameter("@Version", SqlDbType.Int));
                ifCmd.Parameters["@Version"].Value = Convert.ToInt32(version);
                ifCmd.ExecuteNonQuery();

                //发布流程
                string sReleaseWF = "";
                // The XML is read as UTF-8, but a byte-order mark in the file overrides that
                // encoding because detection is enabled.
                StreamReader sr = new StreamReader(fileName + ".xml", System.Text.Encoding.UTF8, true);
                // Status 0 is written together with the caller's EventID, which replaces the
                // EventID copied from history, and with the two IDs split from it.
                sReleaseWF = "Update Table_WorkFlowRelease set Status=0,EventID=@EventID,cBizObjectId=@cBizObjectId,cBizEventId=@cBizEventId,XML=@xml where WK_ID = @WK_ID  ";
                SqlCommand rwCmd = new SqlCommand(sReleaseWF, con);
                rwCmd.Transaction = myTrans;
                rwCmd.Parameters.Add(new SqlParameter("@EventID", SqlDbType.NVarChar, 500));
                rwCmd.Parameters["@EventID"].Value = EventID;
                rwCmd.Parameters.Add(new SqlParameter("@cBizObjectId", SqlDbType.NVarChar, 40));
                rwCmd.Parameters["@cBizObjectId"].Value = sBizObjectId;
                rwCmd.Parameters.Add(new SqlParameter("@cBizEventId", SqlDbType.NVarChar, 40));
                rwCmd.Parameters["@cBizEventId"].Value = sBizEventId;
                rwCmd.Parameters.Add("@xml", SqlDbType.NText);
                // The whole file is read into one NText parameter, so the full XML is held in
                // memory.
                rwCmd.Parameters["@xml"].Value = sr.ReadToEnd();

                rwCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                rwCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                rwCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                rwCmd.Parameters["@cAcc_Id"].Value = accountID;
                rwCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                rwCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);

                rwCmd.ExecuteNonQuery();
                sr.Close();

                //如果流程已经发布，先停止到发布的服务
                bool bSuc = StopPublishServices(accountID, year, processId, PDID);

                //发布服务
                if (bSuc)
                {
                    // Here the services are always stopped before they are published again.
                    // ReleaseProcess stops them only on a republish.
                    bSuc = PublishServices(accountID, year, processId, PDID);
                }
                // If either service call failed, the archive, restore and status writes are rolled
                // back.
                if (!bSuc)
                {
                    myTrans.Rollback();
                    return false;
                }
                // Commit happens only after the add-ins were stopped and republished successfully.
                myTrans.Commit();
                return true;
            }
            catch (SqlException p)
            {
                myTrans.Rollback();
                FlowAdminException.LogException(p);
                return false;
            }
            catch (System.Exception pex)
            {
                myTrans.Rollback();
                FlowAdminException.LogException(pex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }


        /// <summary>
        /// 从流程定义里，获取元数据属性
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="processId"></param>
        /// <param name="AppSys"></param>
        /// <param name="AppType"></param>
        /// <param name="MsgType"></param>
        /// <param name="AppTag"></param>
        public static void GetDesignTimeBusinessEntityAttribute(string ConnectString, string processId, ref string AppSys, ref string AppType, ref string MsgType, ref string AppTag)
        {
            // Reads the design row's EventID and fills the four ref arguments from its
            // '|'-separated segments. When no row matches, the EventID is empty or the query
            // fails, the arguments keep the values they came in with.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            string EnventID = "";

            // This reads the design table, not the release table, so it gives the attributes of
            // the model as currently designed.
            string sql = "SELECT EventID FROM Table_WorkFlow   WITH (NOLOCK) Where WK_ID=@WK_ID";
            try
            {

                SqlCommand objectCmd = new SqlCommand(sql, con);
                objectCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                objectCmd.Parameters["@WK_ID"].Value = new Guid(processId);

                SqlDataReader objectReader = objectCmd.ExecuteReader();

                if (objectReader.HasRows)
                {
                    if (objectReader.Read())
                    {
                        // Only the first matching row is used.
                        EnventID = objectReader["EventID"].ToString();
                    }
                }
                else
                {
                    EnventID = "";
                }
                objectReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            //提取属性
            if (EnventID != "")
            {
                // The split is outside any try. An EventID with fewer than four segments throws
                // IndexOutOfRangeException to the caller after some of the ref arguments have
                // already been set.
                string[] sEventInfo = EnventID.Split('|');
                AppSys = sEventInfo[0];
                AppType = sEventInfo[1];
                // Segment 3 goes to MsgType and segment 2 to AppTag, so "A|B|C|D" gives AppSys A,
                // AppType B, AppTag C and MsgType D. Segment 3 is also the one ReleaseProcess
                // stores as the business object ID.
                MsgType = sEventInfo[3];
                AppTag = sEventInfo[2];

            }
        }

        /// <summary>
        /// 发布应用
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="processId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool ReleaseProcess(string ConnectString, string accountID, string year, string processId, string EventID, string fileName)
        {
            //需要返回布尔值，流程是不是第一次发布
            bool bFirstRelease = true;

            // The two IDs stay empty when EventID has fewer than five '|'-separated segments or is
            // null. The exception is logged, and the release goes ahead with empty values.
            string sBizObjectId = "", sBizEventId = "";
            try
            {
                // Example: a five-segment EventID "a|b|c|d|e" gives business object ID "d" and
                // event ID "e".
                string[] sEventInfo = EventID.Split('|');
                sBizObjectId = sEventInfo[3];
                sBizEventId = sEventInfo[4];
            }
            catch (System.Exception ee)
            {
                FlowAdminException.LogException(ee);
            }


            //判断流程是否已经发布过
            string sPDID = GetReleaseProcessPDID(ConnectString, accountID, year, processId);


            // The connection is opened outside the try. The PDID lookup above used its own
            // connection, so it has no part in this transaction.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            SqlTransaction myTrans = null;

            try
            {
                myTrans = con.BeginTransaction();
                // An empty PDID, meaning no release row was found or the lookup failed, is treated
                // as a first release.
                if (sPDID == null || sPDID == "")
                { //不存在流程数据 

                    // A first release gets a fresh GUID as its PDID, and the later UPDATE and the
                    // add-in calls all use this value.
                    sPDID = System.Guid.NewGuid().ToString();
                    // A minimal row is inserted first so that the following UPDATE can join it to
                    // the design row on WK_ID and fill in every other column.
                    string sInsert = "INSERT into Table_WorkFlowRelease(PDID,WK_ID,Version,cAcc_Id,cYear) values(@PDID,@WK_ID,1,@cAcc_Id,@cYear)	";
                    SqlCommand insertCmd = new SqlCommand(sInsert, con);
                    insertCmd.Transaction = myTrans;
                    insertCmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                    insertCmd.Parameters["@PDID"].Value = new Guid(sPDID);
                    insertCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                    insertCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                    insertCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                    insertCmd.Parameters["@cAcc_Id"].Value = accountID;
                    insertCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                    insertCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                    insertCmd.ExecuteNonQuery();


                    // DesignVersion takes the design row's Version, and the release Version is
                    // fixed at 1.
                    sInsert = "	update b set b.ProcessID=a.ProcessID,b.KindID=a.KindID,b.SL_ID=a.SL_ID,b.SolutionID=a.SolutionID,"
                        + "b.WorkflowName=a.WorkflowName,b.Description = a.Description,b.DesignVersion=a.Version,"
                        + "b.Version=1,b.BinaryData=a.BinaryData,b.EventID = a.EventID,b.RuleID=a.RuleID,b.RouterExp=a.RouterExp,"
                        + "b.cBizObjectId=a.cBizObjectId,b.cBizEventId=a.cBizEventId, b.ReleaseTime=getDate(),"
                        + "b.LastUpdatedDateTime=a.LastUpdatedDateTime,b.bModifyBizData=a.bModifyBizData,b.bCheckDataPopedom=a.bCheckDataPopedom "
                        + " From Table_WorkFlow a,Table_WorkFlowRelease b where a.WK_ID = b.WK_ID and a.WK_ID=@WK_ID ";

                    SqlCommand workCmd = new SqlCommand(sInsert, con);
                    workCmd.Transaction = myTrans;
                    workCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                    workCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                    workCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                    workCmd.Parameters["@cAcc_Id"].Value = accountID;
                    workCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                    workCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                    workCmd.ExecuteNonQuery();
                }
                else
                {
                    // A release row already exists, so this is a republish. The current row is
                    // archived, and the version counter goes up instead of restarting.
                    bFirstRelease = false;
                    //将流程到Table_WorkFlowReleaseHistory
                    // On a republish, the current release row, PDID included, is copied to history
                    // before it is overwritten. This keeps each released version retrievable by
                    // PDID and UniqueKey.
                    string sReleaseWFH = "	insert into Table_WorkFlowReleaseHistory(PDID,WK_ID,ProcessID,KindID,cAcc_Id,cYear,SL_ID,SolutionID,WorkflowName,DesignVersion,Version,BinaryData,EventID,RuleID,RouterExp,"
                        + "cBizObjectId,cBizEventId,ReleaseTime,LastUpdatedDateTime,bModifyBizData,bCheckDataPopedom) "
                        + " select PDID,WK_ID,ProcessID,KindID,cAcc_Id,cYear,SL_ID,SolutionID,WorkflowName,DesignVersion,Version,BinaryData,EventID,RuleID,RouterExp,"
                        + "cBizObjectId,cBizEventId,ReleaseTime,LastUpdatedDateTime,bModifyBizData,bCheckDataPopedom "
                        + "from Table_WorkFlowRelease where PDID=@PDID And WK_ID = @WK_ID  ";

                    SqlCommand rwhCmd = new SqlCommand(sReleaseWFH, con);
                    rwhCmd.Transaction = myTrans;
                    rwhCmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                    rwhCmd.Parameters["@PDID"].Value = new Guid(sPDID);
                    rwhCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                    rwhCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                    rwhCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                    rwhCmd.Parameters["@cAcc_Id"].Value = accountID;
                    rwhCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                    rwhCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                    // After this insert, history holds the release as it was before the overwrite,
                    // keyed by the same PDID.
                    rwhCmd.ExecuteNonQuery();

                    //从设计版Table_WorkFlow复制数据到版本版
                    sReleaseWFH = "update b set b.ProcessID=a.ProcessID,b.KindID=a.KindID,b.SL_ID=a.SL_ID,b.SolutionID=a.SolutionID,b.WorkflowName=a.WorkflowName,"
                        + "b.Description=a.Description,b.BinaryData=a.BinaryData,b.EventID=a.EventID,b.RuleID=a.RuleID,b.RouterExp=a.RouterExp,b.cBizObjectId=a.cBizObjectId,"
                        + "b.cBizEventId=a.cBizEventId,b.ReleaseTime=getdate(),b.DesignVersion=a.Version,b.Version=b.Version+1,b.LastUpdatedDateTime=a.LastUpdatedDateTime,"
                        + "b.bModifyBizData=a.bModifyBizData,b.bCheckDataPopedom=a.bCheckDataPopedom,b.cAcc_Id=@cAcc_Id,b.cYear=@cYear "
                        + "From Table_WorkFlow a,Table_WorkFlowRelease b where a.WK_ID = b.WK_ID and a.WK_ID=@WK_ID  ";

                    // This copies the design fields and raises Version by one. Example: release
                    // version 2 with design version 5 becomes release version 3 with DesignVersion
                    // 5, and version 2 stays in history.
                    SqlCommand rwCmd = new SqlCommand(sReleaseWFH, con);
                    rwCmd.Transaction = myTrans;
                    rwCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                    rwCmd.Parameters["@WK_ID"].Value = new Guid(processId);
                    rwCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                    rwCmd.Parameters["@cAcc_Id"].Value = accountID;
                    rwCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                    rwCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);
                    rwCmd.ExecuteNonQuery();
                }

                //发布流程
                string sReleaseWF = "";
                // The XML is read as UTF-8, and a byte-order mark in the file overrides that
                // because detection is enabled.
                StreamReader sr = new StreamReader(fileName + ".xml", System.Text.Encoding.UTF8, true);
                // This final update is keyed by PDID, so it works the same for a new row and an
                // existing one. It sets Status to 0 and replaces the EventID copied from the
                // design row with the caller's value.
                sReleaseWF = "Update Table_WorkFlowRelease set Status=0,EventID=@EventID,cBizObjectId=@cBizObjectId,cBizEventId=@cBizEventId,XML=@xml where PDID=@PDID";
                SqlCommand rwCmd1 = new SqlCommand(sReleaseWF, con);
                rwCmd1.Transaction = myTrans;
                rwCmd1.Parameters.Add(new SqlParameter("@EventID", SqlDbType.NVarChar, 500));
                rwCmd1.Parameters["@EventID"].Value = EventID;
                rwCmd1.Parameters.Add(new SqlParameter("@cBizObjectId", SqlDbType.NVarChar, 40));
                rwCmd1.Parameters["@cBizObjectId"].Value = sBizObjectId;
                rwCmd1.Parameters.Add(new SqlParameter("@cBizEventId", SqlDbType.NVarChar, 40));
                rwCmd1.Parameters["@cBizEventId"].Value = sBizEventId;
                rwCmd1.Parameters.Add("@xml", SqlDbType.NText);
                rwCmd1.Parameters["@xml"].Value = sr.ReadToEnd();
                rwCmd1.Parameters.Add("@PDID", SqlDbType.UniqueIdentifier);
                rwCmd1.Parameters["@PDID"].Value = new Guid(sPDID);
                // The reader is closed only after the update succeeds. Any exception before that
                // goes straight to the catch blocks.
                rwCmd1.ExecuteNonQuery();

                sr.Close();

                bool bSuc = true;

                //如果流程已经发布，先停止到发布的服务
                if (!bFirstRelease)
                {
                    // Only a republish stops the running services first, since a first release has
                    // none to stop.
                    bSuc = StopPublishServices(accountID, year, processId, sPDID);
                }

                //发布服务
                if (bSuc)
                {
                    bSuc = PublishServices(accountID, year, processId, sPDID);
                }
                // A failed stop or publish rolls back the release and history writes, but add-ins
                // that were already notified are not reverted.
                if (!bSuc)
                {
                    myTrans.Rollback();
                    return false;
                }
                // Commit happens only after every listed add-in accepted the new release.
                myTrans.Commit();
                return true;
            }
            catch (SqlException p)
            {
                myTrans.Rollback();
                FlowAdminException.LogException(p);
                return false;
            }
            catch (System.Exception pex)
            {
                myTrans.Rollback();
                FlowAdminException.LogException(pex);
                return false;
            }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Inserts or updates the AuditBizObjectFlows row for a flow, using the caller's open
        /// connection and transaction; it never opens, commits or rolls back. On failure it shows a
        /// message box and returns false, and what happens to the transaction is left to the
        /// caller.
        /// </summary>
        private static bool SaveAuditInfo(SqlConnection _con, SqlTransaction myTrans, string accountID, string year, string processId)
        {
            bool bSuccess = false;

            string cFlowId = processId;
            string cFlowName = "";
            string cBizObjectId = "";
            string cBizEventId = "";
            string cRuleId = "";
            string cAccId = accountID;
            string cYear = year;
            // Every saved or updated row gets status 1.
            int nStatus = 1;
            string cFlowCfgId = "";
            // The operator is the current login's ID, read when the method is called.
            string cOperator = LoginInfo.getLoginId();
            string sEventID = "";

            bool bHave = false;
            //查找
            string sql = "select cFlowCfgId from AuditBizObjectFlows Where cFlowId =@WK_ID And cAccId=@cAccId and cYear=@cYear";


            try
            {
                // Account and year are matched here as strings of up to 50 characters, unlike the
                // release table queries, which type them as NVarChar(3) and SmallInt.
                SqlCommand checkCmd = new SqlCommand(sql, _con);
                checkCmd.Transaction = myTrans;
                checkCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.NVarChar, 40));
                checkCmd.Parameters["@WK_ID"].Value = cFlowId;
                checkCmd.Parameters.Add(new SqlParameter("@cAccId", SqlDbType.NVarChar, 50));
                checkCmd.Parameters["@cAccId"].Value = cAccId;
                checkCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.NVarChar, 50));
                checkCmd.Parameters["@cYear"].Value = cYear;
                // Without multiple active result sets, a connection can have only one open reader.
                // This reader is therefore closed before the next command runs on the same
                // connection.
                SqlDataReader checkReader = checkCmd.ExecuteReader();

                if (checkReader.HasRows)
                {
                    bHave = true;

                    if (checkReader.Read())
                    {
                        cFlowCfgId = checkReader["cFlowCfgId"].ToString();
                    }
                }
                else
                {
                    // No existing audit row means a new configuration ID is made, and the insert
                    // branch is chosen below.
                    cFlowCfgId = System.Guid.NewGuid().ToString();
                }

                // Closing the reader here frees the connection for the next query.
                checkReader.Close();


                //查找Table_WorkFlowRelease
                sql = "select WorkflowName,EventID,RuleId "
                    +"From Table_WorkFlowRelease  Where WK_ID=@WK_ID ";

                // The release row supplies the flow name, EventID and rule ID. The query matches
                // on WK_ID, and only the first row is read.
                SqlCommand getCmd = new SqlCommand(sql, _con);
                getCmd.Transaction = myTrans;
                getCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                getCmd.Parameters["@WK_ID"].Value = new Guid(cFlowId);
                getCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                getCmd.Parameters["@cAcc_Id"].Value = cAccId;
                getCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                getCmd.Parameters["@cYear"].Value = Convert.ToInt32(cYear);

                SqlDataReader getReader = getCmd.ExecuteReader();

                if (getReader.HasRows)
                {
                    if (getReader.Read())
                    {
                        cFlowName = getReader["WorkflowName"].ToString();
                        sEventID = getReader["EventID"].ToString();
                        cRuleId = getReader["RuleId"].ToString();
                    }

                    try
                    {
                        // As in the release methods, segments 3 and 4 of the EventID become the
                        // business object and event IDs. A shorter EventID leaves them empty and
                        // only writes to the console.
                        string[] sEventInfo = sEventID.Split('|');
                        cBizObjectId = sEventInfo[3];
                        cBizEventId = sEventInfo[4];
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }

                }

                // This reader must also be closed before the insert or update runs on the same
                // connection.
                getReader.Close();

                //保存或更新
                string sSourceSql = "";

                // The insert or update choice comes from the first lookup. A missing release row
                // still writes an audit row, with an empty name and empty IDs.
                if (!bHave)
                {
                    sSourceSql = "Insert Into AuditBizObjectFlows (cFlowCfgId,cBizObjectId,cBizEventId,cRuleId,cFlowId,cFlowName,nStatus,cOperator,dOperDate,cAccId,cYear) Values ";
                    sSourceSql += " (@cFlowCfgId,@cBizObjectId,@cBizEventId,@cRuleId,@cFlowId,@cFlowName,@nStatus,@cOperator,getdate(),@cAccId,@cYear)";
                }
                else
                {
                    // The update is keyed by the configuration ID found earlier and rewrites every
                    // column except cFlowId.
                    sSourceSql = "Update AuditBizObjectFlows set cFlowCfgId=@cFlowCfgId,cBizObjectId=@cBizObjectId,cBizEventId=@cBizEventId,cRuleId=@cRuleId,cFlowName=@cFlowName,nStatus=@nStatus,cOperator=@cOperator,dOperDate=getdate(),cAccId=@cAccId,cYear=@cYear";
                    sSourceSql += " Where cFlowCfgId=@cFlowCfgId  ";
                }

                SqlCommand saveCmd = new SqlCommand(sSourceSql, _con);
                saveCmd.Transaction = myTrans;
                saveCmd.Parameters.Add(new SqlParameter("@cFlowCfgId", SqlDbType.NVarChar, 40));
                saveCmd.Parameters["@cFlowCfgId"].Value = cFlowCfgId;

                saveCmd.Parameters.Add(new SqlParameter("@cBizObjectId", SqlDbType.NVarChar, 40));
                saveCmd.Parameters["@cBizObjectId"].Value = cBizObjectId;

                saveCmd.Parameters.Add(new SqlParameter("@cBizEventId", SqlDbType.NVarChar, 40));
                saveCmd.Parameters["@cBizEventId"].Value = cBizEventId;

                // An empty or null rule ID is stored as SQL NULL, not as an empty string.
                if (cRuleId == null || cRuleId == "")
                {
                    saveCmd.Parameters.Add(new SqlParameter("@cRuleId", SqlDbType.NVarChar, 40));
                    saveCmd.Parameters["@cRuleId"].Value = System.Data.SqlTypes.SqlString.Null;
                }
                else
                {
                    saveCmd.Parameters.Add(new SqlParameter("@cRuleId", SqlDbType.NVarChar, 40));
                    saveCmd.Parameters["@cRuleId"].Value = cRuleId;
                }

                saveCmd.Parameters.Add(new SqlParameter("@cFlowId", SqlDbType.NVarChar, 40));
                saveCmd.Parameters["@cFlowId"].Value = cFlowId;

                saveCmd.Parameters.Add(new SqlParameter("@cFlowName", SqlDbType.NVarChar, 500));
                saveCmd.Parameters["@cFlowName"].Value = cFlowName;

                saveCmd.Parameters.Add(new SqlParameter("@nStatus", SqlDbType.Int));
                saveCmd.Parameters["@nStatus"].Value = nStatus;

                saveCmd.Parameters.Add(new SqlParameter("@cOperator", SqlDbType.NVarChar, 40));
                saveCmd.Parameters["@cOperator"].Value = cOperator;

                saveCmd.Parameters.Add(new SqlParameter("@cAccId", SqlDbType.NVarChar, 50));
                saveCmd.Parameters["@cAccId"].Value = cAccId;

                saveCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.NVarChar, 50));
                saveCmd.Parameters["@cYear"].Value = cYear;

                // Nothing is committed here; the row becomes permanent only when the caller
                // commits myTrans.
                saveCmd.ExecuteNonQuery();

                bSuccess = true;
            }
            catch (SqlException sqlEx)
            {
                // SQL errors and other errors both show the same localized warning, which includes
                // the exception type and message, and then return false.
                FlowAdminException.LogException(sqlEx);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + sqlEx.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + sqlEx.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                FlowAdminException.LogException(ex);
                MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            { }



            // True only when the final insert or update ran without throwing.
            return bSuccess;
        }

        /// <summary>
        /// 通过唯一键值获取WK_ID
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetWKIDFormUniqueKey(string ConnectString, string key)
        {
            // Returns the WK_ID of the history row with the given UniqueKey, or an empty string
            // when there is no such row or anything fails.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            string WK_ID = "";

            // Lookup is by the history row's UniqueKey, so this finds the model behind one
            // archived version rather than the current release.
            string sql = "SELECT WK_ID FROM Table_WorkFlowReleaseHistory   WITH (NOLOCK) Where UniqueKey=@UniqueKey ";
            try
            {

                SqlCommand kindCmd = new SqlCommand(sql, con);
                kindCmd.Parameters.Add(new SqlParameter("@UniqueKey", SqlDbType.BigInt));
                // The key is converted with Convert.ToInt32 although the parameter is typed
                // BigInt. A key beyond the Int32 range throws OverflowException, and a non-numeric
                // key throws FormatException; both are caught and give an empty result.
                kindCmd.Parameters["@UniqueKey"].Value = Convert.ToInt32(key);

                SqlDataReader kindReader = kindCmd.ExecuteReader();

                if (kindReader.HasRows)
                {
                    if (kindReader.Read())
                    {
                        // The GUID is returned in its string form.
                        WK_ID = kindReader["WK_ID"].ToString();
                    }
                }
                else
                {
                    WK_ID = "";
                }
                kindReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            // An empty string means "not found" and also "failed"; the caller cannot tell these
            // apart.
            return WK_ID;
        }

        /// <summary>
        /// 通过唯一键值获取PDID
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetPDIDFormUniqueKey(string ConnectString, string key)
        {
            // Same lookup as GetWKIDFormUniqueKey, but it returns the PDID of the archived
            // version, or an empty string.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            string PDID = "";

            string sql = "SELECT PDID FROM Table_WorkFlowReleaseHistory   WITH (NOLOCK) Where UniqueKey=@UniqueKey ";
            try
            {

                SqlCommand kindCmd = new SqlCommand(sql, con);
                kindCmd.Parameters.Add(new SqlParameter("@UniqueKey", SqlDbType.BigInt));
                // The same Int32 conversion applies: keys outside the Int32 range or not numeric
                // end in an empty result.
                kindCmd.Parameters["@UniqueKey"].Value = Convert.ToInt32(key);

                SqlDataReader kindReader = kindCmd.ExecuteReader();

                if (kindReader.HasRows)
                {
                    if (kindReader.Read())
                    {
                        PDID = kindReader["PDID"].ToString();
                    }
                }
                else
                {
                    PDID = "";
                }
                kindReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            return PDID;
        }

        /// <summary>
        /// 获取发布进程的PDID，根据进程id，账套，年份
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="processid"></param>
        /// <param name="year"></param>
        public static string GetReleaseProcessPDID(string ConnectString, string accountID, string year, string processid)
        {
            // Returns the PDID of the release row for a model, or an empty string when the model
            // has never been released or the lookup failed. ReleaseProcess treats empty as a first
            // release.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            string sPDID = "";

            // Rows are matched on WK_ID; the account and year arguments still have to convert
            // cleanly before the query runs.
            string sql = "SELECT PDID FROM Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID=@WK_ID ";
            try
            {

                SqlCommand objectCmd = new SqlCommand(sql, con);
                objectCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                objectCmd.Parameters["@WK_ID"].Value = new Guid(processid);
                objectCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                objectCmd.Parameters["@cAcc_Id"].Value = accountID;
                objectCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                objectCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);

                SqlDataReader objectReader = objectCmd.ExecuteReader();

                // Only the first row is read if more than one matches.
                if (objectReader.HasRows)
                {
                    if (objectReader.Read())
                    {
                        sPDID = objectReader["PDID"].ToString();
                    }
                }
                else
                {
                    sPDID = "";
                }
                objectReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            // Because errors also give an empty string, a failed lookup inside ReleaseProcess
            // leads it down the first-release path.
            return sPDID;
        }

        /// <summary>
        /// 获取发布的流程名称和版本号
        /// </summary>
        /// <param name="ConnectString"></param>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="processid"></param>
        /// <param name="workflowName"></param>
        /// <param name="designVersion"></param>
        /// <returns></returns>
        public static bool GetReleaseProcessNameAndVersion(string ConnectString, string accountID, string year, string processid, ref string workflowName, ref string designVersion)
        {
            // Fills the name and design version from the release row and returns true only when a
            // row was read. When no row exists, both ref arguments are set to empty strings; after
            // an exception they keep their incoming values and false is returned.
            System.Data.SqlClient.SqlConnection con = new SqlConnection(ConnectString);
            con.Open();

            bool bSuc = false;

            string sql = "SELECT WorkflowName,DesignVersion FROM Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID=@WK_ID ";
            try
            {

                SqlCommand objectCmd = new SqlCommand(sql, con);
                objectCmd.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                objectCmd.Parameters["@WK_ID"].Value = new Guid(processid);
                objectCmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                objectCmd.Parameters["@cAcc_Id"].Value = accountID;
                objectCmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                objectCmd.Parameters["@cYear"].Value = Convert.ToInt32(year);

                SqlDataReader objectReader = objectCmd.ExecuteReader();

                // Only the first matching row is read.
                if (objectReader.HasRows)
                {
                    if (objectReader.Read())
                    {
                        workflowName = objectReader["WorkflowName"].ToString();
                        designVersion = objectReader["DesignVersion"].ToString();
                        bSuc = true;
                    }
                }
                else
                {
                    // Empty strings signal that no release row matched.
                    workflowName = "";
                    designVersion = "";
                    bSuc = false;
                }
                objectReader.Close();

            }
            catch (SqlException p)
            {
                FlowAdminException.LogException(p);
            }
            catch (System.Exception pex)
            {
                FlowAdminException.LogException(pex);
            }
            finally
            {
                con.Close();
            }

            // False can mean either that no row was found or that the query failed.
            return bSuc;
        }
        /// <summary>
        /// 判断此模型是否存在在已发布里 ，若存在返回其版本号
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <returns>dictionary:key值为 -1，则不存在。反之 ，值为版本号</returns>
        public static bool JudgeReleaseProcess(ref Dictionary<string, string> dic, string ConnectString, string accountID, string year, string processid)
        {
            // Writes the release row's design version under "version" and its flow name under
            // "flowname" into the caller's dictionary. It returns true when at least one row
            // matched. Nothing is written when no row matches, so the dictionary keeps whatever
            // the caller put in it.
            bool result = false;

            string sSQL = "SELECT ProcessID,designversion,workflowname FROM Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID=@WK_ID ";

            System.Data.SqlClient.SqlConnection myConnection = new SqlConnection(ConnectString);
            try
            {
                //创建SQLCommand对象
                SqlCommand myCommand = new SqlCommand(sSQL, myConnection);
                myCommand.Parameters.Add(new SqlParameter("@WK_ID", SqlDbType.UniqueIdentifier));
                myCommand.Parameters["@WK_ID"].Value = new Guid(processid);
                myCommand.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                myCommand.Parameters["@cAcc_Id"].Value = accountID;
                myCommand.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                myCommand.Parameters["@cYear"].Value = Convert.ToInt32(year);
                // Unlike the other lookups, the connection is opened inside the try, so a
                // connection failure is logged and returns false.
                myConnection.Open();
                SqlDataReader objectReader = myCommand.ExecuteReader();
                // If several rows match, each one overwrites the keys, so the last row read wins.
                while (objectReader.Read())
                {
                    result = true;
                    if (!(objectReader.GetValue(1) is System.DBNull))
                    {
                        // GetInt32 requires the designversion column to hold an int; any other
                        // type throws, and the catch logs it while result may already be true.
                        dic["version"] = objectReader.GetInt32(1).ToString();
                    }
                    if (!(objectReader.GetValue(2) is System.DBNull))
                    {
                        dic["flowname"] = objectReader.GetString(2);
                    }
                }
                //关闭Reader
                objectReader.Close();
            }
            catch (SqlException ex)
            {
                FlowAdminException.LogException(ex);
            }
            catch (System.Exception ex)
            {
                FlowAdminException.LogException(ex);
            }
            finally
            {
                //关闭Connection
                myConnection.Close();
            }

            // True means a release row was found, even when both of its columns were NULL and no
            // key was written.
            return result;
        }


        /// <summary>
        /// 获取流程结构（在树控件上面加节点）
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="year"></param>
        /// <param name="flowNode"></param>
        /// <param name="type">0:已发布，1：未发布流程</param>
        /// <returns></returns>
        public static TreeNode GetFlowNode(string accountID, string year, TreeNode flowNode, int type, bool bIncludeDeleted)
        {
            // Adds one node per non-empty top-level flow kind, with its child kinds and flows
            // beneath it, and then adds the flows that have no kind directly under flowNode. type
            // and bIncludeDeleted are passed through to ProcessModelManager to choose released or
            // unreleased flows and whether deleted ones are included.
            ArrayList allKinds = new ArrayList();
            ArrayList nocellArry = new ArrayList();
            try
            {


                // The kinds are loaded with the workflow connection string from LoginInfo, not
                // with a connection string passed by the caller.
                allKinds = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.GetTopNodes(LoginInfo.getWFConString());

                if (allKinds.Count > 0)
                {
                    for (int i = 0; i < allKinds.Count; i++)
                    {
                        // Each element of the list is replaced in place: first with the kind
                        // filled with its child kinds, then with that kind filled with its flows.
                        // Later steps depend on this order.
                        allKinds[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getChildKinds(LoginInfo.getWFConString(),
                                                                                                             (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i], type, year, accountID, bIncludeDeleted);

                        allKinds[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getKindCells(LoginInfo.getWFConString(),
                                                                                                             (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i], type, year, accountID, bIncludeDeleted);

                        System.Windows.Forms.TreeNode t = new System.Windows.Forms.TreeNode(((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i]).KindName);
                        t.ImageIndex = 18;
                        t.SelectedImageIndex = 19;
                        // A node's Tag holds account, year, kind ID and type joined by dots; for
                        // example, account "001", year "Y", kind "K" and type 0 give "001.Y.K.0".
                        t.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i]).KindID + "." + type;
                        // Kinds whose KindIsNull returns true get no node, together with their
                        // whole subtree.
                        if (!((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i]).KindIsNull())
                        {
                            flowNode.Nodes.Add(setChildKinds(type, accountID, year, t, (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)allKinds[i]));
                        }
                    }
                }

                // Flows that belong to no kind are listed after all kind nodes.
                nocellArry = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getNOKindCells(LoginInfo.getWFConString(), type, year, accountID, bIncludeDeleted);
                if (nocellArry.Count > 0)
                {
                    for (int i = 0; i < nocellArry.Count; i++)
                    {
                        // The node text is the flow name followed by its version in parentheses;
                        // the Tag uses WK_ID in place of the kind ID.
                        System.Windows.Forms.TreeNode t = new System.Windows.Forms.TreeNode(((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nocellArry[i]).WorkflowName + "(" + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nocellArry[i]).Version + ")");
                        t.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nocellArry[i]).WK_ID + "." + type;
                        t.ImageIndex = 1;
                        t.SelectedImageIndex = 1;
                        flowNode.Nodes.Add(t);
                    }
                }
            }
            catch (Exception ee)
            {
                // An error shows a localized message and stops adding nodes, so flowNode may hold
                // only part of the tree.
                FlowAdminException.LogException(ee);
                System.Windows.Forms.MessageBox.Show(ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011")
                                                     + ee.GetType().ToString()
                                                     + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012")
                                                     + "\n" + ee.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                                                     ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                                                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }

            // The same flowNode passed in is returned, with the new nodes added to it.
            return flowNode;
        }

        /// <summary>
        /// Recursively adds wkind's child kinds, and then its flows, under mNode, so kinds come
        /// before flows at every level. It returns mNode itself.
        /// </summary>
        private static System.Windows.Forms.TreeNode setChildKinds(int type, string accountID, string year, TreeNode mNode, WorkFlowKind wkind)
        {
            // Each child kind is built fully, all the way down, before it is attached to its
            // parent.
            foreach (WorkFlowKind w in wkind.Childs)
            {
                System.Windows.Forms.TreeNode t = new System.Windows.Forms.TreeNode(w.KindName);
                t.Tag = accountID + "." + year + "." + w.KindID + "." + type;
                t.ImageIndex = 18;
                t.SelectedImageIndex = 19;
                // A child kind whose KindIsNull returns true is dropped, including any descendants
                // it has.
                if (!(w.KindIsNull()))
                {
                    t = setChildKinds(type, accountID, year, t, w);
                    mNode.Nodes.Add(t);
                }
            }

            // Flows are added after the child kinds, and each gets the same name-and-version text
            // and Tag format as the flows without a kind.
            foreach (WorkFlowCell w in wkind.Cells)
            {
                System.Windows.Forms.TreeNode t = new System.Windows.Forms.TreeNode(w.WorkflowName + "(" + w.Version + ")");
                t.Tag = accountID + "." + year + "." + w.WK_ID + "." + type;
                t.ImageIndex = 1;
                t.SelectedImageIndex = 1;
                mNode.Nodes.Add(t);
            }

            // The node passed in is returned, so the caller can attach it directly.
            return mNode;
        }

    }
}
