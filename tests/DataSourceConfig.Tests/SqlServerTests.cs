/*
 * Tests the connection test and the login password change against a separate SQL Server process
 * that each test instance starts. The constructor picks a free loopback port, launches the server
 * on it with a new data folder, and polls until the port accepts connections. Dispose kills the
 * process, waits for it to exit, and deletes the folder and the install. The test then drives
 * FrmAddComplex and its password dialog, and uses a direct SqlConnection to check that the old
 * password no longer signs in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Windows.Forms;
using SelsaRo.U8.Framework.DataSourceConfig.UI;
using Xunit;

namespace DataSourceConfig.Tests
{
    // Changing a login's password runs against its own SQL Server stand-in (stubs/SqlServer, fresh data folder,
    // a free port on 127.0.0.1) so the shared one that .ci/test started keeps its sa password.
    public class SqlServerTests : IDisposable
    {
        readonly Install install = new Install();
        /// <summary>
        /// A unique folder per test instance for the server's data.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "dsconfig-sql-" + Guid.NewGuid().ToString("N"));
        readonly Process server;
        readonly string address;
        /// <summary>
        /// The sa password the started server accepts; the constructor asserts that it is set.
        /// </summary>
        readonly string password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");

        public SqlServerTests()
        {
            Assert.False(string.IsNullOrEmpty(password), "run through .ci/test: SQLSERVER_STANDIN_PASSWORD is not set");
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "SqlServer"))) root = Path.GetDirectoryName(root);
            // Binding to port 0 makes the OS pick a free port. The listener is stopped at once so
            // the server process can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "SqlServerStandIn.exe") + "\" " + port + " \"" + data + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // The test process id is handed to the server in an environment variable.
            start.EnvironmentVariables["SQLSERVER_STANDIN_PARENT"] = Process.GetCurrentProcess().Id.ToString();
            server = Process.Start(start);
            // "host,port" is the SqlClient form for a TCP port.
            address = "127.0.0.1," + port;
            // Up to 100 connection attempts 100 ms apart (about 10 s); the loop ends at the first
            // connection that succeeds.
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            // Waiting for the exit before deleting the data folder, so the process no longer holds
            // its files.
            server.WaitForExit();
            Directory.Delete(data, true);
            install.Dispose();
        }

        static Action<Form> Fails(string text)
        {
            // Matches only part of the message, because the server's error text holds more than
            // the login failure. The box is closed with OK.
            return f => { Assert.Contains(text, Ui.Message(f)); f.DialogResult = DialogResult.OK; };
        }

        // The profile dialog tests a connection with the server, changes the SQL login's password there, and
        // the new password then signs in while the old one no longer does.
        [Fact]
        public void TestsTheConnectionAndChangesTheLoginsPassword()
        {
            var d = new FrmAddComplex();
            d.Show();
            Ui.Fill(d, "T", address, "sa", "wrong", "15");
            // With the wrong password, the connection test reports the server's login failure.
            Ui.Run(() => Ui.Click(d, "cmdTestConn"), Fails("Login failed for user 'sa'"));
            Ui.Fill(d, null, null, null, password, null);
            Ui.Run(() => Ui.Click(d, "cmdTestConn"), Ui.Box("U8.AA.AppServerConfig.TestConnOK"));

            // Set-password opens a second dialog; its old, new and confirm boxes are filled and
            // then submitted.
            Ui.Run(() => Ui.Click(d, "btnSetPassword"), p =>
            {
                Ui.Field<TextBox>(p, "txtOld").Text = password;
                Ui.Field<TextBox>(p, "txtNew").Text = "New#Pass1";
                Ui.Field<TextBox>(p, "txtConfirm").Text = "New#Pass1";
                Ui.Click(p, "cmdOK");
            });
            // After the change, the profile dialog's password box holds the new password, and the
            // next connection test signs in with it.
            Assert.Equal("New#Pass1", Ui.Field<TextBox>(d, "txtPwd").Text);
            Ui.Run(() => Ui.Click(d, "cmdTestConn"), Ui.Box("U8.AA.AppServerConfig.TestConnOK"));
            // Opening with the old password must now throw.
            using (var c = new SqlConnection("Data Source=" + address + ";User ID=sa;Password=" + password))
                Assert.Throws<SqlException>(() => c.Open());
            d.Dispose();
        }
    }
}
