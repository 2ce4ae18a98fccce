using System.Data.OleDb;
using UFIDA.U8.Workflow.Admin.DataModel;

namespace UFIDA.U8.Workflow.Admin.Contraller
{
    /// <summary>
    /// Reads the model tree's levels (accounts, kinds, released models) through SqlDB's OLE DB
    /// connection.
    /// </summary>
    public class ProcessMgrAgent
    {
        /// <summary>
        /// The accounts of the system database that conString names.
        /// </summary>
        public OleDbDataReader getAllAccount(string conString)
        {
            OleDbConnection cn = new OleDbConnection(conString);
            cn.Open();
            return new OleDbCommand("select cAcc_Id, cAcc_Name from UA_Account order by cAcc_Id", cn).ExecuteReader(System.Data.CommandBehavior.CloseConnection);
        }

        public OleDbDataReader getAllKind(WFNode node)
        {
            return new SolAndModelContraller(SqlDB._ConnectString).getAllKind(node);
        }

        /// <summary>
        /// The released models of an account under a kind (the top level for any other node).
        /// </summary>
        public OleDbDataReader getRelateReleaseModels(string accid, WFNode node)
        {
            OleDbCommand cmd;
            if (node != null && node.NodeType == NODETYPE.PROCESSKIND)
            {
                cmd = new OleDbCommand("select WK_ID, WorkflowName from Table_WorkFlowRelease where cAcc_Id = ? and KindID = ?");
                cmd.Parameters.AddWithValue("@accid", accid ?? "");
                cmd.Parameters.AddWithValue("@kind", node.NodeID);
            }
            else
            {
                cmd = new OleDbCommand("select WK_ID, WorkflowName from Table_WorkFlowRelease where cAcc_Id = ? and KindID is null");
                cmd.Parameters.AddWithValue("@accid", accid ?? "");
            }
            return SqlDB.GetOleDbDataReader(cmd);
        }
    }
}
