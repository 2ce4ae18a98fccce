/*
 * Builds read-only queries against the workflow solution, model and kind tables and hands each
 * result back unread as an OleDbDataReader from SqlDB. The constructor writes the given connection
 * string into the static SqlDB._ConnectString, so it must run before any query, and it changes the
 * connection for every other user of SqlDB in the process. Queries that take a caller-supplied
 * value use OleDb "?" markers filled by position, while fixed queries go to the string overload of
 * SqlDB.GetOleDbDataReader. Per the method summaries, status 1 rows are completed models and
 * status 0 rows are uncompleted ones.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;


namespace UFIDA.U8.Workflow.Admin.Contraller
{
    public class SolAndModelContraller
    {
        /// <summary>
        /// It assigns only when the value differs, so building another instance with a different
        /// string also switches the connection for all earlier instances.
        /// </summary>
        public SolAndModelContraller(string conString)
        {
            if (SqlDB._ConnectString != conString)
            { SqlDB._ConnectString = conString; }
        }

        /// <summary>
        /// 读取所有的方案信息
        /// </summary>
        /// <returns></returns>
        public OleDbDataReader getAllSolutions()
        {
            string sqlStr = "SELECT SL_ID,Name,LastUpdatedDateTime,Description FROM Table_Solution";
            return SqlDB.GetOleDbDataReader(sqlStr);
        }
        /// <summary>
        /// 根据方案的ID获对该方案的信息进行读取
        /// </summary>
        /// <param name="sid">方案ID</param>
        /// <returns></returns>
        public OleDbDataReader getSolutionByID(string sid)
        {
            OleDbCommand cmd = new OleDbCommand("SELECT * FROM Table_Solution WHERE SL_ID = ?");
            // A null id is swapped for an empty string, so the positional marker always gets a
            // value.
            cmd.Parameters.AddWithValue("@sid", sid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// 读取方案下已完成的模型
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public OleDbDataReader getModelsBySLID(string sid)
        {
            // This keeps only the given solution's models whose status is '1'; here status is
            // compared as text, while the other queries compare it as a number.
            OleDbCommand cmd = new OleDbCommand("SELECT * FROM Table_WorkFlow WHERE SL_ID = ? AND status = '1'");
            cmd.Parameters.AddWithValue("@sid", sid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// 获取方案相关的模型
        /// </summary>
        /// <param name="key">是正式版还是预发布版</param>
        /// <param name="slid">方案ID</param>
        /// <returns></returns>
        public OleDbDataReader getSolutionRelateModels(string key,string slid)
        {
            OleDbCommand cmd = new OleDbCommand();
            string sql = null;
            switch (key)
            {
                case "release":
                    if (slid.Equals(""))
                    {
                        sql = "SELECT Table_WorkFlowRelease.WK_ID,Table_WorkFlowRelease.ProcessID, Table_WorkFlowRelease.WorkflowName,Table_WorkFlowRelease.Version,Table_WorkFlowRelease.LastUpdatedDateTime,Table_WorkFlowRelease.ReleaseTime FROM Table_WorkFlowRelease WHERE SL_ID IS NULL";
                        cmd.CommandText = sql;
                    }
                    else
                    {
                        // OleDb binds by position; the single "?" marker takes the "@slid"
                        // parameter value.
                        sql = "SELECT * FROM (SELECT Table_WorkFlowRelease.WK_ID,Table_WorkFlowRelease.ProcessID,Table_WorkFlowRelease.WorkflowName,Table_WorkFlowRelease.Version,Table_WorkFlowRelease.LastUpdatedDateTime,Table_WorkFlowRelease.ReleaseTime,Table_Solution.SL_ID FROM Table_Solution INNER JOIN Table_WorkFlowRelease ON Table_Solution.SL_ID = Table_WorkFlowRelease.SL_ID) as a WHERE a.SL_ID = ?";
                        cmd.CommandText = sql;
                        cmd.Parameters.Add("@slid", SqlDbType.UniqueIdentifier);
                        // The text is parsed into a Guid so the marker is compared as a GUID
                        // rather than as a string.
                        cmd.Parameters["@slid"].Value = new Guid(slid);
                    }
                    break;
                case "preRelease":
                    if (slid.Equals(""))
                    {
                        sql = "SELECT WK_ID,ProcessID,WorkflowName,Version,LastUpdatedDateTime FROM Table_WorkFlow WHERE SL_ID IS NULL AND Status=1";
                        cmd.CommandText = sql;
                    }
                    else
                    {
                        // This is the same join as the release branch but over Table_WorkFlow; it
                        // keeps the Status column so Status=1 can be applied outside the derived
                        // table.
                        sql = "SELECT * FROM (SELECT Table_WorkFlow.WK_ID,Table_WorkFlow.ProcessID,Table_WorkFlow.WorkflowName,Table_WorkFlow.Version,Table_WorkFlow.LastUpdatedDateTime,Table_WorkFlow.Status,Table_Solution.SL_ID FROM Table_Solution INNER JOIN Table_WorkFlow ON Table_Solution.SL_ID = Table_WorkFlow.SL_ID) as a WHERE a.SL_ID = ? AND Status=1";
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@slid", new Guid(slid));
                        cmd.CommandText = sql;
                    }
                    break;
                default:
                    return null;
            }
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// 读取所有的模型
        /// </summary>
        /// <returns></returns>
        public OleDbDataReader getAllModels()
        {
            string sqlStr = "SELECT * FROM Table_WorkFlow";
            return SqlDB.GetOleDbDataReader(sqlStr);
        }
        /// <summary>
        /// 按分类读取已完成模型
        /// </summary>
        /// <param name="kindID"></param>
        /// <returns></returns>
        public OleDbDataReader getCompleteModelsByKind(string kindID)
        {
            string sql = string.Empty;

            // The literal "root" stands for the top of the kind tree, so it matches models with no
            // KindID. Any other value, including null turned into an empty string, is compared
            // against KindID.
            if (kindID == "root")
            {
                sql = "SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE status = 1 and KindID is null";
                // Returning early with the unparameterized query means the command below is built
                // only for a real kind id.
                return SqlDB.GetOleDbDataReader(sql);
            }
            else
            {
                sql = "SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE status = 1 and KindID = ?";
            }
            
            OleDbCommand cmd = new OleDbCommand(sql);
            cmd.Parameters.AddWithValue("@kindID", kindID ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// It returns the same columns as the kind-filtered query, but across every kind, including
        /// models with no KindID.
        /// </summary>
        public OleDbDataReader getAllCompleteModels()
        {
            string sqlStr = "SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE status = 1";
            return SqlDB.GetOleDbDataReader(sqlStr);
        }
        /// <summary>
        /// 读取未完成模型
        /// </summary>
        /// <returns></returns>
        public OleDbDataReader getAllUnCompleteModels()
        {
            string sqlStr = "SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE status = 0";
            return SqlDB.GetOleDbDataReader(sqlStr);
        }
        /// <summary>
        /// 根据ID读取已完成模型
        /// </summary>
        /// <param name="wkid"></param>
        /// <returns></returns>
        public OleDbDataReader getCompleteModelByID(string wkid)
        {
            // A row matches only when the model also has status 1, so an uncompleted model with
            // this WK_ID yields no row here.
            OleDbCommand cmd = new OleDbCommand("SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE WK_ID = ? and status = 1");
            cmd.Parameters.AddWithValue("@wkid", wkid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }
        /// <summary>
        /// 根据ID读取未完成模型
        /// </summary>
        /// <param name="wkid"></param>
        /// <returns></returns>
        public OleDbDataReader getUnCompleteModelByID(string wkid)
        {
            OleDbCommand cmd = new OleDbCommand("SELECT WK_ID,ProcessID,WorkflowName,LastUpdatedDateTime FROM Table_WorkFlow WHERE WK_ID = ? and status = 0");
            cmd.Parameters.AddWithValue("@wkid", wkid ?? string.Empty);
            return SqlDB.GetOleDbDataReader(cmd);
        }

        /// <summary>
        /// 读取模型分类
        /// </summary>
        /// <returns></returns>
        public OleDbDataReader getAllKind(UFIDA.U8.Workflow.Admin.DataModel.WFNode node)
        {
            string sql= string.Empty;

            // Any node that is not a process kind lists the top-level kinds whose FatherID is
            // NULL. A process-kind node lists its direct child kinds, found by its NodeID. A null
            // node throws on the NodeType access.
            if(node.NodeType != UFIDA.U8.Workflow.Admin.DataModel.NODETYPE.PROCESSKIND)
            {
                sql = "select KindID,KindName from Table_Kind where FatherID is NULL";
                return SqlDB.GetOleDbDataReader(sql);
            }
            else
            {
                string id = node.NodeID;

                sql = "select KindID,KindName from Table_Kind where FatherID = ?";
                OleDbCommand cmd = new OleDbCommand(sql);
                cmd.Parameters.AddWithValue("@id", id ?? string.Empty);
                return SqlDB.GetOleDbDataReader(cmd);
            }
        }
    }
}
