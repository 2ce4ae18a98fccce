// SQL Server stand-in (SQL Server is not available here): a small TDS server on 127.0.0.1 that keeps each database in a
// SQLite file of its data folder (master, UFSystem, UFDATA_<acc>_<year>). Logins are kept in master.
// Usage: mono SqlServerStandIn.exe <port> <data folder> [<folder whose */sql/UFSystem.sql and */sql/UFDATA.sql seed a new data folder>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace SqlServerStandIn
{
    internal class Server
    {
        public string DataDir, ServerName = "STANDIN";
        public bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";
        readonly object sync = new object();
        long tranIds;
        XmlDocument settings = new XmlDocument();

        static int Main(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine("usage: SqlServerStandIn.exe <port> <data folder> [<scripts root>]"); return 2; }
            var s = new Server { DataDir = Path.GetFullPath(args[1]) };
            string settingsFile = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_SETTINGS")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            s.settings.Load(settingsFile);
            s.ServerName = s.settings.DocumentElement.GetAttribute("serverName");
            Directory.CreateDirectory(s.DataDir);
            if (!File.Exists(Path.Combine(s.DataDir, "master.db"))) s.Initialize(args.Length > 2 ? args[2] : null);
            // Started for tests: ends when the shell that started it ends.
            string parent = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PARENT");
            if (!string.IsNullOrEmpty(parent))
                new Thread(() =>
                {
                    while (Directory.Exists("/proc/" + parent)) Thread.Sleep(2000);
                    try { Directory.Delete(s.DataDir, true); } catch (IOException) { }
                    Environment.Exit(0);
                }) { IsBackground = true }.Start();
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0] + ", data in " + s.DataDir);
            int spid = 50;
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                int id = Interlocked.Increment(ref spid);
                new Thread(() =>
                {
                    try { new Session(s, client.GetStream(), id).Run(); }
                    catch (Exception e) { Console.Error.WriteLine("[" + id + "] " + e); }
                    finally { client.Close(); }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>A new data folder: master with the logins, UFSystem, one database per account, each schema script run into them,
        /// and the accounts of the settings entered in UFSystem.</summary>
        void Initialize(string scriptsRoot)
        {
            using (var m = Create("master"))
            {
                m.Execute("CREATE TABLE logins (name TEXT PRIMARY KEY COLLATE NOCASE, password TEXT, default_db TEXT)", null);
                foreach (XmlElement l in settings.SelectNodes("/standin/login"))
                {
                    var v = new Dictionary<string, object> { { "@n", l.GetAttribute("name") }, { "@p", l.GetAttribute("password") }, { "@d", l.GetAttribute("database") } };
                    m.Execute("INSERT INTO logins (name, password, default_db) VALUES (@n, @p, @d)", n => v[n]);
                }
            }
            Create("UFSystem").Dispose();
            var accounts = settings.SelectNodes("/standin/account").Cast<XmlElement>().ToList();
            foreach (var a in accounts) Create("UFDATA_" + a.GetAttribute("id") + "_" + a.GetAttribute("year")).Dispose();
            if (scriptsRoot != null)
            {
                // <part folder>/sql/UFSystem.sql and <part folder>/sql/UFDATA.sql, in the order of the part folders, then
                // those of the stand-ins (stubs/<name>/sql, e.g. the MOM catalog).
                string stubs = Path.Combine(scriptsRoot, "stubs");
                var parts = Directory.GetDirectories(scriptsRoot).Concat(Directory.Exists(stubs) ? Directory.GetDirectories(stubs) : new string[0]).OrderBy(x => x, StringComparer.Ordinal).ToList();
                foreach (string f in parts.Select(d => Path.Combine(d, "sql", "UFSystem.sql")).Where(File.Exists))
                    RunScript("UFSystem", f);
                foreach (string f in parts.Select(d => Path.Combine(d, "sql", "UFDATA.sql")).Where(File.Exists))
                    foreach (var a in accounts) RunScript("UFDATA_" + a.GetAttribute("id") + "_" + a.GetAttribute("year"), f);
            }
            // The accounts of the settings, in the system tables the scripts created (a table a script left out is skipped).
            using (var u = Connect("UFSystem"))
                foreach (var a in accounts)
                {
                    var v = new Dictionary<string, object> { { "@id", a.GetAttribute("id") }, { "@name", a.GetAttribute("name") }, { "@year", int.Parse(a.GetAttribute("year")) },
                        { "@db", "UFDATA_" + a.GetAttribute("id") + "_" + a.GetAttribute("year") } };
                    Seed(u, "INSERT INTO ua_account (cAcc_Id, cAcc_Name, iYear) VALUES (@id, @name, @year)", v);
                    Seed(u, "INSERT INTO UA_AccountDatabase (cAcc_Id, cDatabase, iBeginYear, iEndYear) VALUES (@id, @db, @year, NULL)", v);
                    for (int p = 1; p <= 12; p++)
                    {
                        v["@p"] = p;
                        Seed(u, "INSERT INTO ua_period (cAcc_Id, iYear, iId, bIsDelete) VALUES (@id, @year, @p, 0)", v);
                    }
                }
        }

        static void Seed(Sqlite db, string sql, Dictionary<string, object> v)
        {
            try { db.Execute(sql, n => v[n]); }
            catch (SqlError e) { Console.Error.WriteLine("seed: " + e.Message); }
        }

        Sqlite Create(string name)
        {
            var db = new Sqlite(Path.Combine(DataDir, name + ".db"));
            db.Execute("PRAGMA journal_mode=WAL", null);
            return db;
        }

        /// <summary>Runs a T-SQL script (batches separated by GO lines) into a database through a session of the stand-in.</summary>
        void RunScript(string db, string file)
        {
            var session = new Session(this, Stream.Null, 1) { Login = "sa" };
            var text = File.ReadAllText(file);
            var batches = System.Text.RegularExpressions.Regex.Split(text, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (var e in session.RunScript(db, batches)) Console.Error.WriteLine(Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file))) + "/sql/" + Path.GetFileName(file) + " into " + db + ": " + e);
        }

        public IEnumerable<string> Databases() =>
            Directory.GetFiles(DataDir, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);

        public string FindDb(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Databases().FirstOrDefault(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public int DbId(string name)
        {
            var l = Databases().ToList();
            int i = l.FindIndex(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));
            // An unknown name gives 0, and each other database is numbered by its place in
            // case-insensitive name order plus 5, so ids shift when a database file is added; SQL
            // Server's DB_ID gives NULL for an unknown name and keeps fixed ids, with master as 1.
            return i < 0 ? 0 : i + 5;
        }

        /// <summary>A connection whose main database is db, with every other database attached under its own name.</summary>
        public Sqlite Connect(string db)
        {
            var c = new Sqlite(Path.Combine(DataDir, db + ".db"));
            // Procedures and functions are kept in __procs and appear in the sysobjects view below
            // with their rowids negated as ids; every other SQLite catalog entry that is not a
            // table or view, indexes included, is listed there with type K, whereas SQL Server's
            // sysobjects lists no indexes.
            c.Execute("CREATE TABLE IF NOT EXISTS main.__procs (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, params TEXT, body TEXT)", null);
            foreach (var other in Databases())
                if (!other.Equals(db, StringComparison.OrdinalIgnoreCase))
                    c.Execute("ATTACH DATABASE @file AS \"" + other + "\"", n => Path.Combine(DataDir, other + ".db"));
            // The catalog views the programs' and scripts' existence checks read, over SQLite's own catalog.
            c.Execute("CREATE TEMP VIEW sysobjects AS SELECT rowid AS id, rowid AS object_id, name, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'K' END AS xtype, " +
                "CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'K' END AS type FROM main.sqlite_master WHERE name NOT LIKE 'sqlite%' AND name <> '__procs' " +
                "UNION ALL SELECT -rowid, -rowid, name, kind, kind FROM main.__procs;" +
                "CREATE TEMP VIEW systables AS SELECT id, object_id, name, type FROM sysobjects WHERE type = 'U';" +
                "CREATE TEMP VIEW syscolumns AS SELECT m.rowid AS id, m.rowid AS object_id, p.name AS name, p.type AS type, m.name AS table_name FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view');" +
                "CREATE TEMP VIEW information_schema_tables AS SELECT '" + db + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND name <> '__procs';" +
                "CREATE TEMP VIEW information_schema_columns AS SELECT '" + db + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, lower(trim(substr(p.type, 1, instr(p.type || '(', '(') - 1))) AS DATA_TYPE FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view');" +
                "CREATE TEMP VIEW sysdatabases AS " + string.Join(" UNION ALL ", Databases().Select(d => "SELECT '" + d + "' AS name, " + DbId(d) + " AS dbid, " + DbId(d) + " AS database_id")), null);
            return c;
        }

        /// <summary>A counter that grows with every change to the database file (for @@DBTS).</summary>
        public long Version(string db)
        {
            var f = new FileInfo(Path.Combine(DataDir, db + ".db"));
            var wal = new FileInfo(f.FullName + "-wal");
            // @@DBTS is taken from the later write time of the file and its WAL in milliseconds
            // (100-ns ticks divided by 10000), not from a counter raised by each rowversion write
            // as in SQL Server, so changes within one step of the file system's clock give the
            // same value.
            return Math.Max(f.LastWriteTimeUtc.Ticks, wal.Exists ? wal.LastWriteTimeUtc.Ticks : 0) / 10000;
        }

        public long NextTranId() => Interlocked.Increment(ref tranIds);

        public bool LoginExists(string user)
        {
            using (var m = new Sqlite(Path.Combine(DataDir, "master.db")))
                return m.Execute("SELECT 1 FROM logins WHERE name = @n", n => user)[0].Rows.Count > 0;
        }

        public bool CheckLogin(string user, string password, out string defaultDb)
        {
            defaultDb = null;
            using (var m = new Sqlite(Path.Combine(DataDir, "master.db")))
            {
                var rows = m.Execute("SELECT password, default_db FROM logins WHERE name = @n", n => user)[0].Rows;
                if (rows.Count == 0 || !string.Equals(rows[0][0] as string, password, StringComparison.Ordinal)) return false;
                defaultDb = rows[0][1] as string;
                return true;
            }
        }

        public void SetPassword(string user, string password)
        {
            var v = new Dictionary<string, object> { { "@n", user }, { "@p", password } };
            using (var m = new Sqlite(Path.Combine(DataDir, "master.db")))
                m.Execute("UPDATE logins SET password = @p WHERE name = @n", n => v[n]);
        }
    }
}
