// Stand-in for System.Data.OleDb.OleDbConnection (Mono has no OLE DB; its System.Data.OleDb throws).
// A Jet 4.0 connection string (Provider=Microsoft.Jet.OLEDB.4.0;Data Source=x.mdb) opens the .mdb
// path as a SQLite file through System.Data.SQLite; Provider=SQLOLEDB hands the rest of the string
// on to System.Data.SqlClient.
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection
    {
        private string connectionString;
        internal DbConnection Inner;
        internal bool IsJet;

        public OleDbConnection() { }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                var b = new DbConnectionStringBuilder { ConnectionString = value };
                string provider = b.TryGetValue("Provider", out object p) ? p.ToString() : "";
                b.Remove("Provider");
                IsJet = provider.StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase);
                if (IsJet)
                {
                    // The code writes Windows paths; the native library needs '/' here.
                    string path = b["Data Source"].ToString().Replace('\\', Path.DirectorySeparatorChar);
                    Inner = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path, FailIfMissing = true }.ConnectionString);
                }
                else if (provider.Equals("SQLOLEDB", StringComparison.OrdinalIgnoreCase))
                    Inner = new SqlConnection(b.ConnectionString);
                else
                    throw new ArgumentException("The '" + provider + "' provider is not registered on the local machine.");
                connectionString = value;
            }
        }

        public override string Database => Inner?.Database ?? "";
        public override string DataSource => Inner?.DataSource ?? "";
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        // State is read from the inner connection each time, so there is nothing to refresh.
        public void ResetState() { }

        public override void Open()
        {
            try { Inner.Open(); }
            catch (DbException e) { throw new OleDbException(e.Message, e); }
        }

        public override void Close() => Inner?.Close();
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new OleDbCommand(null, this);
    }
}
