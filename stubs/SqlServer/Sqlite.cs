// SQL Server stand-in: a thin wrapper over Debian's libsqlite3, the storage behind each database of the stand-in.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SqlServerStandIn
{
    internal static class Native
    {
        const string L = "sqlite3";
        public const int ROW = 100, DONE = 101;
        public const int INTEGER = 1, FLOAT = 2, TEXT = 3, BLOB = 4, NULL = 5;
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void Fn(IntPtr ctx, int argc, IntPtr argv);

        [DllImport(L)] public static extern int sqlite3_open_v2(byte[] file, out IntPtr db, int flags, IntPtr vfs);
        [DllImport(L)] public static extern int sqlite3_close_v2(IntPtr db);
        [DllImport(L)] public static extern int sqlite3_busy_timeout(IntPtr db, int ms);
        [DllImport(L)] public static extern int sqlite3_prepare_v2(IntPtr db, IntPtr sql, int n, out IntPtr stmt, out IntPtr tail);
        [DllImport(L)] public static extern int sqlite3_step(IntPtr stmt);
        [DllImport(L)] public static extern int sqlite3_finalize(IntPtr stmt);
        [DllImport(L)] public static extern int sqlite3_column_count(IntPtr stmt);
        [DllImport(L)] public static extern IntPtr sqlite3_column_name16(IntPtr stmt, int i);
        [DllImport(L)] public static extern IntPtr sqlite3_column_decltype16(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_column_type(IntPtr stmt, int i);
        [DllImport(L)] public static extern long sqlite3_column_int64(IntPtr stmt, int i);
        [DllImport(L)] public static extern double sqlite3_column_double(IntPtr stmt, int i);
        [DllImport(L)] public static extern IntPtr sqlite3_column_text16(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_column_bytes16(IntPtr stmt, int i);
        [DllImport(L)] public static extern IntPtr sqlite3_column_blob(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_column_bytes(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_bind_parameter_count(IntPtr stmt);
        [DllImport(L)] public static extern IntPtr sqlite3_bind_parameter_name(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_bind_int64(IntPtr stmt, int i, long v);
        [DllImport(L)] public static extern int sqlite3_bind_double(IntPtr stmt, int i, double v);
        [DllImport(L, CharSet = CharSet.Unicode)] public static extern int sqlite3_bind_text16(IntPtr stmt, int i, string v, int n, IntPtr free);
        [DllImport(L)] public static extern int sqlite3_bind_blob(IntPtr stmt, int i, byte[] v, int n, IntPtr free);
        [DllImport(L)] public static extern int sqlite3_bind_null(IntPtr stmt, int i);
        [DllImport(L)] public static extern int sqlite3_total_changes(IntPtr db);
        [DllImport(L)] public static extern long sqlite3_last_insert_rowid(IntPtr db);
        [DllImport(L)] public static extern IntPtr sqlite3_errmsg16(IntPtr db);
        [DllImport(L)] public static extern int sqlite3_stmt_readonly(IntPtr stmt);
        [DllImport(L)] public static extern int sqlite3_get_autocommit(IntPtr db);
        [DllImport(L)] public static extern int sqlite3_create_function_v2(IntPtr db, byte[] name, int nArg, int enc, IntPtr app, Fn func, Fn step, Fn final, IntPtr destroy);
        [DllImport(L)] public static extern int sqlite3_value_type(IntPtr v);
        [DllImport(L)] public static extern long sqlite3_value_int64(IntPtr v);
        [DllImport(L)] public static extern double sqlite3_value_double(IntPtr v);
        [DllImport(L)] public static extern IntPtr sqlite3_value_text16(IntPtr v);
        [DllImport(L)] public static extern int sqlite3_value_bytes16(IntPtr v);
        [DllImport(L)] public static extern void sqlite3_result_int64(IntPtr ctx, long v);
        [DllImport(L)] public static extern void sqlite3_result_double(IntPtr ctx, double v);
        [DllImport(L)] public static extern void sqlite3_result_null(IntPtr ctx);
        [DllImport(L, CharSet = CharSet.Unicode)] public static extern void sqlite3_result_text16(IntPtr ctx, string v, int n, IntPtr free);
        [DllImport(L)] public static extern void sqlite3_result_blob(IntPtr ctx, byte[] v, int n, IntPtr free);
    }

    /// <summary>An error reported by SQLite or by the stand-in, carried to the client as a TDS ERROR token.</summary>
    internal class SqlError : Exception
    {
        public int Number; public byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }

    /// <summary>One result of a statement: column names and declared types, rows, and the rows changed.</summary>
    internal class Result
    {
        public string[] Names; public string[] DeclTypes; public List<object[]> Rows = new List<object[]>();
        public int Changes; public bool IsQuery;
    }

    internal class Sqlite : IDisposable
    {
        static readonly IntPtr Transient = new IntPtr(-1);
        public IntPtr Db;

        public Sqlite(string file)
        {
            // SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE | SQLITE_OPEN_FULLMUTEX
            int rc = Native.sqlite3_open_v2(Encoding.UTF8.GetBytes(file + "\0"), out Db, 0x2 | 0x4 | 0x10000, IntPtr.Zero);
            if (rc != 0) throw new SqlError(4060, "Cannot open database file " + file);
            // A locked database is waited on for 15 seconds, then fails with SQLite's "database is
            // locked" message, which Translate turns into 50000; SQL Server's default lock timeout
            // waits without limit and reports a timeout as 1222.
            Native.sqlite3_busy_timeout(Db, 15000);
            Functions.Register(Db);
        }

        public void Dispose() { if (Db != IntPtr.Zero) Native.sqlite3_close_v2(Db); Db = IntPtr.Zero; }

        public string Error() => Marshal.PtrToStringUni(Native.sqlite3_errmsg16(Db));
        public bool InTransaction => Native.sqlite3_get_autocommit(Db) == 0;
        public long LastRowId => Native.sqlite3_last_insert_rowid(Db);

        /// <summary>Runs every statement of sql (SQLite syntax); parameters are looked up by name (with its @).</summary>
        public List<Result> Execute(string sql, Func<string, object> param)
        {
            var results = new List<Result>();
            byte[] bytes = Encoding.UTF8.GetBytes(sql + "\0");
            var h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                IntPtr p = h.AddrOfPinnedObject(), end = p + bytes.Length - 1;
                while (p.ToInt64() < end.ToInt64())
                {
                    IntPtr stmt, tail;
                    if (Native.sqlite3_prepare_v2(Db, p, (int)(end.ToInt64() - p.ToInt64()), out stmt, out tail) != 0)
                        throw Translate(Error());
                    p = tail;
                    if (stmt == IntPtr.Zero) continue;
                    try { results.Add(Step(stmt, param)); }
                    finally { Native.sqlite3_finalize(stmt); }
                }
            }
            finally { h.Free(); }
            return results;
        }

        Result Step(IntPtr stmt, Func<string, object> param)
        {
            int np = Native.sqlite3_bind_parameter_count(stmt);
            for (int i = 1; i <= np; i++)
            {
                string name = Marshal.PtrToStringAnsi(Native.sqlite3_bind_parameter_name(stmt, i));
                object v = param == null ? null : param(name);
                if (v == null) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                Bind(stmt, i, v);
            }
            var r = new Result();
            int n = Native.sqlite3_column_count(stmt);
            r.IsQuery = n > 0;
            if (n > 0)
            {
                r.Names = new string[n]; r.DeclTypes = new string[n];
                for (int i = 0; i < n; i++)
                {
                    r.Names[i] = Marshal.PtrToStringUni(Native.sqlite3_column_name16(stmt, i));
                    IntPtr d = Native.sqlite3_column_decltype16(stmt, i);
                    r.DeclTypes[i] = d == IntPtr.Zero ? null : Marshal.PtrToStringUni(d);
                }
            }
            int rc, before = Native.sqlite3_total_changes(Db);
            while ((rc = Native.sqlite3_step(stmt)) == Native.ROW)
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = Column(stmt, i);
                r.Rows.Add(row);
            }
            if (rc != Native.DONE) throw Translate(Error());
            if (Native.sqlite3_stmt_readonly(stmt) == 0) r.Changes = Native.sqlite3_total_changes(Db) - before;
            return r;
        }

        /// <summary>
        /// Values come back only as long, double, string, byte[] or DBNull, whatever the declared
        /// column type, where SQL Server returns int, decimal, DateTime, Guid and the other typed
        /// values.
        /// </summary>
        static object Column(IntPtr stmt, int i)
        {
            switch (Native.sqlite3_column_type(stmt, i))
            {
                case Native.INTEGER: return Native.sqlite3_column_int64(stmt, i);
                case Native.FLOAT: return Native.sqlite3_column_double(stmt, i);
                case Native.TEXT:
                    return Marshal.PtrToStringUni(Native.sqlite3_column_text16(stmt, i), Native.sqlite3_column_bytes16(stmt, i) / 2);
                case Native.BLOB:
                    int len = Native.sqlite3_column_bytes(stmt, i);
                    var b = new byte[len];
                    if (len > 0) Marshal.Copy(Native.sqlite3_column_blob(stmt, i), b, 0, len);
                    return b;
                default: return DBNull.Value;
            }
        }

        static void Bind(IntPtr stmt, int i, object v)
        {
            switch (v)
            {
                case DBNull _: Native.sqlite3_bind_null(stmt, i); break;
                case bool b: Native.sqlite3_bind_int64(stmt, i, b ? 1 : 0); break;
                case byte _: case short _: case int _: case long _:
                    Native.sqlite3_bind_int64(stmt, i, Convert.ToInt64(v)); break;
                case float _: case double _: Native.sqlite3_bind_double(stmt, i, Convert.ToDouble(v)); break;
                // decimal is stored as double, so digits past about 15 significant ones are lost,
                // unlike SQL Server's exact decimal.
                case decimal d: Native.sqlite3_bind_double(stmt, i, (double)d); break;
                // Dates and Guids are stored as text, so they read back as strings rather than as
                // DateTime or Guid.
                case DateTime t: Native.sqlite3_bind_text16(stmt, i, Functions.FormatDate(t), -1, Transient); break;
                case Guid g: Native.sqlite3_bind_text16(stmt, i, g.ToString().ToUpperInvariant(), -1, Transient); break;
                case byte[] bytes: Native.sqlite3_bind_blob(stmt, i, bytes, bytes.Length, Transient); break;
                default: Native.sqlite3_bind_text16(stmt, i, v.ToString(), -1, Transient); break;
            }
        }

        /// <summary>Gives SQLite's messages the numbers SQL Server uses for the same faults.</summary>
        public static SqlError Translate(string msg)
        {
            if (msg.StartsWith("no such table: ")) return new SqlError(208, "Invalid object name '" + msg.Substring(15) + "'.");
            if (msg.StartsWith("no such column: ")) return new SqlError(207, "Invalid column name '" + msg.Substring(16) + "'.");
            // Every unique violation gets 2627, including those SQL Server reports as 2601 for a
            // unique index.
            if (msg.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. " + msg, 14);
            if (msg.StartsWith("NOT NULL constraint failed")) return new SqlError(515, "Cannot insert the value NULL into column. " + msg);
            if (msg.Contains("already exists")) return new SqlError(2714, "There is already an object named in the database. " + msg);
            if (msg.Contains("syntax error") || msg.Contains("incomplete input")) return new SqlError(102, "Incorrect syntax: " + msg, 15);
            if (msg.StartsWith("no such function: ")) return new SqlError(195, "'" + msg.Substring(18) + "' is not a recognized built-in function name.", 15);
            // Any message not matched above, such as a locked database, becomes 50000, the number
            // SQL Server gives errors raised by user code.
            return new SqlError(50000, msg);
        }
    }
}
