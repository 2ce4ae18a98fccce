using System;
using UFIDA.U8.Pub.FileManager;
using Xunit;

namespace FileManager.Tests
{
    // The cleanings reach the account databases on the SQL Server stand-in (account 001, 2024).
    [Collection("file server")]
    public class CleaningTests
    {
        readonly FileServer s;
        public CleaningTests(FileServer server) { s = server; }

        // The service's timed cleaning (012 FileCleaner.DoCleaning, the timer's callback) reads the
        // accounts from UFSystem and has 013's cleaner keep what each account references.
        [Fact]
        public void TimedCleaningKeepsWhatTheAccountReferences()
        {
            string kept = s.Add("001", 2024, "k"), dropped = s.Add("001", 2024, "d");
            s.Reference(kept);
            Type cleaner = typeof(FileManagerBGServices).Assembly.GetType("UFIDA.U8.Pub.FileManager.FileCleaner");
            var callback = (System.Threading.TimerCallback)Delegate.CreateDelegate(typeof(System.Threading.TimerCallback),
                Activator.CreateInstance(cleaner, FileManagerBGServices.log), "DoCleaning");
            callback(null);
            s.WaitForCleaning();
            Assert.True(s.OnDisk(kept));
            Assert.False(s.OnDisk(dropped));
        }

        // The task server's clean of one account and year through the COM TrashFileCleaner, then its report.
        [Fact]
        public void TaskServerCleanAndAlert()
        {
            string kept = s.Add("001", 2024, "k"), dropped = s.Add("001", 2024, "d");
            s.Reference(kept);
            string xml = "<task AppServer='localhost' ConnString='" + FileServer.SqlServer + "' account='001' year='2024' DataSource='U8SERVER'/>";
            var trash = new TrashFileCleaner();
            Assert.Contains("success=\"0\"", trash.CleanOnTaskSvr(xml));
            s.WaitForCleaning();
            Assert.True(s.OnDisk(kept));
            Assert.False(s.OnDisk(dropped));
            Assert.Contains("success='1'", trash.Alert(xml));
        }
    }
}
