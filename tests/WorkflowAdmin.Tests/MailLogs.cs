/*
 * Gives each mail-log test an install folder of its own. MailLogFolder points the registry's
 * install-path value at a fresh temp directory and creates the message-center tables there. On
 * Dispose it restores the saved value and deletes the directory. Add seeds rows whose send times
 * and addresses encode their index, so the ordering is predictable. MailLogTests then opens
 * AuditLogList on the mail nodes and checks row counts and paging, driving private buttons and
 * text boxes by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    /// <summary>
    /// An install folder of its own for a test (the registry's install path, restored afterwards), holding the
    /// message center's mail-log file made by the admin's own CREATE statements.
    /// </summary>
    public sealed class MailLogFolder : IDisposable
    {
        const string KeyPath = @"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath";
        /// <summary>
        /// Null when the key or its default value was absent. In that case Dispose deletes the
        /// value instead of restoring it.
        /// </summary>
        readonly object savedPath;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "wfadmin-" + Guid.NewGuid().ToString("N"));

        public MailLogFolder()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
                savedPath = key?.GetValue("");
            // The MessageCenter subfolder and the redirected registry value are both in place
            // before the tables are created.
            Directory.CreateDirectory(Path.Combine(Root, "MessageCenter"));
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
                key.SetValue("", Root);
            // Blocks on the task's Result, and the table creation must report true.
            Assert.True(AuditLogList.InsertMessageCenterDBTableAndDefaultColumnSqlLite().Result);
        }

        public void Add(string table, int count, string day)
        {
            for (int i = 0; i < count; i++)
                EngineLogBook.SqLiteExecuteNonQuery("insert into " + table + "(smtpServer,smtpPort,sendmailaccount,sendmailFrom,sendmailAddress,"
                    + "sendmailContend_type,sendmailContendValue,sendmailTopic,sendmailCharset,sendmailError,sendmailSenderName,sendmailAttachmentFiles,"
                    + "SendMailDateTime,SendCount) values('127.0.0.1',25,'a@example.test','a@example.test','u" + i + "@example.test','text/plain',"
                    + "'body','topic " + i + "','utf-8','','admin','','" + day + " 10:00:" + (i % 60).ToString("00") + "." + i.ToString("000") + "',1)");
        }

        /// <summary>
        /// The mail account of ufmail8's setup (a settings file in this folder) on the SMTP server at 127.0.0.1:port, and the
        /// admin's first-use flag set so that mails go through SendMailByNet.
        /// </summary>
        public void UseMailAccount(string smtpPort)
        {
            string ini = Path.Combine(Root, "ufmail8.ini");
            File.WriteAllText(ini, "Setup=1\nSmtp=127.0.0.1\nSmtpPort=" + smtpPort + "\nUser=a@example.test\nUserAddr=a@example.test\nCharset=utf-8\nSSL=0\nSenderName=admin\n");
            // The environment variable is process-wide, so later code in the same test process
            // sees this settings file.
            Environment.SetEnvironmentVariable("UFMAIL8_SETTINGS", ini);
            UFIDA.U8.Pub.MessageCenter.MailSender.SetEmailRegistry("SendMailByNetSendMailAdmin", "1");
        }

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                // DeleteValue with false does not throw when the value is already absent.
                if (savedPath != null) key.SetValue("", savedPath);
                else key.DeleteValue("", false);
            }
            Directory.Delete(Root, true);
        }
    }

    // The log tree's mail nodes open AuditLogList on the all (2), success (4), failed (5) and
    // recipient-not-found (6) mails of the mail-log file, with paging.
    [Collection("admin")]
    public class MailLogTests
    {
        /// <summary>
        /// Looks up the private Button field by name and raises its Click.
        /// </summary>
        static void Click(AuditLogList list, string button)
        {
            ((Button)typeof(AuditLogList).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list)).PerformClick();
        }

        [Fact]
        public void MailNodesOpenTheirListsPageByPage()
        {
            using (var folder = new MailLogFolder())
            {
                folder.Add("SendMailSuccessMessageTable", 3, "2024-05-01");
                folder.Add("SendMailFailedMessageTable", 57, "2024-05-02");
                folder.Add("SendMailUserNotFoundMessageTable", 2, "2024-05-03");

                // The all-mails node spans every table: 3 + 57 + 2 = 62.
                Assert.Equal(62, new AuditLogList("", "2", 2, "").ultraGrid1.Rows.Count);
                Assert.Equal(3, new AuditLogList("", "4", 4, "").ultraGrid1.Rows.Count);
                Assert.Equal(2, new AuditLogList("", "6", 6, "").ultraGrid1.Rows.Count);

                AuditLogList failed = new AuditLogList("", "5", 5, "");
                // The 57 failed rows split into a first page of 50 and a second page of 7.
                Assert.Equal(50, failed.ultraGrid1.Rows.Count);
                Click(failed, "btnNext");
                Assert.Equal(7, failed.ultraGrid1.Rows.Count);
                // Rows run newest first, so page 2 holds i = 6 down to 0 and starts with u6.
                Assert.Equal("u6@example.test", failed.ultraGrid1.Rows[0].Cells["sendmailAddress"].Value);
                Click(failed, "btnNext");
                // Clicking Next on the last page stays on that page.
                Assert.Equal(7, failed.ultraGrid1.Rows.Count);
                Click(failed, "btnFrist");
                Assert.Equal(50, failed.ultraGrid1.Rows.Count);
                // Back on page 1, the newest row, i = 56, comes first.
                Assert.Equal("u56@example.test", failed.ultraGrid1.Rows[0].Cells["sendmailAddress"].Value);

                // Page size 20, go to page 2; then the last page.
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                ((TextBox)typeof(AuditLogList).GetField("txtPagesize", flags).GetValue(failed)).Text = "20";
                ((TextBox)typeof(AuditLogList).GetField("txtTurnPage", flags).GetValue(failed)).Text = "2";
                Click(failed, "btnGo");
                Assert.Equal(20, failed.ultraGrid1.Rows.Count);
                // With 20 rows per page, page 1 holds i = 56 down to 37, so page 2 starts at i =
                // 36.
                Assert.Equal("u36@example.test", failed.ultraGrid1.Rows[0].Cells["sendmailAddress"].Value);
                Click(failed, "btnLast");
                // 57 = 20 + 20 + 17, so the last page holds 17 rows.
                Assert.Equal(17, failed.ultraGrid1.Rows.Count);
            }
        }
    }
}
