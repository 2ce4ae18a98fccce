using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security;
using System.Threading;
using Microsoft.Win32;
using SelsaRo.U8.Framework.Login.UI;
using UFIDA.U8.Pub.FileManager;
using Xunit;

namespace FileManager.Tests
{
    // The file manager service as its Main starts it, over an install folder of its own: the file server's
    // tables (006's script) and Accessories folder, the sign-in settings, and the service's channel.
    public sealed class FileServer : IDisposable
    {
        public const string Db = "U8SERVER@001";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "filemanager-" + Guid.NewGuid().ToString("N"));
        public readonly string Accessories, Mdb, ServerInfo;
        public readonly FileManagerClient Client = new FileManagerClient();
        readonly FileManagerBGServices service = new FileManagerBGServices();

        public FileServer()
        {
            // Mono's file registry, private to this test process, holds the install path.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            using (var key = Registry.LocalMachine.CreateSubKey(FileManagerImp.U8RegPath32))
                key.SetValue("", Root);
            string dir = Path.Combine(Root, "FileManager", "UFFileManagerServices");
            Accessories = Path.Combine(dir, "Accessories");
            Directory.CreateDirectory(Accessories);
            Mdb = Path.Combine(dir, "UfFileManager.mdb");
            Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UfFileManager.sql")));

            typeof(FileManagerBGServices).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(service, new object[] { new string[0] });
            // The port the service's channel took (the settings give 0: any free one).
            var channel = (TcpChannel)ChannelServices.RegisteredChannels.First(c => c is TcpChannel);
            ServerInfo = "127.0.0.1:" + new Uri(channel.GetUrlsForUri(FileManagerClient.ServiceUri)[0]).Port;
            Client.SetServerInfoStr(ServerInfo);

            string settings = Path.Combine(Root, "Login.settings.xml");
            File.WriteAllText(settings, "<settings><add key='Password.asuser' value='&lt;asuser-password&gt;'/>"
                + "<add key='FileServer' value='" + ServerInfo + "'/></settings>");
            Environment.SetEnvironmentVariable("U8LOGIN_SETTINGS", settings);
            LoginSettings.Reload();

            // The data sources of the timed cleaning (config.dat, kept plain here) in the system folder
            // that the kernel32 stand-in names: the SQL Server stand-in that .ci/test starts.
            Environment.SetEnvironmentVariable("SystemRoot", Root);
            Directory.CreateDirectory(Path.Combine(Root, "system32"));
            File.WriteAllText(Path.Combine(Root, "system32", "config.dat"), "<selsaro><data><Connstring code='U8SERVER'>"
                + SecurityElement.Escape(SqlServer + "initial catalog=master") + "</Connstring></data></selsaro>");
        }

        public IFileManagerService Fm => Client.Server;

        /// <summary>The SQL Server stand-in, as a connection string ending in ";" (the task server's form).</summary>
        public static string SqlServer => "Data Source=" + Environment.GetEnvironmentVariable("SQLSERVER_STANDIN")
            + ";User ID=" + Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER")
            + ";Password=" + Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD") + ";";

        /// <summary>Makes these the files that account 001's 2024 documents reference.</summary>
        public void Reference(params string[] names)
        {
            using (var c = new SqlConnection(SqlServer + "initial catalog=UFDATA_001_2024"))
            {
                c.Open();
                new SqlCommand("delete from AccessoryRef", c).ExecuteNonQuery();
                foreach (string name in names)
                {
                    var cmd = new SqlCommand("insert into AccessoryRef (cFileName) values (@name)", c);
                    cmd.Parameters.AddWithValue("@name", name);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
            typeof(FileManagerBGServices).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>Adds a file as a caller does: the server names it, the caller writes it there and frees it.</summary>
        public string Add(string account, int year, string text)
        {
            string name = Fm.AddFile("tester", text.Length, Db, account, year);
            File.WriteAllText(Path.Combine(Accessories, name), text);
            Fm.SetFileStatus(name, FileStatus.Normal);
            return name;
        }

        public bool OnDisk(string name) => File.Exists(Path.Combine(Accessories, name));

        public long Sql(string sql, params object[] values)
        {
            using (var c = new SQLiteConnection("Data Source=" + Mdb))
            using (var cmd = new SQLiteCommand(sql, c))
            {
                c.Open();
                foreach (object v in values)
                    cmd.Parameters.AddWithValue(null, v);
                return Convert.ToInt64(cmd.ExecuteScalar() ?? 0L);
            }
        }

        /// <summary>The server cleans on a thread of its own and removes the list file last: waits for that.</summary>
        public void WaitForCleaning()
        {
            for (int i = 0; i < 200 && Directory.GetFiles(Accessories, "*.lst").Length > 0; i++)
                Thread.Sleep(100);
        }
    }

    [CollectionDefinition("file server")]
    public class FileServerCollection : ICollectionFixture<FileServer> { }
}
