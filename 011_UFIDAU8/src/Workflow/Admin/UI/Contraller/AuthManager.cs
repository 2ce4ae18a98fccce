using System.Data.SqlClient;

namespace UFIDA.U8.Workflow.Admin.UI.Contraller
{
    /// <summary>
    /// The authorization step of a publish: a flow can be published when its model exists.
    /// </summary>
    public class AuthManager
    {
        public static bool PublishAuth(string flowID, string userID, string accountOleConString, string wfConString)
        {
            using (SqlConnection cn = new SqlConnection(wfConString))
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand("select count(*) from Table_WorkFlow where WK_ID = @WK_ID", cn);
                cmd.Parameters.AddWithValue("@WK_ID", flowID ?? "");
                return System.Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }
    }
}
