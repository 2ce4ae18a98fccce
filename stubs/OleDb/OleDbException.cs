// Stand-in for System.Data.OleDb.OleDbException: what the OleDb stand-in throws when the database
// under it (SQLite for Jet files, SqlClient for SQLOLEDB) reports an error.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message, Exception inner = null) : base(message, inner) { }
    }
}
