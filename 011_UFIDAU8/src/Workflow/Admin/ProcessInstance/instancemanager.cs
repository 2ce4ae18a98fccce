/*
 * Reads and updates workflow instance rows in SQL Server tables for an administration UI:
 * WF_ActiveFlow rows, pending WF_ActiveMessage rows, locks in wf_pilock and release records in
 * Table_WorkFlowRelease. Each method opens its own SqlConnection from the stored connection string
 * and closes it in a finally block or before returning. Most methods catch only SqlException, so a
 * malformed GUID string, which throws FormatException at new Guid, reaches the caller. SQL
 * failures are written to the console and shown in a warning MessageBox built from
 * ProcessResourceManager strings, after which the method returns what it had so far: an empty
 * DataSet or an empty string. GetInstance fills an InstanceBroker with one instance's model ID,
 * model name and state.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;
using UFIDA.U8.WorkFlow.Admin.Engine;
using System.Data;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager;

#region "实例管理"
namespace UFIDA.U8.WorkFlow.Admin.ProcessInstance
{
    /// <summary>
    /// 类名： InstanceManager
    /// 功能： 实现实例的基本管理
    /// </summary>
    public class InstanceManager
    {
        //连接字符串
        string mConnectionString = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ConnectionString">连接字符串</param>
        public InstanceManager(string ConnectionString)
        {
            // Stored as given; every query method opens a new connection from it.
            mConnectionString = ConnectionString;
        }

        #region "备用"
        public ResultInfo ContinueInstance(string InstanceID)
        {
            return null;
        }
        
        public ResultInfo DeleteInstance(string InstanceID)
        {
            return null;
        }
        
        public ResultInfo HangInstance(string InstanceID)
        {

            return null;

        }
        #endregion

        /// <summary>
        /// 解锁流程，通过PIID的解锁
        /// </summary>
        /// <param name="PIID"></param>
        /// <returns>始终返回true</returns>
        public bool InstanceAuditUnLock(string PIID)
        {
            SqlConnection cn = new SqlConnection(mConnectionString);
            // Clears the lock only where it is set and where WF_ActiveFlow has a row for this PIID
            // whose FlagCode is not 3; other instances, and rows already at 0, are left alone.
            string sSql = "update wf_pilock set lockflag=0 \t" +
                            "where lockflag=1 and PIID in (select piid from WF_ActiveFlow Where  PIID=@PIID and FlagCode!=3)";
            try
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PIID", SqlDbType.UniqueIdentifier));
                // A PIID that is not a valid GUID string throws FormatException here; the broad
                // catch below swallows it, so nothing is updated.
                cmd.Parameters["@PIID"].Value = new Guid(PIID);

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally //关闭连接
            {
                cn.Close();
            }

            // The result does not depend on how many rows were updated or whether an exception
            // occurred, so callers cannot use it to detect failure.
            return true;
        }

        /// <summary>
        /// 取得实例处理错误列表
        /// </summary>
        /// <returns>实例处理错误列表(DataSet)</returns>
        public DataSet GetInstanceErrorMessageList(string PIID)
        {
            DataSet ds = new DataSet();
            // Returns only the IDs of this instance's WF_ActiveMessage rows with FlagCode 1; an
            // instance with none yields a DataSet with one empty table.
            string sSql = " select ID from WF_ActiveMessage   WITH (NOLOCK) Where WF_ActiveMessage.FlagCode=1 and PIID=@PIID";

            //取得数据绑定
            SqlConnection cn = new SqlConnection(mConnectionString);
            try
            {
                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PIID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PIID"].Value = new Guid(PIID);


                cn.Open();
                // The query text given to the adapter's constructor never runs, because
                // SelectCommand is replaced with the parameterised cmd on the next line.
                SqlDataAdapter da = new SqlDataAdapter("select  ID from WF_ActiveFlow Where PDID IS Null", cn);
                da.SelectCommand = cmd;
                da.Fill(ds);

            }
            catch (Exception ex)
            {
                // This catch takes every exception type, including a FormatException from a bad
                // PIID, and the method still returns the possibly empty DataSet.
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();
            }

            return ds;
        }

        /// <summary>
        /// 取得账套用户的流程实例列表
        /// </summary>
        /// <param name="AccountID">业务账套标志</param>
        /// <param name="Year">年度</param>
        /// <param name="ModelID">模型Id</param>
        /// <returns>实例列表(DataSet)</returns>
        public DataSet GetAccountInstanceList(string AccountID, string Year, string ModelID)
        {
            return null;
        }

        /// <summary>
        /// 取得账套用户的流程实例列表
        /// </summary>
        /// <param name="EngineServerName">工作流引擎名</param>
        /// <param name="AccountID">业务账套标志</param>
        /// <param name="Year">年度</param>
        /// <param name="PDID">流程模型化ID</param>
        /// <param name="Filter">过滤条件</param>
        /// <param name="PageSize">每页面记录数</param>
        /// <param name="CurPageNum">当前页面</param>
        /// <param name="PageNum">跳转页面</param>
        /// <param name="TotalPages">总页数</param>
        /// <param name="TotalRecords">总记录数</param>
        /// <param name="CursorBegin">当前页开始游标</param>
        /// <param name="CursorEnd">当前页结束游标</param>
        /// <param name="EndCursorBegin">尾页开始游标</param>
        /// <param name="EndCursorEnd">尾页结束游标</param>
        /// <param name="Action">翻页动作</param>
        /// <returns>实例列表(DataSet)</returns>
        public DataSet GetAccountInstanceList(string EngineServerName, string AccountID, string Year, string PDID, string Filter, ref int PageSize, ref int CurPageNum, ref int PageNum, ref int TotalPages, ref int TotalRecords, ref int CursorBegin, ref int CursorEnd, ref int EndCursorBegin, ref int EndCursorEnd, ref string Action)
        {

            DataSet ds = new DataSet();
            // Default query, ordered by StartTime, which runs only when Action matches none of the
            // switch cases; it ignores Filter, while every paged query pages by WF_ActiveFlow.ID
            // instead.
            string sSql = "select WF_ActiveFlow.ID,WF_ActiveFlow.PIID,WF_ActiveFlow.FlagCode,WF_ActiveFlow.ResultCode,WF_ActiveFlow.StatusCode,WF_ActiveFlow.StartTime,WF_ActiveFlow.StartPerformer,abo.cbizobjectname as VoucherType,WF_ActiveFlow.VoucherId,WF_ActiveFlow.VoucherCode" +
            " from WF_ActiveFlow   WITH (NOLOCK) left join auditbizobjects abo on abo.cbizobjectid = WF_ActiveFlow.cbizobjectid" +
            "  Where WF_ActiveFlow.PDID =@PDID Order By WF_ActiveFlow.StartTime DESC";
            string sSqlField = " WF_ActiveFlow.ID,WF_ActiveFlow.PIID,WF_ActiveFlow.FlagCode,WF_ActiveFlow.ResultCode,WF_ActiveFlow.StatusCode,WF_ActiveFlow.StartTime,WF_ActiveFlow.StartPerformer,abo.cbizobjectname as VoucherType,WF_ActiveFlow.VoucherId,WF_ActiveFlow.VoucherCode";
            // Filter is appended as raw SQL text after the PDID condition, so it must start with a
            // connective such as " and ..." to fit both the count query and sSqlFrom.
            string sSqlTotal = "select  count(*) as RecordSum from WF_ActiveFlow   WITH (NOLOCK)  Where PDID =@PDID " + Filter;

            // Shared FROM/WHERE tail for the paged queries; each branch appends further " And ..."
            // conditions to it, relying on the WHERE clause already being open.
            string sSqlFrom = " from WF_ActiveFlow   WITH (NOLOCK) left join auditbizobjects abo on abo.cbizobjectid = WF_ActiveFlow.cbizobjectid" +
            " Where WF_ActiveFlow.PDID =@PDID " + Filter;

            //取得数据绑定
            SqlConnection cn = new SqlConnection(mConnectionString);
            try
            {
                //计算当前页的开始游标与结束游标
                cn.Open();
                // First step counts the matching rows so the page totals and the last page's
                // cursors can be worked out before the page query is built.
                SqlCommand cmd = new SqlCommand(sSqlTotal, cn);
                cmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PDID"].Value = new Guid(PDID);
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        // If the count returns no row, TotalRecords keeps the value the caller
                        // passed in.
                        TotalRecords = Convert.ToInt32(dr["RecordSum"].ToString());
                    }
                }
                dr.Close();
                // Integer division rounds down, so a partial last page is added by the check
                // below; for example, 25 records at PageSize 10 give 2, and since 20 < 25 the
                // ceiling form (25+9)/10 gives 3. PageSize must be non-zero, because a
                // DivideByZeroException here is not a SqlException and is not caught.
                TotalPages = Math.Abs(Convert.ToInt32(TotalRecords / PageSize));
                if (TotalPages * PageSize < TotalRecords)
                    TotalPages = Math.Abs(Convert.ToInt32((TotalRecords + PageSize - 1) / PageSize));
                // With no matching rows the result is forced to a single empty page; the End
                // cursors set here are then overwritten just below, to 1 and 0.
                if (TotalRecords == 0)
                {
                    CursorBegin = 0;
                    CursorEnd = 0;
                    EndCursorBegin = 0;
                    EndCursorEnd = 0;
                    CurPageNum = 1;
                    TotalPages = 1;
                }
                // Ordinal range of the last page, 1-based; with 25 records at PageSize 10 and 3
                // pages this gives 21 to 25.
                EndCursorBegin = (TotalPages - 1) * PageSize + 1;
                EndCursorEnd = TotalRecords;
                // Guards against a zero or negative page number coming in from the caller before
                // any branch adjusts it.
                if (CurPageNum <= 0)
                    CurPageNum = 1;
                // Action is matched exactly, including the "Frist" spelling; any other value
                // leaves sSql as the StartTime-ordered default query.
                switch (Action)
                {
                    case "Back":
                        //返回
                        CursorEnd = CursorBegin;
                        sSql = "Select Top " + PageSize.ToString();
                        sSql += sSqlField;
                        sSql += sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID<'" + CursorBegin.ToString() + "'";
                        sSql += " And WF_ActiveFlow.ID in (Select Top " + PageSize.ToString() + " WF_ActiveFlow.ID  " + sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID<'" + CursorBegin.ToString() + "' Order By WF_ActiveFlow.ID  DESC)";
                        sSql += " Order By WF_ActiveFlow.ID  ";
                        // CurPageNum is decremented without a lower bound here; only the check
                        // above keeps it at 1 or more on entry.
                        CurPageNum = CurPageNum - 1;
                        break;
                    // Next page: takes the PageSize smallest IDs greater than CursorEnd. This
                    // branch changes only CurPageNum, so CursorBegin and CursorEnd stay as passed
                    // in.
                    case "Next":
                        //下页
                        CurPageNum = CurPageNum + 1;
                        sSql = "Select Top " + PageSize.ToString();
                        sSql += sSqlField;
                        sSql += sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID>'" + CursorEnd.ToString() + "'";
                        sSql += " Order By WF_ActiveFlow.ID ";
                        break;
                    // First page: the cursors are reset to 0 and the PageSize smallest IDs are
                    // returned, with no bound on ID.
                    case "Frist":
                        //首页
                        CursorBegin = 0;
                        CursorEnd = 0;
                        CurPageNum = 1;
                        sSql = "Select Top " + PageSize.ToString();
                        sSql += sSqlField;
                        sSql += sSqlFrom;
                        sSql += " Order By WF_ActiveFlow.ID ";
                        break;
                    // Last page: the cursors are set to the last page's ordinal range, and the row
                    // count EndCursorEnd-EndCursorBegin+1 (5 in the 25-record example) selects the
                    // largest IDs, which the outer query puts back in ascending order. With no
                    // records the count is 0, and TOP 0 returns no rows.
                    case "End":
                        //尾页
                        CursorBegin = EndCursorBegin;
                        CursorEnd = EndCursorEnd;
                        CurPageNum = TotalPages;
                        sSql = "Select Top " + Convert.ToInt32(EndCursorEnd - EndCursorBegin + 1).ToString();
                        sSql += sSqlField;
                        sSql += sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID In (Select Top " + Convert.ToInt32(EndCursorEnd - EndCursorBegin + 1).ToString() + " WF_ActiveFlow.ID   " + sSqlFrom;
                        sSql += " Order By WF_ActiveFlow.ID DESC )";
                        sSql += " Order By WF_ActiveFlow.ID ";
                        break;
                    case "Jump":
                        //跳转
                        sSql = "Select Top " + Convert.ToInt32(PageSize * (PageNum - 1) + 1).ToString();
                        sSql += " WF_ActiveFlow.ID ";
                        sSql += sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID In (";
                        sSql += "Select Top " + Convert.ToInt32(PageSize * (PageNum - 1) + 1).ToString();
                        sSql += " WF_ActiveFlow.ID ";
                        sSql += sSqlFrom;
                        sSql += " Order By WF_ActiveFlow.ID  )";
                        sSql += " Order By WF_ActiveFlow.ID DESC";
                        // The lookup query needs its own command and its own @PDID parameter,
                        // because cmd still holds the count query.
                        cmd = new SqlCommand(sSql, cn);
                        cmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                        cmd.Parameters["@PDID"].Value = new Guid(PDID);
                        dr = cmd.ExecuteReader();
                        if (dr.HasRows)
                        {
                            if (dr.Read())
                            {
                                // ID must convert to an int. If PageNum is past the end, this
                                // reads the last existing ID; if there are no rows, CursorBegin
                                // keeps its incoming value.
                                CursorBegin = Convert.ToInt32(dr["ID"].ToString());
                            }
                        }
                        //前面一共有多少条记录
                        dr.Close();
                        //重新生成sql
                        sSql = "Select Top " + PageSize.ToString();
                        // The target page is then the PageSize smallest IDs greater than or equal
                        // to the cursor found above, and CurPageNum is set to the requested page
                        // number without checking it against TotalPages.
                        sSql += sSqlField;
                        sSql += sSqlFrom;
                        sSql += " And WF_ActiveFlow.ID>=" + CursorBegin.ToString();
                        sSql += " Order By WF_ActiveFlow.ID ";
                        CurPageNum = PageNum;
                        break;
                }
                // A new command is built for whichever query the switch produced; @PDID is added
                // again because every variant filters on it through sSqlFrom or the default text.
                cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PDID"].Value = new Guid(PDID);
                // As in the other list methods, the constructor's query text is replaced by
                // SelectCommand and never runs.
                SqlDataAdapter da = new SqlDataAdapter("select  ID from WF_ActiveFlow Where PDID IS Null", cn);
                da.SelectCommand = cmd;
                da.Fill(ds);

            }
            catch (SqlException ex)
            {
                // Only SqlException is handled here; conversion or arithmetic errors raised while
                // paging reach the caller.
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();

            }

            return ds;
        }

        /// <summary>
        /// 取得帐套用户的流程实例列表
        /// </summary>
        /// <param name="EngineServerName">工作流引擎名</param>
        /// <param name="AccountID">业务帐套</param>
        /// <param name="Year">年份</param>
        /// <param name="PDID">流程实习化ID</param>
        /// <returns>系统DataSet流程实例列表</returns>
        public DataSet GetAccountInstanceList(string EngineServerName, string AccountID, string Year, string PDID)
        {
            DataSet ds = new DataSet();
            // Unpaged list of every row for one PDID, newest StartTime first; unlike the paged
            // overload it reads VoucherType straight from WF_ActiveFlow, with no auditbizobjects
            // join. EngineServerName, AccountID and Year are not used by the query.
            string sSql = "select WF_ActiveFlow.ID,WF_ActiveFlow.PIID,WF_ActiveFlow.FlagCode,WF_ActiveFlow.ResultCode,WF_ActiveFlow.StatusCode,WF_ActiveFlow.StartTime,WF_ActiveFlow.StartPerformer,WF_ActiveFlow.VoucherType,WF_ActiveFlow.VoucherId,WF_ActiveFlow.VoucherCode" +
            " from WF_ActiveFlow   WITH (NOLOCK)  Where WF_ActiveFlow.PDID =@PDID Order By WF_ActiveFlow.StartTime DESC";

            //取得数据绑定
            SqlConnection cn = new SqlConnection(mConnectionString);
            try
            {
                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PDID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PDID"].Value = new Guid(PDID);
                cn.Open();
                // The adapter's initial query text is discarded once SelectCommand is set.
                SqlDataAdapter da = new SqlDataAdapter("select  ID from WF_ActiveFlow   WITH (NOLOCK) Where PDID IS Null", cn);
                da.SelectCommand = cmd;
                da.Fill(ds);

            }
            catch (SqlException ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();
            }

            return ds;
        }
        /// <summary>
        /// 取得帐套用户的流程实例列表
        /// </summary>
        /// <param name="EngineServerName">工作流引擎名</param>
        /// <param name="PIID">流程实例化ID</param>
        /// <returns>系统DataSet流程实例列表</returns>
        public DataSet GetAccountInstanceList(string EngineServerName, string PIID)
        {
            DataSet ds = new DataSet();
            // Selects by PIID, so the DataSet normally holds the rows of a single instance; an
            // unknown PIID gives an empty table. EngineServerName is not used.
            string sSql = "select WF_ActiveFlow.ID,WF_ActiveFlow.PIID,WF_ActiveFlow.FlagCode,WF_ActiveFlow.ResultCode,WF_ActiveFlow.StatusCode,WF_ActiveFlow.StartTime,WF_ActiveFlow.StartPerformer,WF_ActiveFlow.VoucherType,WF_ActiveFlow.VoucherId,WF_ActiveFlow.VoucherCode" +
            " from WF_ActiveFlow   WITH (NOLOCK)  Where WF_ActiveFlow.PIID =@PIID";
            //取得数据绑定
            SqlConnection cn = new SqlConnection(mConnectionString);
            try
            {
                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PIID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PIID"].Value = new Guid(PIID);
                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter("select  ID from WF_ActiveFlow Where PDID IS Null", cn);
                da.SelectCommand = cmd;
                da.Fill(ds);

            }
            catch (SqlException ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();
            }

            return ds;
        }


        /// <summary>
        /// 从过程号反向状态编码的转换
        /// </summary>
        /// <param name="Code">过程号</param>
        /// <returns>状态编码</returns>
        private InstanceState GetInstanceStateFromCode(string Code)
        {
            InstanceState state = InstanceState.Closed;
            switch (Code)
            {
                case "1":
                    break;
                case "2":
                    break;
            }
            return state;
        }

        /// <summary>
        /// 根据模型Id取得模型化Id
        /// </summary>
        /// <param name="WKID">工作流ID</param>
        /// <returns>流程模型化ID</returns>
        public string GetPDIDFromWKID(string AccountID, string Year, string WKID)
        {

            // The release is looked up by WK_ID alone, and the first matching row's PDID is
            // returned; an empty string means no match or a caught SqlException.
            String sPDID = "";
            String sSql = "select PDID from Table_WorkFlowRelease   WITH (NOLOCK) Where WK_ID =@WKID ";
            SqlConnection cn = new SqlConnection(mConnectionString);

            try
            {

                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@WKID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@WKID"].Value = new Guid(WKID);
                // The query text contains only @WKID, so these two extra parameters do not narrow
                // the result.
                cmd.Parameters.Add(new SqlParameter("@cAcc_Id", SqlDbType.NVarChar, 3));
                cmd.Parameters["@cAcc_Id"].Value = AccountID;
                cmd.Parameters.Add(new SqlParameter("@cYear", SqlDbType.SmallInt));
                // Year must still parse as an integer, because the FormatException that
                // Convert.ToInt32 throws is not caught by the SqlException handler.
                cmd.Parameters["@cYear"].Value = Convert.ToInt32(Year);
                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        // Only the first row is read; if several releases share the WK_ID, which
                        // one comes first depends on the server, since there is no ORDER BY.
                        sPDID = dr["PDID"].ToString();
                    }
                }
                dr.Close();

            }
            catch (SqlException ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();
            }
            return sPDID;
        }



        /// <summary>
        /// 根据已知的实例Id，得到实例所属的流程模型Id
        /// </summary>
        /// <param name="PIID">流程实例ID</param>
        /// <returns>模型化</returns>
        public string GetPDIDFromPIID(string PIID)
        {
            // Returns the PDID of the first WF_ActiveFlow row for this PIID, or an empty string
            // when there is none or a SqlException is caught.
            String sPDID = "";
            String sSql = "select PDID from WF_ActiveFlow   WITH (NOLOCK) Where PIID =@PIID ";
            SqlConnection cn = new SqlConnection(mConnectionString);

            try
            {
                SqlCommand cmd = new SqlCommand(sSql, cn);
                cmd.Parameters.Add(new SqlParameter("@PIID", SqlDbType.UniqueIdentifier));
                cmd.Parameters["@PIID"].Value = new Guid(PIID);
                cn.Open();
                SqlDataReader dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        sPDID = dr["PDID"].ToString();
                    }
                }
                dr.Close();

            }
            catch (SqlException ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType().ToString() + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"), ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cn.Close();
            }
            return sPDID;
        }

        
        
        /// <summary>
        /// 取得流程实例信息
        /// </summary>
        /// <param name="InstanceID">流程实例ID</param>
        /// <returns>流程实例信息</returns>
        public InstanceBroker GetInstance(string InstanceID)
        {
            
            // Created before the query runs, but it is returned only if a matching row is found;
            // every other path returns null.
            InstanceBroker broker = new InstanceBroker();
            
            ArrayList AppHistoryList = new ArrayList();
            try
            {
                SqlConnection cn = new SqlConnection(mConnectionString);

                //打开
                cn.Open();
                // An inner join through the comma-separated FROM list, so an instance whose PDID
                // has no Table_WorkFlowRelease row is treated as not found. InstanceID is matched
                // against WF_ActiveFlow.id, the row ID, not the PIID.
                string sSql = "select wk_id,processid,workflowname ,WF_ActiveFlow.id,piid,WF_ActiveFlow.pdid,flagcode,resultcode,statuscode from WF_ActiveFlow,Table_WorkFlowRelease where   Table_WorkFlowRelease.PDID =WF_ActiveFlow.PDID" + " and WF_ActiveFlow.id=@ID";
                SqlCommand cmd = new SqlCommand(sSql, cn);
                // AddWithValue sends InstanceID as a string parameter, and SQL Server converts it
                // for the comparison with id.
                cmd.Parameters.AddWithValue("@ID", InstanceID);
                SqlDataReader dr = cmd.ExecuteReader();
                // Only the first row is read. CreateDateTime is never set here, so it keeps
                // DateTime's default value.
                if (dr.Read())
                {
                    //取得模型化流程基本信息
                    broker.ID = dr["ID"].ToString().Trim();
                    broker.ModelID = dr["PDID"].ToString().Trim();
                    broker.ModelName = dr["workflowname"].ToString().Trim();
                    // The raw statuscode text is trimmed and mapped to an InstanceState through
                    // GetInstanceStateFromCode.
                    broker.State = GetInstanceStateFromCode(dr["statuscode"].ToString().Trim());

                }
                else
                {
                    //关闭数据库
                    cn.Close();
                    return null;
                }

                //关闭数据库
                cn.Close();

            }
            catch (Exception ex)
            {
                // Any exception, including one from opening the connection, is sent to the debug
                // log with a "SendMailAdmin::" prefix and ends the call with null.
                UFIDA.U8.WorkFlow.Admin.Engine.EngineLogBook.OutputDebugStringSendMailAdmin("SendMailAdmin::"+ex.Message.ToString());
                return null;
            }
            return broker;

        }
    }

    /// <summary>
    /// 类名： InstanceBroker
    /// 功能： 流程实例的基本信息
    /// </summary>
    public class InstanceBroker
    {
        /// <summary>
        /// Plain holder filled by InstanceManager.GetInstance; all fields start at their defaults,
        /// so State starts as InstanceState's zero value and CreateDateTime as DateTime.MinValue.
        /// </summary>
        private DateTime mCreateDateTime;
        private string mID;
        private string mModelID;
        private string mModelName;
        private InstanceState mState;

        /// <summary>
        /// 获取或设置创建时间
        /// </summary>
        public DateTime CreateDateTime
        {
            get
            {
                return mCreateDateTime;
            }
            set
            {
                mCreateDateTime = value;
            }
        }

        /// <summary>
        /// 获取或设置实例ID
        /// </summary>
        public string ID
        {
            get
            {
                return mID;
            }
            set
            {
                mID = value;
            }
        }

        /// <summary>
        /// 获取或设置模型化ID
        /// </summary>
        public string ModelID
        {
            get
            {
                return mModelID;
            }
            set
            {
                mModelID = value;
            }
        }

        /// <summary>
        /// 获取或设置流程名称
        /// </summary>
        public string ModelName
        {
            get
            {
                return mModelName;
            }
            set
            {
                mModelName = value;
            }
        }

        /// <summary>
        /// 获取或设置实例状态
        /// </summary>
        public InstanceState State
        {
            get
            {
                return mState;
            }
            set
            {
                mState = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public InstanceBroker()
        {
        }
    }

}
#endregion
