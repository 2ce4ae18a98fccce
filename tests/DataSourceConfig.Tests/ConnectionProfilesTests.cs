/*
 * Tests the profile dialog end to end. Each test instance gets its own Install, so it starts with
 * no profiles. Ui's reflection helpers call the dialog's private menu commands and set its
 * controls, and Ui.Run hands every modal window those commands open to the queued handlers in
 * turn. The results are checked twice: in the dialog's list view and in the profiles ConfigFromXML
 * reads back from disk. The close step captures console output and polls it until the restart line
 * appears.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SelsaRo.U8.Framework.DataSourceConfig.BO;
using SelsaRo.U8.Framework.DataSourceConfig.UI;
using Xunit;

namespace DataSourceConfig.Tests
{
    public class ConnectionProfilesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh install
        /// folder and registry key; Dispose deletes that folder.
        /// </summary>
        readonly Install install = new Install();

        public void Dispose() { install.Dispose(); }

        /// <summary>
        /// The profile code is in the item's Text and the server name in SubItems[1], as the
        /// assertions below read them.
        /// </summary>
        static ListView List(ConnectionProfiles f) { return Ui.Field<ListView>(f, "lvDataSource"); }

        static void Select(ConnectionProfiles f, string code)
        {
            // Selects only the item whose code matches and clears every other selection, so the
            // next menu command acts on that one profile.
            foreach (ListViewItem li in List(f).Items) li.Selected = li.Text == code;
        }

        static void WaitFor(Func<bool> done)
        {
            // Up to 200 polls 25 ms apart (about 5 s). The final assert turns a condition that
            // never comes true into a failure instead of a hang.
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(25);
            Assert.True(done());
        }

        // Add, edit, set the default and delete profiles in the dialog; closing after a change restarts the
        // app server with the task service on the default profile.
        [Fact]
        public void ProfilesAreListedAddedEditedMadeDefaultDeletedAndTheServerRestartsOnClose()
        {
            var f = new ConnectionProfiles();
            f.Show();
            // Each Add opens the profile dialog; the handler fills code A or B, server srvA or
            // srvB, user sa, password pwA or pwB and timeout 15, then submits.
            foreach (var code in new[] { "A", "B" })
                Ui.Run(() => Ui.Call(f, "MenuCommand", "Add"),
                    d => { Ui.Fill(d, code, "srv" + code, "sa", "pw" + code, "15"); Ui.Click(d, "cmdSubmit"); });
            Assert.Equal(new[] { "A", "B" }, new[] { List(f).Items[0].Text, List(f).Items[1].Text });
            Assert.Equal("srvB", List(f).Items[1].SubItems[1].Text);
            // The first profile added becomes the default, and its check box shows that.
            Assert.Equal("A", ConfigFromXML.GetDefaultDataSource());
            Assert.True(List(f).Items[0].Checked);

            Select(f, "B");
            // Null arguments to Fill leave those boxes as they were, so only the server and the
            // timeout change.
            Ui.Run(() => Ui.Call(f, "MenuCommand", "Update"),
                d => { Ui.Fill(d, null, "srvB2", null, null, "20"); Ui.Click(d, "cmdSubmit"); });
            var b = (DataSourceInfo)new ConfigFromXML().GetConfigFromXML()["B"];
            Assert.Equal("srvB2", b.ServerName);
            Assert.Equal(20, b.ConnectTimeout);
            Assert.Equal("pwB", b.Password); // the untouched password box keeps the stored password

            // Checking B's box makes B the default and unchecks A, so at most one item stays
            // checked.
            List(f).Items[1].Checked = true;
            Assert.Equal("B", ConfigFromXML.GetDefaultDataSource());
            Assert.False(List(f).Items[0].Checked);

            // Deleting the default leaves the first profile as the new default.
            Select(f, "B");
            // Delete asks for confirmation in a message box; answering Yes lets it go ahead.
            Ui.Run(() => Ui.Call(f, "MenuCommand", "Delete"), Ui.Box("U8.AA.AppServerConfig.IsDeleteDsi", DialogResult.Yes));
            HybridDictionary left = new ConfigFromXML().GetConfigFromXML();
            // The keys are copied into an ArrayList so they can be compared as an array.
            Assert.Equal(new object[] { "A" }, new ArrayList(left.Keys).ToArray());
            Assert.Single(List(f).Items);
            Assert.Equal("A", ConfigFromXML.GetDefaultDataSource());
            Assert.True(List(f).Items[0].Checked);

            var console = new System.IO.StringWriter();
            TextWriter was = Console.Out;
            // Synchronized, because the restart lines may be written from another thread while
            // WaitFor reads the text.
            Console.SetOut(TextWriter.Synchronized(console));
            try
            {
                f.Close();
                WaitFor(() => console.ToString().Contains("app server: restarted"));
            }
            finally { Console.SetOut(was); }
            // Removing \r makes the comparison independent of the platform's line ending.
            Assert.Equal("app server: TaskService uses data source A\napp server: restarted\n", console.ToString().Replace("\r", ""));
        }
    }
}
