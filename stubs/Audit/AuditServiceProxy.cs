// Stand-in for the approval service's proxy (UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy), which the workflow
// admin loads by name to abort a process instance. There is no approval service here: a plain stand-in finds the
// signed-in user of the call's token and marks the instance terminated (WF_ActiveFlow.FlagCode 2) in that
// user's workflow database.
using System;
using System.Data.Common;
using System.Data.SqlClient;
using SelsaRo.U8.Framework.Login.UI;
using SelsaRo.U8.Framework.LoginContext;

namespace UFIDA.U8.Audit.ServiceProxy
{
    public class AuditServiceProxy
    {
        /// <summary>Aborts the instance; false when it is not there. Throws when the caller is not signed in.</summary>
        public bool AbortProcess(string piid, CalledContext context)
        {
            UserData ud = context == null ? null : new clsLogin().GetLoginInfo(context.token);
            if (ud == null) throw new UnauthorizedAccessException("Not signed in.");
            var b = new DbConnectionStringBuilder();
            b.ConnectionString = ud.ConnString;
            b.Remove("provider");
            using (var cn = new SqlConnection(b.ConnectionString))
            using (var cmd = new SqlCommand("update WF_ActiveFlow set FlagCode=2 where PIID=@piid", cn))
            {
                cmd.Parameters.AddWithValue("@piid", piid ?? "");
                cn.Open();
                return cmd.ExecuteNonQuery() > 0;
            }
        }
    }
}
