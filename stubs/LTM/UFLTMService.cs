// Stand-in for the framework's long-transaction manager (UFIDA.U8.Framework.LTM.Service.UFLTMService) and its
// COM class (Interop.UFLTMService.clsServiceClass), which are not available here. The real service lets code
// join the caller's open database transaction; no caller here opens one, so a plain stand-in: the service is
// Close until Open is called, and the COM class runs a statement on its own on the database named by the
// program's appSettings key "LTMConnectionString".
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace UFIDA.U8.Framework.LTM.Service
{
    public enum CONNECTIONSTATE { Close = 0, Open = 1 }

    public class UFLTMService
    {
        SqlConnection connection;
        SqlTransaction transaction;

        public CONNECTIONSTATE State { get { return connection == null ? CONNECTIONSTATE.Close : CONNECTIONSTATE.Open; } }

        /// <summary>Opens a connection and a transaction that later requests share.</summary>
        public void Open(string connectionString)
        {
            connection = new SqlConnection(connectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public SqlConnection RequestConnection()
        {
            if (connection == null) throw new InvalidOperationException("The transaction service is not open.");
            return connection;
        }

        public SqlTransaction RequestTransaction()
        {
            if (transaction == null) throw new InvalidOperationException("The transaction service is not open.");
            return transaction;
        }
    }
}

namespace Interop.UFLTMService
{
    public class clsServiceClass
    {
        /// <summary>Runs a statement on the database of the LTMConnectionString setting.</summary>
        public void Execute(string sql)
        {
            string cs = ConfigurationManager.AppSettings["LTMConnectionString"];
            if (string.IsNullOrEmpty(cs)) throw new InvalidOperationException("No LTMConnectionString setting.");
            using (var cn = new SqlConnection(cs))
            {
                cn.Open();
                new SqlCommand(sql, cn).ExecuteNonQuery();
            }
        }
    }
}
