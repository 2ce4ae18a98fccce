/*
 * Builds one throwaway install for the message-center tests under a unique temp root. It redirects
 * the registry there through MONO_REGISTRY_PATH and writes the install directory into it. It
 * creates two SQLite databases from the same shipped SQL script and writes an ini plus two
 * environment variables that aim mail and push at the sinks the test script starts. xUnit builds a
 * single instance for the "install" collection through InstallCollection, so the constructor runs
 * once before those tests and Dispose once after them. Execute and Received are static helpers for
 * querying a database and reading what a sink saved.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace MessageCenter.Tests
{
    // One install for the whole run (the DAO reads its paths once per process), in a registry of its own
    // (MONO_REGISTRY_PATH), with MsgCenter.db and MsgCenterForThirdPart.db made from the shipped schema,
    // the client's mail setup pointing at the SMTP sink and the plug-in at the HTTP sink.
    public class Install : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no dashes) gives each run its own root, and Dir, Db
        /// and ThirdPartyDb are all derived from it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "msgcenter-" + Guid.NewGuid().ToString("N"));
        public string Dir => Path.Combine(Root, "install");
        public string Db => Path.Combine(Dir, "MessageCenter", "MsgCenter.db");
        public string ThirdPartyDb => Path.Combine(Dir, "MessageCenter", "MsgCenterForThirdPart.db");
        public static string Http => "127.0.0.1:" + Env("HTTP_SINK_PORT");

        public Install()
        {
            // Set before the first Registry call below, so that call writes under Root/registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            // The key's default value (the empty name) carries the install directory.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath"))
                key.SetValue("", Dir);
            // Creating install/MessageCenter also creates install and Root, which the registry and
            // ini paths need.
            Directory.CreateDirectory(Path.GetDirectoryName(Db));
            string sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "MsgCenter.sql"));
            foreach (string db in new[] { Db, ThirdPartyDb })
                Execute(db, sql);
            File.WriteAllText(Path.Combine(Root, "ufmail.ini"), "Setup=1\nSmtp=127.0.0.1\nSmtpPort=" + Env("SMTP_SINK_PORT")
                + "\nUserAddr=erp@example.com\nCharset=UTF-8\nSenderName=ERP\n");
            Environment.SetEnvironmentVariable("UFMAIL_SETTINGS", Path.Combine(Root, "ufmail.ini"));
            Environment.SetEnvironmentVariable("MA_PUSH_URL", "http://" + Http + "/ma/push");
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database files open, and the recursive delete
            // below fails on files still in use.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(Root, true);
        }

        static string Env(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            // Fails fast with the hint when a test runs outside .ci/test and the sink ports or
            // directories are not set.
            Assert.False(string.IsNullOrEmpty(v), name + " is not set: run through .ci/test (it starts the sinks)");
            return v;
        }

        public static object[][] Execute(string db, string sql, params object[] args)
        {
            using (var c = new SQLiteConnection("Data Source=" + db))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                using (var r = cmd.ExecuteReader())
                {
                    var rows = new System.Collections.Generic.List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
                    return rows.ToArray();
                }
            }
        }

        /// <summary>The files a sink saved (SMTP_SINK_DIR or HTTP_SINK_DIR) that contain the text.</summary>
        public static string[] Received(string sinkDir, string text)
        {
            // The sinkDir argument names the environment variable, not the path. Every file in
            // that directory is read as UTF-8 and kept if it contains the text, so no match gives
            // an empty array.
            return Directory.GetFiles(Env(sinkDir)).Select(f => File.ReadAllText(f, Encoding.UTF8)).Where(s => s.Contains(text)).ToArray();
        }
    }

    /// <summary>
    /// The name ties classes marked [Collection("install")] to the one shared Install.
    /// </summary>
    [CollectionDefinition("install")]
    public class InstallCollection : ICollectionFixture<Install>
    {
    }
}
