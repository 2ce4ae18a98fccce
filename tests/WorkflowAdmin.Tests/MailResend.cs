/*
 * Drives the admin UI's mail-log resend against SQLite tables prepared by MailLogFolder, which is
 * disposed at the end of each test. Each test points the folder's mail account at an SMTP port,
 * seeds rows into the failed or success table, opens an AuditLogList, ticks isSelected cells in
 * its grid, and then calls ReSendMails or ReSetResendMailSelect. Those calls block while forms are
 * open, so a 200 ms WinForms Timer, whose Tick can only run while the call pumps messages, finds
 * the forms and closes or fills them in. Results are checked by row counts through EngineLogBook
 * and by files the SMTP sink adds.
 */
using System;
using System.IO;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    // The checked failed mail is sent again through the mail account of ufmail8's setup (the SMTP sink that
    // .ci/test starts) and its row moves to the success table; the result box is shown.
    [Collection("admin")]
    public class MailResendTests
    {
        [Fact]
        public void ResendsTheCheckedMailAndMovesItsRow()
        {
            string sinkPort = Environment.GetEnvironmentVariable("SMTP_SINK_PORT");
            string sinkDir = Environment.GetEnvironmentVariable("SMTP_SINK_DIR");
            // The assert gives a clear message when the sink variables are not set.
            Assert.False(string.IsNullOrEmpty(sinkPort), "the SMTP sink is not running (SMTP_SINK_PORT)");
            using (var folder = new MailLogFolder())
            {
                folder.UseMailAccount(sinkPort);
                // This seeds two failed rows. Only one is resent, so one row stays behind.
                folder.Add("SendMailFailedMessageTable", 2, "2024-06-01");
                // A snapshot of the sink folder; new mails are found by comparing against it.
                string[] before = Directory.GetFiles(sinkDir);

                AuditLogList failed = new AuditLogList("", "5", 5, "");
                // The asserts below show that the second grid row holds the u0 mail.
                failed.ultraGrid1.Rows[1].Cells["isSelected"].Value = true;
                Timer close = new Timer { Interval = 200 };
                string shown = null;
                // Closing the box lets ReSendMails return. The shown flag records that the box was
                // found and had controls.
                close.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is sendinfobox) { shown = f.Controls.Count > 0 ? "shown" : ""; f.Close(); break; }
                };
                // The timer must start before the blocking call, and it is stopped right after so
                // it cannot tick later.
                close.Start();
                failed.ReSendMails("SendMailFailedMessageTable");
                close.Stop();

                Assert.Equal("shown", shown);
                // One failed row is left, and the resent mail now sits in the success table under
                // its address.
                Assert.Equal(1, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailFailedMessageTable", ""));
                Assert.Equal(1, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailSuccessMessageTable where sendmailAddress='u0@example.test'", ""));
                // Only files that were not in the snapshot count.
                string[] received = Array.FindAll(Directory.GetFiles(sinkDir), f => Array.IndexOf(before, f) < 0);
                Assert.Single(received);
                Assert.Contains("u0@example.test", File.ReadAllText(received[0]));

                // A receiver that is no address fails SendMailByNet for that mail alone: the pass goes on to its end.
                EngineLogBook.SqLiteExecuteNonQuery("update SendMailFailedMessageTable set sendmailAddress='u1 at example.test'");
                // A new list reloads the rows. Only one failed row is left, so it is now row 0.
                failed = new AuditLogList("", "5", 5, "");
                failed.ultraGrid1.Rows[0].Cells["isSelected"].Value = true;
                shown = null;
                close.Start();
                failed.ReSendMails("SendMailFailedMessageTable");
                close.Stop();
                // The box still shows, so the pass reached its end despite the bad address.
                Assert.Equal("shown", shown);
            }
        }

        // Resending from the all-mail list resolves each checked row's own table: a failed row after a success row
        // still moves to the success table.
        [Fact]
        public void ResendFromAllMailsMovesEachFailedRow()
        {
            string sinkPort = Environment.GetEnvironmentVariable("SMTP_SINK_PORT");
            Assert.False(string.IsNullOrEmpty(sinkPort), "the SMTP sink is not running (SMTP_SINK_PORT)");
            using (var folder = new MailLogFolder())
            {
                folder.UseMailAccount(sinkPort);
                // One success row and one failed row, both of which are checked below.
                folder.Add("SendMailSuccessMessageTable", 1, "2024-06-03");
                folder.Add("SendMailFailedMessageTable", 1, "2024-06-02");

                AuditLogList all = new AuditLogList("", "2", 2, "");
                all.ultraGrid1.Rows[0].Cells["isSelected"].Value = true;
                all.ultraGrid1.Rows[1].Cells["isSelected"].Value = true;
                Timer close = new Timer { Interval = 200 };
                close.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is sendinfobox) { f.Close(); break; }
                };
                close.Start();
                // "alltable" makes ReSendMails look up each row's own table.
                all.ReSendMails("alltable");
                close.Stop();

                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailFailedMessageTable", ""));
                // Two rows: the original success row plus the moved failed one. Resending the
                // success row adds no row.
                Assert.Equal(2, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailSuccessMessageTable", ""));
            }
        }

        // A send that fails the way a delete rule (MsgCenterSendMail.XML) names for the recipient's mail domain
        // removes the mail instead of keeping it for another try.
        [Fact]
        public void FailureNamedByARuleForTheRecipientRemovesTheMail()
        {
            using (var folder = new MailLogFolder())
            {
                // Nothing listens on port 9 of this machine: the send fails.
                folder.UseMailAccount("9");
                // The rule matches recipients in the @nouser.test domain and names the failure
                // text.
                File.WriteAllText(Path.Combine(folder.Root, "MessageCenter", "MsgCenterSendMail.XML"), "<MsgCenterSendMail><mailDealWith>"
                    + "<ReveiveMailNotExist mailExition='@nouser.test' mailServer='' ReturnMessage='could not be sent'/></mailDealWith></MsgCenterSendMail>");
                folder.Add("SendMailFailedMessageTable", 1, "2024-06-04");
                EngineLogBook.SqLiteExecuteNonQuery("update SendMailFailedMessageTable set sendmailAddress='u0@nouser.test'");

                AuditLogList failed = new AuditLogList("", "5", 5, "");
                failed.ultraGrid1.Rows[0].Cells["isSelected"].Value = true;
                Timer close = new Timer { Interval = 200 };
                close.Tick += delegate
                {
                    // Any modal form is closed, whichever one the failing pass shows.
                    foreach (Form f in Application.OpenForms)
                        if (f.Modal) { f.Close(); break; }
                };
                close.Start();
                failed.ReSendMails("SendMailFailedMessageTable");
                close.Stop();

                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailFailedMessageTable", ""));
                // The mail is in neither table: it was removed, not moved.
                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailSuccessMessageTable", ""));
            }
        }

        // Edit and resend one: the checked mail opens ResetResendMail, whose edited recipient gets the mail, and the
        // row moves to the success table.
        [Fact]
        public void EditedMailGoesToTheEditedRecipient()
        {
            string sinkPort = Environment.GetEnvironmentVariable("SMTP_SINK_PORT");
            string sinkDir = Environment.GetEnvironmentVariable("SMTP_SINK_DIR");
            Assert.False(string.IsNullOrEmpty(sinkPort), "the SMTP sink is not running (SMTP_SINK_PORT)");
            using (var folder = new MailLogFolder())
            {
                folder.UseMailAccount(sinkPort);
                folder.Add("SendMailFailedMessageTable", 1, "2024-06-05");
                // The row's own smtpPort is set to the sink, so the edited resend reaches it.
                EngineLogBook.SqLiteExecuteNonQuery("update SendMailFailedMessageTable set smtpPort=" + sinkPort);
                string[] before = Directory.GetFiles(sinkDir);

                AuditLogList failed = new AuditLogList("", "5", 5, "");
                failed.ultraGrid1.Rows[0].Cells["isSelected"].Value = true;
                bool edited = false;
                Timer answer = new Timer { Interval = 200 };
                // The tick first closes any other modal form. The first time ResetResendMail
                // appears, the tick writes the new receiver into its private text box through
                // reflection and clicks resend; on a later tick it closes the form.
                answer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (!(f is ResetResendMail) && f.Modal) { f.Close(); return; }
                    foreach (Form f in Application.OpenForms)
                        if (f is ResetResendMail)
                        {
                            if (edited) { f.Close(); return; }
                            edited = true;
                            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                            ((TextBox)typeof(ResetResendMail).GetField("textBoxReceiver", flags).GetValue(f)).Text = "edited@example.test";
                            ((Button)typeof(ResetResendMail).GetField("buttonResendMail", flags).GetValue(f)).PerformClick();
                            return;
                        }
                };
                answer.Start();
                // The call returns only after the edit form and any message box are closed by the
                // timer.
                failed.ReSetResendMailSelect("SendMailFailedMessageTable");
                answer.Stop();

                Assert.True(edited);
                string[] received = Array.FindAll(Directory.GetFiles(sinkDir), f => Array.IndexOf(before, f) < 0);
                Assert.Single(received);
                Assert.Contains("edited@example.test", File.ReadAllText(received[0]));
                // After the edited resend, the row has left the failed table.
                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailFailedMessageTable", ""));
            }
        }
    }
}
