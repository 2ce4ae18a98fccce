/*
 * Exercises AuditLogList's mail deletions against a throwaway mail-log folder: deleting checked
 * rows, purging attachment folders by a rule, and deleting all failed mails. Where a deletion asks
 * for confirmation, a timer answers Yes on whichever modal form is open. Folders are removed on a
 * worker thread, so the tests poll for up to five seconds before asserting on them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    // Deleting the checked mails removes their rows and their attachment folders; the rest stay.
    [Collection("admin")]
    public class MailDeleteTests
    {
        [Fact]
        public void DeletesCheckedRowsWithTheirAttachmentFolders()
        {
            using (var folder = new MailLogFolder())
            {
                // Adds two rows, i = 0 and i = 1, sent at 10:00:00.000 and 10:00:01.001. These
                // times match the two folder names below.
                folder.Add("SendMailSuccessMessageTable", 2, "2024-07-01");
                string attach = Path.Combine(folder.Root, "MessageCenter", "EmailAttachFile");
                // A mail's attachments lie in a folder named by its send time ("-" for ":" and " ").
                string[] dirs = { Path.Combine(attach, "2024-07-01-10-00-00.000"), Path.Combine(attach, "2024-07-01-10-00-01.001") };
                foreach (string d in dirs)
                {
                    Directory.CreateDirectory(d);
                    File.WriteAllText(Path.Combine(d, "a.txt"), "x");
                }
                // Only row 1 points at an attachment file, which lies in dirs[0]. No row refers to
                // dirs[1].
                EngineLogBook.SqLiteExecuteNonQuery("update SendMailSuccessMessageTable set sendmailAttachmentFiles='" + Path.Combine(dirs[0], "a.txt") + "' where ID=1");

                // Node 4 lists the success mails.
                AuditLogList list = new AuditLogList("", "4", 4, "");
                // Rows come newest first: row 1 is the mail sent at 10:00:00.
                list.ultraGrid1.Rows[1].Cells["isSelected"].Value = true;
                // Each tick sets Yes on the first modal form it finds. The timer runs for the
                // whole of the DeleteLogs call.
                Timer yes = new Timer { Interval = 200 };
                yes.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Modal) { f.DialogResult = DialogResult.Yes; return; }
                };
                yes.Start();
                list.DeleteLogs("SendMailSuccessMessageTable");
                yes.Stop();

                // One row is left, and the next assertion shows it is ID 2, the unchecked mail.
                Assert.Equal(1, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailSuccessMessageTable", ""));
                Assert.Equal(2, EngineLogBook.SqLiteExecuteGetID("select ID from SendMailSuccessMessageTable", ""));
                // The folders go on a worker thread.
                for (int i = 0; i < 50 && Directory.Exists(dirs[0]); i++) System.Threading.Thread.Sleep(100);
                // The checked row's folder is gone, while the unchecked row's folder remains.
                Assert.False(Directory.Exists(dirs[0]));
                Assert.True(Directory.Exists(dirs[1]));
            }
        }

        // Purging attachments by a rule removes the folders the rule matches and keeps the others.
        [Fact]
        public void PurgeByRuleRemovesOnlyTheMatchingAttachmentFolders()
        {
            using (var folder = new MailLogFolder())
            {
                string attach = Path.Combine(folder.Root, "MessageCenter", "EmailAttachFile");
                // This name puts a dash before the milliseconds, unlike the dot used in the first
                // test, and its date lies years back.
                string old = Path.Combine(attach, "2020-01-02-10-00-00-000");
                // This folder is named by the current time, so it falls on the kept side of the
                // rule.
                string recent = Path.Combine(attach, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "-000");
                foreach (string d in new[] { old, recent })
                {
                    Directory.CreateDirectory(d);
                    File.WriteAllText(Path.Combine(d, "a.txt"), "x");
                }
                // No log rows are added in this test, so only the folders are in play.
                new AuditLogList("", "4", 4, "").DeleteAllAttacheFilesLogsAllContain("TotalDays:>=:30");
                // Polls up to 50 times at 100 ms intervals (five seconds) to give the purge time
                // to finish.
                for (int i = 0; i < 50 && File.Exists(Path.Combine(old, "a.txt")); i++) System.Threading.Thread.Sleep(100);
                Assert.False(File.Exists(Path.Combine(old, "a.txt")));
                Assert.True(File.Exists(Path.Combine(recent, "a.txt")));
            }
        }

        // Deleting all failed mails empties the failed table (its attachment folders with it) and leaves the others.
        [Fact]
        public void DeleteAllFailedEmptiesOnlyTheFailedTable()
        {
            using (var folder = new MailLogFolder())
            {
                folder.Add("SendMailSuccessMessageTable", 2, "2024-07-02");
                // Three failed rows sit beside two success rows, so the test can show that only
                // the failed table empties.
                folder.Add("SendMailFailedMessageTable", 3, "2024-07-03");
                Timer yes = new Timer { Interval = 200 };
                yes.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.Modal) { f.DialogResult = DialogResult.Yes; return; }
                };
                yes.Start();
                // Node 5 is the failed-mail list.
                new AuditLogList("", "5", 5, "").DeleteAllFailedLogs();
                yes.Stop();
                Assert.Equal(0, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailFailedMessageTable", ""));
                // The success table keeps both of its rows.
                Assert.Equal(2, EngineLogBook.SqLiteExecuteGetID("select count(*) from SendMailSuccessMessageTable", ""));
            }
        }
    }
}
