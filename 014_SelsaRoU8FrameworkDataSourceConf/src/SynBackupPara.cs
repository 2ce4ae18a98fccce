/*
 * Holds a profile's server, login, password and data-source code, set through write-only
 * properties, for ThreadRestartService to use. That method builds a SQL connection string from
 * them, hands it to the host's backup service under the profile's code, and then asks the
 * data-source BO to restart the service. Any exception is shown in a message box rather than
 * rethrown, so the calling thread never sees it.
 */
using System;
using System.Data.SqlClient;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
    /// <summary>
    /// Carries a saved profile's sign-in to a worker thread, which hands it to the backup service and then restarts
    /// the application server.
    /// </summary>
    public class SynBackupPara
    {
        private string m_DBServerName;
        private string m_Password;
        private string m_User;
        private string m_DSName;

        public string DBServerName { set { this.m_DBServerName = value; } }
        public string Password { set { this.m_Password = value; } }
        public string User { set { this.m_User = value; } }
        public string DSName { set { this.m_DSName = value; } }

        internal void ThreadRestartService()
        {
            try
            {
                // Only the server, user and password are set and no database is named, so the
                // connection opens the login's default database.
                SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
                b.DataSource = m_DBServerName;
                b.UserID = m_User;
                b.Password = m_Password;
                AppServerHost.AppServer.SetDataSource("Backup", m_DSName, b.ConnectionString);
                Common.CallDataSourceBO().RestartService();
            }
            catch (Exception ex)
            {
                CustomMsgBox.ShowMsg(ex.Message);
            }
        }
    }
}
