/*
 * Drives the admin window's engine tools, log books, MOM registration, settings dialogs and data
 * compression end to end, and checks the results directly in the account database. AdminWindow
 * signs in, opens AdminMain and waits until the background load adds the application server node.
 * Its static helpers pump messages (Until), answer modal dialogs from a timer queue (OnDialogs,
 * Answer), reach private fields by reflection (Field) and run SQL (Scalar). Each test first resets
 * the tables it reads through Scalar. It then queues its dialog steps with OnDialogs before
 * clicking the tool that opens the dialog, because that click does not return until the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDataSource;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    /// <summary>
    /// The admin window opened as the program opens it, with the engine part of its tree loaded, and the account
    /// database of the SQL Server stand-in that .ci/test starts.
    /// </summary>
    internal sealed class AdminWindow : IDisposable
    {
        public readonly AdminMain Form;
        public readonly AdminSetting Setting;

        /// <summary>
        /// Uses the settings SignIn.Settings writes, where the account string names its provider
        /// first.
        /// </summary>
        public AdminWindow() : this(false) { }

        /// <param name="providerLast">the account's connection string names its OLE DB provider at its end</param>
        public AdminWindow(bool providerLast)
        {
            SignIn.Settings("");
            // Rewrites the settings so the account's ConnString ends with ";PROVIDER=SQLOLEDB"
            // while the DAC string keeps it in front. RegisterReplacesTheRowOfTheSameName relies
            // on this layout.
            if (providerLast)
            {
                string file = Path.Combine(Path.GetTempPath(), "wfadmin-login-" + Guid.NewGuid().ToString("N") + ".xml");
                string cs = "Data Source=" + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN") ?? "127.0.0.1,14333") + ";User ID=sa;Password="
                    + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD") ?? "StandIn#2024") + ";Initial Catalog=";
                File.WriteAllText(file, "<settings><add key='UserId' value='demo'/><add key='Password.demo' value=''/><add key='DataSource' value='U8SERVER@001'/>"
                    + "<add key='Year' value='2024'/><add key='ConnString' value='" + cs + "UFDATA_{AccID}_{Year};PROVIDER=SQLOLEDB'/>"
                    + "<add key='DACConnString' value='PROVIDER=SQLOLEDB;" + cs + "UFSystem'/></settings>");
                Environment.SetEnvironmentVariable("U8LOGIN_SETTINGS", file);
                SelsaRo.U8.Framework.Login.UI.LoginSettings.Reload();
                // Read once before the file is deleted, as SignIn.Settings does.
                SelsaRo.U8.Framework.Login.UI.LoginSettings.Get("UserId");
                File.Delete(file);
            }
            string err = "";
            bool retry = false;
            Assert.True(LoginObjectSG.GetLoginObjectSG().Login(ref err, ref retry), err);
            // Same order as the sign-in tests: Agency.Dispose runs before the new AdminMain is
            // built.
            Agency.Dispose();
            Form = new AdminMain();
            Form.Show();
            Setting = Form.GetAdminSetting();
            // The server node is added by a background load, so this polls for up to 300 rounds of
            // 20 ms, about six seconds.
            Until(() => Engines() != null);
        }

        /// <summary>The application server's node (kind 3) once the background load has put it in the tree.</summary>
        public TreeNode Engines()
        {
            // Looks only at top-level nodes and returns null until the one with image index 3 is
            // there.
            return Setting.treeView1.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.ImageIndex == 3);
        }

        /// <summary>
        /// Needs Engines() to be non-null, which the constructor's wait ensures, and at least one
        /// engine under it.
        /// </summary>
        public TreeNode Engine() { return Engines().Nodes[0]; }

        public void Select(TreeNode node)
        {
            Setting.treeView1.SelectedNode = node;
            Application.DoEvents();
        }

        public void Tool(string key)
        {
            // PerformClick runs the handler synchronously, so any modal dialog the tool opens must
            // already be queued with OnDialogs.
            Item(key).PerformClick();
            Application.DoEvents();
        }

        public ToolStripItem Item(string key)
        {
            foreach (ToolStrip bar in Form.Controls.OfType<ToolStrip>())
                foreach (ToolStripItem item in bar.Items)
                    if (item.Name == key) return item;
            throw new InvalidOperationException(key);
        }

        public Control Work { get { return Form.getAdminWorkPlace().CurrentControl; } }

        public static void Until(Func<bool> done)
        {
            // Each round pumps messages and sleeps 20 ms. The final assertion evaluates done
            // again, so a condition met in the last round still passes.
            for (int i = 0; i < 300 && !done(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            Assert.True(done());
        }

        /// <summary>
        /// Runs the steps, one per tick, on the dialog on top while a modal dialog of the admin runs (a step
        /// waits until a dialog other than the main window is open; it runs after the tick, so a step that opens
        /// a message box does not hold the timer).
        /// </summary>
        public static void OnDialogs(params Action<Form>[] steps)
        {
            // Steps run strictly in order, at most one per 100 ms tick.
            var queue = new Queue<Action<Form>>(steps);
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The timer is disposed on the first tick after the last step has been posted.
                if (queue.Count == 0) { timer.Dispose(); return; }
                // Takes the last open form that is not AdminMain. When only the main window is
                // open, nothing is dequeued and the step waits for a later tick.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is AdminMain));
                // Each step goes to whatever form is on top at that tick. For example, in the
                // engine registration queue the name and Add steps hit the register dialog, the OK
                // answer hits the form then on top, and Close ends the dialog left.
                if (top != null) top.BeginInvoke(queue.Dequeue(), top);
            };
            timer.Start();
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it and returns that result to the code that
        /// showed it.
        /// </summary>
        public static Action<Form> Answer(DialogResult result) { return f => f.DialogResult = result; }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants and returns the first control with that name; it throws
            // IndexOutOfRangeException when there is none.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static object Field(object o, string name)
        {
            // Sees public and non-public instance fields of the object's runtime type. GetField
            // returns null for a name it cannot find there, and GetValue then throws.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static object Scalar(string sql, params object[] args)
        {
            // Connects straight to the account database the sign-in settings expand to, not
            // through the admin's own connection.
            string cs = "Data Source=" + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN") ?? "127.0.0.1,14333") + ";User ID=sa;Password="
                + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD") ?? "StandIn#2024") + ";Initial Catalog=UFDATA_001_2024";
            using (var cn = new SqlConnection(cs))
            using (var cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                cn.Open();
                // ExecuteScalar gives the first column of the first row, null when the batch
                // returns no rows (as for delete or insert batches) and DBNull for a SQL NULL.
                return cmd.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // Close then Dispose, so the window's closing handlers run before its resources are
            // released.
            Form.Close();
            Form.Dispose();
        }
    }

    [Collection("admin")]
    public class EngineAndSettingsTests
    {
        // The engine list, register (EngineRegister into wf_engine), start and stop through the engine client
        // (the node's icon from the status it reads back), properties (EngineInfo), deregister (WriteOffEngine).
        [Fact]
        public void EngineToolsRegisterStartStopShowAndDeregister()
        {
            // With both tables empty, the engine list starts with only the application server and
            // no engine status.
            AdminWindow.Scalar("delete from wf_engine; delete from Table_EngineParam");
            using (var w = new AdminWindow())
            {
                w.Select(w.Engines());
                ListView engines = AdminWindow.Find<ListView>(Assert.IsType<EngineList>(w.Work), "listView1");
                // The first list item is the application server of the current sign-in.
                Assert.Equal(LoginInfo.getAppServer(), engines.Items[0].Text);

                // Four steps: type the name, click Add, answer OK on the form then on top, and
                // close the register dialog.
                AdminWindow.OnDialogs(f => AdminWindow.Find<TextBox>(f, "txtEngineName").Text = "ENGINE2",
                    f => AdminWindow.Find<Button>(f, "btnAdd").PerformClick(), AdminWindow.Answer(DialogResult.OK), f => f.Close());
                w.Tool(ButtonKeyList.btnEngineReg);
                // A newly registered engine has a null inuse column.
                Assert.Equal(1, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_engine where servername='ENGINE2' and inuse is null")));

                TreeNode engine = w.Engine();
                // Image index 4 marks a stopped engine and 2 a started one, as read back from the
                // status the tools store.
                Assert.Equal(4, engine.ImageIndex);
                w.Select(engine);
                w.Tool(ButtonKeyList.btnStart);
                Assert.Equal(2, engine.ImageIndex);
                // The status is stored under the key "EngineStatus_" plus the engine node's Tag.
                Assert.Equal("Started", AdminWindow.Scalar("select cParamValue from Table_EngineParam where cParamID=@p0", "EngineStatus_" + engine.Tag));
                // Assigning SelectedNode to the node already selected raises no selection events,
                // so another node is selected first to make the engine's selection a change again.
                w.Select(w.Engines());
                w.Select(engine);
                w.Tool(ButtonKeyList.btnStop);
                Assert.Equal(4, engine.ImageIndex);
                // Archive stays disabled while the engine is stopped.
                Assert.False(w.Item(ButtonKeyList.btnArchive).Enabled);
                Assert.Equal("Stopped", AdminWindow.Scalar("select cParamValue from Table_EngineParam where cParamID=@p0", "EngineStatus_" + engine.Tag));

                string properties = null;
                // Captures the properties text before the dialog is closed, because the assertion
                // runs after the tool returns.
                AdminWindow.OnDialogs(f => properties = AdminWindow.Find<RichTextBox>(f, "rtxtEngineContent").Text, f => f.Close());
                w.Tool(ButtonKeyList.btnSeeView);
                Assert.Contains((string)engine.Tag, properties);

                // Answers Yes to the deregistration confirmation.
                AdminWindow.OnDialogs(AdminWindow.Answer(DialogResult.Yes));
                w.Tool(ButtonKeyList.btnEngineRegCancle);
                // A node removed from its tree has a null TreeView.
                Assert.Null(engine.TreeView);
                // An empty string, not null, shows the EngineWFServer_ row still exists with its
                // value cleared.
                Assert.Equal("", AdminWindow.Scalar("select cParamValue from Table_EngineParam where cParamID=@p0", "EngineWFServer_" + engine.Tag));
            }
        }

        // A name registered again replaces a deregistered row of that name; one in use is refused. (The account's
        // connection string ends with its provider here, which the engine manager cuts off.)
        [Fact]
        public void RegisterReplacesTheRowOfTheSameName()
        {
            // Seeds one ENGINE2 row whose inuse is '0', the row the new registration must take
            // over.
            AdminWindow.Scalar("delete from wf_engine; insert into wf_engine values ('E0000000-0000-0000-0000-000000000002','ENGINE2','old','0')");
            // This test uses the settings where the provider is named at the end of the account
            // string.
            using (var w = new AdminWindow(true))
            {
                var manager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
                var msg = new UFIDA.U8.WorkFlow.Admin.ResultInfo();
                // Success returns non-null. The old row is replaced rather than joined, so the
                // count stays 1 and inuse becomes null.
                Assert.NotNull(manager.RegisterEngine("ENGINE2", "new", ref msg));
                Assert.Equal("new", AdminWindow.Scalar("select enginedes from wf_engine where servername='ENGINE2' and inuse is null"));
                Assert.Equal(1, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_engine")));
                // ENGINE2 is now in use, so a second registration returns null, sets msg.Result
                // false and adds no row.
                Assert.Null(manager.RegisterEngine("ENGINE2", "again", ref msg));
                Assert.False(msg.Result);
                Assert.Equal(1, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_engine")));
            }
        }

        /// <summary>
        /// Clears the log, history, active-flow and release tables, then inserts one release and
        /// one running instance. It adds rows log rows numbered 1 to rows, with MesType alternating
        /// 1, 0, 1 and so on and CreateTime one second later per number, so higher numbers are
        /// newer. With rows 0 only the release and the instance remain.
        /// </summary>
        static void SeedLog(int rows)
        {
            AdminWindow.Scalar("delete from WF_CurrentLog; delete from wf_hislog; delete from wf_hisLogIndex; delete from WF_ActiveFlow; delete from Table_WorkFlowRelease");
            AdminWindow.Scalar("insert into Table_WorkFlowRelease (PDID,WK_ID,cAcc_Id,cYear,WorkflowName,Version,Status) values ('11111111-1111-1111-1111-111111111111','22222222-2222-2222-2222-222222222222','001',2024,'Purchase approval',1,0);"
                + "insert into WF_ActiveFlow (PIID,PDID,Version,FlagCode,StatusCode,StartTime,StartPerformer) values ('AAAAAAAA-0000-0000-0000-000000000001','11111111-1111-1111-1111-111111111111',1,0,0,'2024-05-01 09:00:00','demo')");
            for (int i = 1; i <= rows; i++)
                AdminWindow.Scalar("insert into WF_CurrentLog (PIID,LogApp,MesType,MesInfo,ErrType,ErrMsg,StackTrace,LogFromPC,ThreadID,CreateTime) values "
                    + "('AAAAAAAA-0000-0000-0000-000000000001',1,@p0,@p1,'','','','U8SERVER','7',@p2)", i % 2, "message " + i, new DateTime(2024, 5, 1, 10, 0, 0).AddSeconds(i));
        }

        /// <summary>
        /// Finds the button by its field name, since the list does not expose it.
        /// </summary>
        static void Click(Control list, string button)
        {
            ((Button)AdminWindow.Field(list, button)).PerformClick();
        }

        /// <summary>
        /// Clicks a menu item of the setting panel found by field name. The overload below searches
        /// the main menu bar instead.
        /// </summary>
        static void Menu(AdminSetting setting, string item)
        {
            ((ToolStripMenuItem)AdminWindow.Field(setting, item)).PerformClick();
            Application.DoEvents();
        }

        // The engine's living log (WF_CurrentLog) page by page, export to a file, a row's instance opened by
        // double-click.
        [Fact]
        public void LivingLogPagesExportsAndOpensTheInstance()
        {
            SeedLog(60);
            using (var w = new AdminWindow())
            {
                // The living log is the engine's first child; its Tag is the engine's Tag followed
                // by "|0".
                TreeNode living = w.Engine().Nodes[0];
                Assert.Equal(w.Engine().Tag + "|0", living.Tag);
                Assert.Equal(new[] { "当前日志", "存档日志" }, new[] { living.Text, w.Engine().Nodes[1].Text });
                w.Select(living);
                // The refresh item loads the living log into the work area.
                Menu(w.Setting, "menuItemLogReflash");
                EngineLogList list = Assert.IsType<EngineLogList>(w.Work);
                // 60 seeded rows and 50 per page leave 10 for the second page. Those are messages
                // 1 to 10, the oldest, so the first page holds the newest 50.
                Assert.Equal(50, list.ultraGrid1.Rows.Count);
                Assert.Equal("Purchase approval", list.ultraGrid1.Rows[0].Cells["PDName"].Value);
                Click(list, "btnNext");
                // The second page holds the ten oldest rows.
                Assert.Equal(Enumerable.Range(1, 10).Select(i => "message " + i).OrderBy(m => m),
                    list.ultraGrid1.Rows.Cast<Infragistics.Win.UltraWinGrid.UltraGridRow>().Select(r => (string)r.Cells["mesinfo"].Value).OrderBy(m => m));

                string file = Path.Combine(Path.GetTempPath(), "wfadmin-log-" + Guid.NewGuid().ToString("N") + ".log");
                // The save dialog belongs to the setting panel. The first step sets its file name
                // before OK closes it.
                AdminWindow.OnDialogs(f => ((SaveFileDialog)AdminWindow.Field(w.Setting, "saveFileDialog1")).FileName = file, AdminWindow.Answer(DialogResult.OK));
                w.Tool(ButtonKeyList.btnExport);
                var exported = new System.Data.DataSet();
                // The export is XML that a DataSet reads back; it holds all 60 rows, not just the
                // page on screen.
                exported.ReadXml(file);
                File.Delete(file);
                Assert.Equal(60, exported.Tables[0].Rows.Count);

                bool opened = false;
                AdminWindow.OnDialogs(f => { opened = f is InstanceInfo; f.Close(); });
                // The grid row's list object carries the Tag that is passed to ShowProcessInstance
                // as text.
                var row = (UltraDataRow)list.ultraGrid1.Rows[0].ListObject;
                list.ShowProcessInstance(row.Tag.ToString());
                Assert.True(opened);
            }
        }

        // Archive moves the living rows into a new history book (the living book is then empty), the book shows
        // under the engine (EngineLogHistory and the book's own list), and clearing the book removes its rows.
        [Fact]
        public void ArchiveEmptiesTheLivingBookAndKeepsTheRowsInHistory()
        {
            SeedLog(7);
            using (var w = new AdminWindow())
            {
                w.Select(w.Engine().Nodes[0]);
                w.Tool(ButtonKeyList.btnArchive);
                // Archiving empties both the grid and the WF_CurrentLog table.
                Assert.Equal(0, Assert.IsType<EngineLogList>(w.Work).ultraGrid1.Rows.Count);
                Assert.Equal(0, Convert.ToInt32(AdminWindow.Scalar("select count(*) from WF_CurrentLog")));
                // Exactly one index row is expected, and its HisLogsID names the new book that all
                // 7 rows must carry.
                string book = Convert.ToString(AdminWindow.Scalar("select HisLogsID from wf_hisLogIndex"));
                Assert.Equal(7, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_hislog where HisLogsID=@p0", book)));

                // The book node appears under the archive node asynchronously, so the test waits
                // for it.
                AdminWindow.Until(() => w.Engine().Nodes[1].Nodes.Count == 1);
                w.Select(w.Engine().Nodes[1]);
                ListView books = AdminWindow.Find<ListView>(Assert.IsType<EngineLogHistory>(w.Work), "listView1");
                Assert.Equal(book, books.Items[0].Tag);
                TreeNode bookNode = w.Engine().Nodes[1].Nodes[0];
                w.Select(bookNode);
                Assert.Equal(7, Assert.IsType<EngineLogList>(w.Work).ultraGrid1.Rows.Count);
                // Archive is disabled while a history book is shown.
                Assert.False(w.Item(ButtonKeyList.btnArchive).Enabled);

                AdminWindow.OnDialogs(AdminWindow.Answer(DialogResult.Yes));
                // Deleting the book removes both its rows and its index entry.
                w.Tool(ButtonKeyList.btnDel);
                Assert.Equal(0, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_hislog")));
                Assert.Equal(0, Convert.ToInt32(AdminWindow.Scalar("select count(*) from wf_hisLogIndex")));
            }
        }

        // Register the MOM server (catalog entries through the MOM stand-in, the default MOM server through
        // WorkflowDBServerProxy), then check it in the MOM info panel.
        [Fact]
        public void MomRegisterAndCheck()
        {
            AdminWindow.Scalar("delete from Table_EngineParam; delete from MOM_Catalog");
            using (var w = new AdminWindow())
            {
                // The MOM node is the child of the server node with image index 22.
                TreeNode mom = w.Engines().Nodes.Cast<TreeNode>().Single(n => n.ImageIndex == 22);
                w.Select(mom);
                Assert.IsType<MOMInfo>(w.Work);
                AdminWindow.OnDialogs(f => AdminWindow.Find<TextBox>(f, "txtMomName").Text = "MOMSRV",
                    f => AdminWindow.Find<Button>(f, "btnAdd").PerformClick(), AdminWindow.Answer(DialogResult.OK), f => f.Close());
                w.Tool(ButtonKeyList.btnRegMom);
                Assert.Equal("MOMSRV", AdminWindow.Scalar("select cParamValue from Table_EngineParam where cParamID='MOMServer'"));
                // Registration must create 5 catalog entries from the emptied table.
                Assert.Equal(5, Convert.ToInt32(AdminWindow.Scalar("select count(*) from MOM_Catalog")));

                w.Tool(ButtonKeyList.btnCheck);
                MOMInfo info = Assert.IsType<MOMInfo>(w.Work);
                Assert.Equal("MOMSRV", ((TextBox)AdminWindow.Field(info, "txtMomName")).Text);
                // The business-entity control hosts its TreeView as its first child control, and
                // the tree fills in the background.
                TreeView catalog = (TreeView)((Control)AdminWindow.Field(info, "businessEntityTreeViewControl1")).Controls[0];
                AdminWindow.Until(() => catalog.Nodes.Count == 1);
                // One root with a single child under it.
                Assert.Single(catalog.Nodes[0].Nodes);
            }
        }

        static void Menu(AdminWindow w, string key)
        {
            // Searches only the drop-down items of each top-level menu and throws with the key
            // when none matches.
            foreach (ToolStripMenuItem top in w.Form.MainMenuStrip.Items)
                foreach (ToolStripItem item in top.DropDownItems)
                    if (item.Name == key) { item.PerformClick(); return; }
            throw new InvalidOperationException(key);
        }

        // The approval-action rule: what AuditActionSetting saves (Table_EngineParam 'AuditAction') is
        // what it shows the next time.
        [Fact]
        public void ApprovalActionSettingRoundTrip()
        {
            AdminWindow.Scalar("delete from Table_EngineParam");
            using (var w = new AdminWindow())
            {
                // Unchecks Disagree and saves; the save must store cParamType 0 for the Disagree
                // row.
                AdminWindow.OnDialogs(f => AdminWindow.Find<CheckBox>(f, "cbxDisagree").Checked = false, f => AdminWindow.Find<Button>(f, "btnSave").PerformClick());
                Menu(w, ButtonKeyList.mnuAuditActionSetting);
                Assert.Equal(0, Convert.ToInt32(AdminWindow.Scalar("select cParamType from Table_EngineParam where cParamID='AuditAction' and cParamName='Disagree'")));
                bool disagree = true, abandon = false;
                // On the second opening Disagree must show unchecked, while Abandon shows checked
                // after the table was cleared.
                AdminWindow.OnDialogs(f => { disagree = AdminWindow.Find<CheckBox>(f, "cbxDisagree").Checked; abandon = AdminWindow.Find<CheckBox>(f, "cbxAbandon").Checked; f.Close(); });
                Menu(w, ButtonKeyList.mnuAuditActionSetting);
                Assert.False(disagree);
                Assert.True(abandon);
            }
        }

        // Data compress deletes the finished flows, compresses the binary columns through WFNativeLib
        // (zlib) and sends the shrink to the database.
        [Fact]
        public void DataCompressDeletesFinishedFlowsAndCompresses()
        {
            // No log rows, only the seeded release and running instance.
            SeedLog(0);
            byte[] xml = System.Text.Encoding.UTF8.GetBytes("<Process State=\"0\"><Variable Name=\"amount\" Type=\"System.Decimal\" Value=\"12\" /></Process>");
            // The same uncompressed XML goes into both binary columns; @p0 is bound once and used
            // twice.
            AdminWindow.Scalar("update WF_ActiveFlow set Instance=@p0; update Table_WorkFlowRelease set BinaryData=@p0", xml);
            // A second instance with FlagCode 3. The count dropping from 2 to 1 below shows this
            // finished flow is the one deleted.
            AdminWindow.Scalar("insert into WF_ActiveFlow (PIID,PDID,Version,FlagCode,Instance) values ('AAAAAAAA-0000-0000-0000-000000000002','11111111-1111-1111-1111-111111111111',1,3,@p0)", new byte[] { 1, 2 });
            AdminWindow.Scalar("delete from Table_WorkFlow; insert into Table_WorkFlow (WK_ID) values ('33333333-3333-3333-3333-333333333333')");   // no binary data: passed over
            using (var w = new AdminWindow())
            {
                // Clicks button1 to start the run, then answers OK on the form on top afterwards.
                AdminWindow.OnDialogs(f => AdminWindow.Find<Button>(f, "button1").PerformClick(), AdminWindow.Answer(DialogResult.OK));
                // A run that ends half way leaves the dialog open: it is closed after a while so the checks below fail.
                var stuck = new Timer { Interval = 10000 };
                // Disposes itself first so it fires only once, then closes any DataCompress still
                // open.
                stuck.Tick += delegate { stuck.Dispose(); foreach (Form f in Application.OpenForms.OfType<DataCompress>().ToList()) f.Close(); };
                stuck.Start();
                Menu(w, ButtonKeyList.mnuDataCompress);
                // Reached once the run returns normally, so the guard never fires after a complete
                // run.
                stuck.Dispose();
                Assert.Equal(1, Convert.ToInt32(AdminWindow.Scalar("select count(*) from WF_ActiveFlow")));
                byte[] instance = (byte[])AdminWindow.Scalar("select Instance from WF_ActiveFlow");
                // 0x78 opens a zlib stream with the usual 32 KB window, where the raw XML began
                // with '<'.
                Assert.Equal(0x78, instance[0]);
                Assert.Equal(0x78, ((byte[])AdminWindow.Scalar("select BinaryData from Table_WorkFlowRelease"))[0]);
            }
        }

        // The tools open the mail approval test; its check (internet: through the app server's shipped settings)
        // runs on its own thread, reports the missing IIS in a message box that closes, and hides the dialog, leaving
        // the admin usable; About opens.
        [Fact]
        public void AuditTestAndAboutOpen()
        {
            using (var folder = new MailLogFolder())
            using (var w = new AdminWindow())
            {
                // The shipped login config is copied into an AppServer folder under folder.Root,
                // where the internet check looks for the application server's settings.
                Directory.CreateDirectory(Path.Combine(folder.Root, "AppServer"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelsaRo.U8.Framework.Login.BO.config"),
                    Path.Combine(folder.Root, "AppServer", "SelsaRo.U8.Framework.Login.BO.config"));
                bool internet = true;
                // The intranet tool opens AuditTest with isInternet false.
                AdminWindow.OnDialogs(f => { internet = ((AuditTest)f).isInternet; f.Close(); });
                w.Tool(ButtonKeyList.btnIntranet);
                Assert.False(internet);

                AuditTest audit = null;
                // The internet path is started by clicking button4 on the AuditTest dialog.
                AdminWindow.OnDialogs(f => { audit = (AuditTest)f; AdminWindow.Find<Button>(f, "button4").PerformClick(); });
                string box = null;
                var ok = new Timer { Interval = 100 };
                // A separate timer watches for the message box by type name. It reads the private
                // msgbox_text field, then closes the box with OK on that form's own thread.
                ok.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().Name == "MessageBoxForm");
                    if (f != null) { ok.Dispose(); f.BeginInvoke((Action)delegate { box = (string)AdminWindow.Field(f, "msgbox_text"); f.DialogResult = DialogResult.OK; }); }
                };
                ok.Start();
                w.Tool(ButtonKeyList.btnInternet);
                // The text shown must match resource AuditTest.006 exactly.
                Assert.Equal(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.006"), box);
                Assert.True(audit.isInternet);
                Assert.False(audit.Visible);
                Assert.True(w.Form.Enabled);

                bool about = false;
                // The About form is recognised by its type name only.
                AdminWindow.OnDialogs(f => { about = f.GetType().Name == "AboutHelp"; f.Close(); });
                Menu(w, ButtonKeyList.mnuAbout);
                Assert.True(about);
            }
        }
    }
}
