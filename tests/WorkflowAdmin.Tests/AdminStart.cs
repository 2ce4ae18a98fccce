/*
 * Tests the workflow admin's sign-in and main window against the SQL Server that .ci/test starts.
 * Each test first calls SignIn.Settings, which writes a temporary settings XML, points
 * U8LOGIN_SETTINGS at it and reloads LoginSettings. The test then signs in through LoginObjectSG
 * or clsLogin and calls Agency.Dispose before it builds or opens AdminMain. Real forms are shown
 * and pumped with Application.DoEvents. The "admin" collection keeps these classes from running in
 * parallel, which matters because they share process-wide settings, environment variables and the
 * LoginObjectSG singleton.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelsaRo.U8.Framework.Login.UI;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    /// <summary>
    /// The admin's sign-in stand-in settings for a test: account 001, year 2024 of the SQL Server stand-in that
    /// .ci/test starts (SQLSERVER_STANDIN), and the function rights ModuleAuth refuses.
    /// </summary>
    internal static class SignIn
    {
        /// <summary>
        /// refusedRights goes verbatim into the RefusedRights key; the tests pass either "" or
        /// LoginInfo.AdminAuthId.
        /// </summary>
        public static void Settings(string refusedRights)
        {
            // Each environment variable overrides the default that follows it.
            string server = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN") ?? "127.0.0.1,14333";
            string password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD") ?? "StandIn#2024";
            // The GUID in the name keeps concurrent runs from overwriting each other's settings
            // file.
            string file = Path.Combine(Path.GetTempPath(), "wfadmin-login-" + Guid.NewGuid().ToString("N") + ".xml");
            // cs ends with "Initial Catalog=" so the name appended below completes it.
            // UFDATA_{AccID}_{Year} is used for the account and UFSystem for the DAC string, and
            // with account 001 the first placeholder expands to the UFDATA_001_ catalog that the
            // first test checks.
            string cs = "PROVIDER=SQLOLEDB;Data Source=" + server + ";User ID=sa;Password=" + password + ";Initial Catalog=";
            File.WriteAllText(file, "<settings>"
                + "<add key='UserId' value='demo'/><add key='Password.demo' value=''/><add key='DataSource' value='U8SERVER@001'/>"
                + "<add key='Year' value='2024'/><add key='LanguageID' value='zh-CN'/>"
                + "<add key='ConnString' value='" + cs + "UFDATA_{AccID}_{Year}'/><add key='DACConnString' value='" + cs + "UFSystem'/>"
                + "<add key='RefusedRights' value='" + refusedRights + "'/></settings>");
            Environment.SetEnvironmentVariable("U8LOGIN_SETTINGS", file);
            LoginSettings.Reload();
            // Read once (the stand-in keeps what it read), so the file can go.
            LoginSettings.Get("UserId");
            // Deleted only after the Get above, since the settings must have been read before the
            // file goes.
            File.Delete(file);
        }
    }

    // The admin signs in through LoginObjectSG and opens AdminMain: the log tree and the work area, back and
    // forward through the opened panels.
    [Collection("admin")]
    public class AdminStartTests
    {
        [Fact]
        public void SignsInAndOpensTheLogTreeAndTheWorkArea()
        {
            SignIn.Settings("");
            string err = "";
            bool retry = false;
            // On failure Login fills err, which becomes the assertion message.
            Assert.True(LoginObjectSG.GetLoginObjectSG().Login(ref err, ref retry), err);
            Assert.Equal("001", LoginInfo.getAccID());
            Assert.Contains("UFDATA_001_2024", LoginInfo.getWFConString());
            // The configured string starts with PROVIDER=SQLOLEDB, so this checks that the
            // workflow connection string handed out no longer carries that part.
            Assert.DoesNotContain("PROVIDER", LoginInfo.getWFConString());

            Agency.Dispose();
            using (AdminMain form = new AdminMain())
            {
                form.Show();
                // Lets the load work queued by Show run before the tree and tool bar are
                // inspected.
                Application.DoEvents();
                TreeView tree = form.GetAdminSetting().treeView1;
                // Root with the audit, success, recipient-not-found and failed mail logs; the audit list opens first.
                Assert.Equal(new[] { "bishop|2", "bishop|4", "bishop|6", "bishop|5" }, Tags(tree));
                // Every tool of the setting bar lies on the bar at the start size, none over another.
                ToolStrip bar = form.Controls.OfType<ToolStrip>().Single(b => b.Name == ButtonKeyList.tabSetting);
                ToolStripItem[] items = bar.Items.Cast<ToolStripItem>().ToArray();
                // Main placement means the item was not moved to the overflow menu, and its bounds
                // must also fit the bar's client area.
                Assert.All(items, i => Assert.True(i.Placement == ToolStripItemPlacement.Main && bar.ClientRectangle.Contains(i.Bounds), i.Name));
                // Pairwise check: for each item, no other item's bounds may intersect it.
                Assert.All(items, i => Assert.DoesNotContain(items, o => o != i && o.Bounds.IntersectsWith(i.Bounds)));
                AdminWorkPlace work = form.getAdminWorkPlace();
                System.Collections.ArrayList history = Agency.GetUserControlList();
                Assert.IsType<AuditLogList>(history[0]);

                // The second child of the root is the one tagged bishop|4. Selecting it must open
                // another AuditLogList and push it as the last history entry.
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                Application.DoEvents();
                UserControl second = work.CurrentControl;
                Assert.IsType<AuditLogList>(second);
                Assert.Same(second, history[history.Count - 1]);
                // The entry just before the new one is the list opened at start.
                UserControl first = (UserControl)history[history.Count - 2];

                form.ultraDockManager1.PaneFromControl(form.adminLeft).Closed = false;
                ToolStripItem back = FindTool(form, ButtonKeyList.btlGoBack), forward = FindTool(form, ButtonKeyList.btlGoForward);
                back.PerformClick();
                Assert.Same(first, work.CurrentControl);
                // Back must make the earlier list both the current control and the work area's
                // first child control.
                Assert.Same(first, work.Controls[0]);
                forward.PerformClick();
                Assert.Same(second, work.CurrentControl);
                form.Close();
            }
        }

        /// <summary>
        /// Returns the Tags of the root's children in order; the cast throws if a Tag is not a
        /// string.
        /// </summary>
        static string[] Tags(TreeView tree)
        {
            TreeNodeCollection nodes = tree.Nodes[0].Nodes;
            string[] tags = new string[nodes.Count];
            for (int i = 0; i < nodes.Count; i++) tags[i] = (string)nodes[i].Tag;
            return tags;
        }

        /// <summary>
        /// Looks only through ToolStrips placed directly on the form and throws with the key when
        /// no item has that name.
        /// </summary>
        static ToolStripItem FindTool(Form form, string key)
        {
            foreach (Control c in form.Controls)
                if (c is ToolStrip)
                    foreach (ToolStripItem item in ((ToolStrip)c).Items)
                        if (item.Name == key) return item;
            throw new InvalidOperationException(key);
        }

        // The designer's way in: its signed-in clsLogin opens the admin window.
        [Fact]
        public void DesignerCallerOpensTheAdminForItsSignIn()
        {
            SignIn.Settings("");
            clsLogin login = new clsLogin();
            Assert.True(login.login("AS"), login.ErrDescript);
            Agency.Dispose();
            bool opened = false;
            // The WinForms timer ticks on the UI thread while CallAdmin pumps messages. The first
            // tick that finds a visible AdminMain records it and closes it, so the call can
            // return.
            Timer close = new Timer { Interval = 300 };
            close.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is AdminMain && f.Visible) { opened = true; f.Close(); return; }
            };
            close.Start();
            new DesignerCaller().CallAdmin(login);
            close.Stop();
            Assert.True(opened);
            // LoginInfo must keep the very clsLogin object the designer passed in.
            Assert.Same(login, LoginInfo.getU8Login());
        }

        [Fact]
        public void RefusedAdminRightEndsTheSignIn()
        {
            // Exactly the admin function right is refused here.
            SignIn.Settings(LoginInfo.AdminAuthId);
            string err = "";
            // retry starts true so the check below proves Login cleared it.
            bool retry = true;
            Assert.False(LoginObjectSG.GetLoginObjectSG().Login(ref err, ref retry));
            Assert.False(retry);
            Assert.Equal(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.ApplyFunctionAuth.SecurityError"), err);
            // The refused right shut the sign-in down.
            Assert.Null(LoginObjectSG.GetLoginObjectSG().u8LoginObject.GetLoginInfo());
        }
    }
}
