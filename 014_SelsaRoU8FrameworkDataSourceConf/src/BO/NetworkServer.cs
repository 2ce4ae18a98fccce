using System;
using System.Data;
using System.Data.SqlClient;

namespace SelsaRo.U8.Framework.DataSourceConfig.BO
{
    /// <summary>
    /// Talks to the database server of a profile.
    /// </summary>
    public class NetworkServer
    {
        /// <summary>The SqlClient connection string of a profile.</summary>
        internal static string ConnectionString(DataSourceInfo info)
        {
            SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
            b.DataSource = info.ServerName;
            b.InitialCatalog = string.IsNullOrEmpty(info.DataBaseName) ? "master" : info.DataBaseName;
            b.IntegratedSecurity = info.UseTrusted;
            if (!info.UseTrusted)
            {
                b.UserID = info.UserName ?? "";
                b.Password = info.Password ?? "";
            }
            b.ConnectTimeout = info.ConnectTimeout;
            return b.ConnectionString;
        }

        /// <summary>Opens and closes a connection with the profile; throws when it cannot connect.</summary>
        public static void testConnString(DataSourceInfo info)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString(info)))
                conn.Open();
        }

        /// <summary>Changes the SQL login's password on the server, signing in with the old one.</summary>
        public void SetPassWord(string server, string oldPassword, string newPassword, string user)
        {
            SqlConnectionStringBuilder b = new SqlConnectionStringBuilder();
            b.DataSource = server;
            b.InitialCatalog = "master";
            b.UserID = user;
            b.Password = oldPassword;
            using (SqlConnection conn = new SqlConnection(b.ConnectionString))
            using (SqlCommand cmd = new SqlCommand("EXEC sp_password @old, @new, @loginame", conn))
            {
                cmd.Parameters.Add("@old", SqlDbType.NVarChar, 128).Value = oldPassword;
                cmd.Parameters.Add("@new", SqlDbType.NVarChar, 128).Value = newPassword;
                cmd.Parameters.Add("@loginame", SqlDbType.NVarChar, 128).Value = user;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
