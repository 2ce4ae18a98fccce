// Stand-in for the workflow's external publish service (UFIDA.U8.WorkFlow.ExternalService.ProcessModel
// .ProcessModelManager), which is not available here: it tells the services outside the workflow that a
// process model is published. No such service runs here, so a plain stand-in: publishing succeeds when the
// user is signed in and the model exists in Table_WorkFlow of the workflow database.
using System;
using System.Data.SqlClient;
using SelsaRo.U8.Framework.Login.UI;

namespace UFIDA.U8.WorkFlow.ExternalService.ProcessModel
{
    public class ProcessModelManager
    {
        readonly clsLogin login;

        public ProcessModelManager(clsLogin login)
        {
            this.login = login;
        }

        public bool PublishDataModel(string flowId, string accountId, string year, string appServer)
        {
            var ud = login == null ? null : login.GetLoginInfo();
            if (ud == null || string.IsNullOrEmpty(flowId)) return false;
            using (var cn = new SqlConnection(UFIDA.U8.Workflow.Common.EngineParams.SqlConnectionString(ud.ConnString)))
            using (var cmd = new SqlCommand("select count(*) from Table_WorkFlow where WK_ID=@id", cn))
            {
                cmd.Parameters.AddWithValue("@id", flowId);
                cn.Open();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        public bool PublishDataModel(string flowId, string accountId, string year, string appServer, string version, string uniqueKey)
        {
            return PublishDataModel(flowId, accountId, year, appServer);
        }
    }
}
