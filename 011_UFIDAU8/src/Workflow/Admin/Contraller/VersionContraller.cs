/*
 * Handles workflow model versions: it switches a model's version through the VersionExchange
 * stored procedure over SqlClient, and reads the current release, the release history, or both
 * through OleDb readers from SqlDB. Like the solution controller, its constructor overwrites the
 * static SqlDB._ConnectString, so the last constructed controller decides the connection used by
 * all of them. Lookups bind WK_ID to positional "?" markers, with null replaced by an empty
 * string.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;

namespace UFIDA.U8.Workflow.Admin.Contraller
{
    public class VersionContraller
    {
        public VersionContraller(string con)
        {
             if(SqlDB._ConnectString != con)
            { SqlDB._ConnectString = con; }           
        }
        /// <summary>
        /// 更改小版本，管理员修改模型以后调用
        /// </summary>
        /// <param name="processModelId"></param>
        /// <returns></returns>
        public bool UpdateSmallVersion(string processModelId)
        {
            return true;
        }
        /// <summary>
        /// 关闭\开启/发布模型
        /// </summary>
        /// <param name="processModelId"></param>
        /// <returns></returns>
        public bool UpdateBigVersion(string processModelId)
        {
            return true;
        }
        /// <summary>
        /// 切换模型版本
        /// </summary>
        /// <param name="oldProcessModelId"></param>
        /// <param name="oldVersion"></param>
        /// <returns></returns>
        public bool ExchangeVersion(string oldProcessModelId, string oldVersion)
        {
            // This either returns true or throws. A malformed id (Guid constructor) or a
            // non-numeric or out-of-range version (int.Parse) throws before the procedure is
            // called, and a SqlException from the call is rethrown, so false is never returned.
            try
            {
                SqlCommand cmd = new SqlCommand("VersionExchange");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.UniqueIdentifier));
                cmd.Parameters.Add(new SqlParameter("@oldVer", SqlDbType.Int));
                // Values are set by parameter name after both parameters are added; SqlClient
                // binds stored procedure parameters by name, unlike the OleDb queries below.
                cmd.Parameters["@id"].Value = new Guid(oldProcessModelId);
                cmd.Parameters["@oldVer"].Value = int.Parse(oldVersion);
                SqlDB.ExecNonQuery(cmd);
                return true;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 返回目前的正式版的模型
        /// </summary>
        /// <param name="wkid"></param>
        /// <returns></returns>
        public OleDbDataReader getCurrentVersionModelById(string wkid)
        {
            OleDbCommand cmd = new OleDbCommand("select * from Table_WorkFlowRelease where WK_ID = ?");
            cmd.Parameters.AddWithValue("@wkid", wkid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// 返回历史版本
        /// </summary>
        public OleDbDataReader getHistoryVersionsById(string wkid)
        {

            // Rows are ordered newest first, so the first row is the highest archived Version.
            OleDbCommand cmd = new OleDbCommand("select WK_ID,ProcessID,WorkflowName,Version,LastUpdatedDateTime,ReleaseTime from Table_WorkFlowReleaseHistory where WK_ID = ? order by Version desc");
            cmd.Parameters.AddWithValue("@wkid", wkid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);

        }
        /// <summary>
        /// 返回所有版本
        /// </summary>
        /// <param name="wkid"></param>
        /// <returns></returns>
        public OleDbDataReader getAllVersionsById(string wkid)
        {
            // Union all joins current and archived rows, and the order by sorts the combined set;
            // for a release at Version 3 with history 2 and 1, rows come back 3, 2, 1.
            string sqlStr = "select WK_ID,ProcessID,WorkflowName,Version,LastUpdatedDateTime,ReleaseTime from Table_WorkFlowRelease " +
            "where WK_ID = ? union all " +
            "select WK_ID,ProcessID,WorkflowName,Version,LastUpdatedDateTime,ReleaseTime from Table_WorkFlowReleaseHistory " +
            "where WK_ID = ? order by Version desc";
            OleDbCommand cmd = new OleDbCommand(sqlStr);
            // Each "?" needs its own parameter because OleDb binds by position; the same id fills
            // both, first for the release table and then for the history table.
            cmd.Parameters.AddWithValue("@wkid1", wkid ?? string.Empty);
            cmd.Parameters.AddWithValue("@wkid2", wkid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
    }
}
