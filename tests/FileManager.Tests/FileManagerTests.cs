/*
 * Tests the file manager service through the shared FileServer fixture. Every class in the "file
 * server" collection uses the same service and files, so each test works in accounts of its own
 * (601/602, 701/702, 801/802). s.Fm is the remote service reached through FileManagerClient; s.Sql
 * queries the service's SQLite tables directly, and s.OnDisk checks the Accessories folder. A file
 * added by AddFile stays in Reading status until the caller writes it and sets it to Normal, as
 * FileServer.Add does.
 */
using System.IO;
using UFIDA.U8.Pub.FileManager;
using Xunit;

namespace FileManager.Tests
{
    [Collection("file server")]
    public class FileManagerTests
    {
        readonly FileServer s;
        public FileManagerTests(FileServer server) { s = server; }

        // The service answers FileManagerClient: add, read and modify under the status lock, reference, delete.
        [Fact]
        public void ServesFileOperationsWithStatusLocks()
        {
            // The server chooses and returns the file's name. Size 5 matches the five characters
            // of "hello" written below.
            string name = s.Fm.AddFile("tester", 5, FileServer.Db, "601", 2024);
            Assert.Equal(FileStatus.Reading, s.Fm.RequestStatus(name));
            File.WriteAllText(Path.Combine(s.Accessories, name), "hello");
            s.Fm.SetFileStatus(name, FileStatus.Normal);
            Assert.Equal("tester", s.Fm.GetFileOwer(name));

            // ReadFile takes the read lock; ModifyFile is refused until the status is set back to
            // Normal.
            Assert.True(s.Fm.ReadFile(name));
            Assert.False(s.Fm.ModifyFile(name, 9));          // locked while read
            s.Fm.SetFileStatus(name, FileStatus.Normal);
            // The size given to ModifyFile (9) becomes the stored file size.
            Assert.True(s.Fm.ModifyFile(name, 9));
            Assert.Equal(9, s.Fm.GetFileSize(name));
            s.Fm.SetFileStatus(name, FileStatus.Normal);

            // A second reference, for 601 in 2025, is added and then removed again.
            Assert.True(s.Fm.AddRef(name, FileServer.Db, "601", 2025));
            Assert.True(s.Fm.DeleteRef(name, FileServer.Db, "601", 2025));
            Assert.Equal(FileStatus.Normal, s.Fm.RequestStatus(name));   // still referenced by 2024
            // Deleting a reference that was never there still returns true and leaves the status
            // unchanged.
            Assert.True(s.Fm.DeleteRef(name, FileServer.Db, "602", 2024));
            Assert.Equal(FileStatus.Normal, s.Fm.RequestStatus(name));   // 602 held no reference
            // CopyFileSQL takes the name in braces and the year as a string. It adds a 602/2024
            // reference, so the file has two SubFileTable rows.
            s.Fm.CopyFileSQL("{" + name + "}", FileServer.Db, "602", "2024");
            Assert.Equal(2, s.Sql("select count(*) from SubFileTable s join MainFileInfoTable m on m.id = s.id where m.FileName = ?", name));
            Assert.True(s.Fm.DeleteRef(name, FileServer.Db, "602", 2024));
            // Once the last reference is gone the status is Deleting; DeletedFile then finishes
            // the delete and removes the file from disk.
            Assert.True(s.Fm.DeleteRef(name, FileServer.Db, "601", 2024));
            Assert.Equal(FileStatus.Deleting, s.Fm.RequestStatus(name));
            Assert.True(s.Fm.DeletedFile(name));
            Assert.Equal(FileStatus.NotExist, s.Fm.RequestStatus(name));
            Assert.False(s.OnDisk(name));
        }

        // A year's files packaged into one zip (with a password) and unpackaged into another account and year.
        [Fact]
        public void PackagesAndUnpackagesAYearsFiles()
        {
            string a = s.Add("701", 2024, "first"), b = s.Add("701", 2024, "second");
            // Both of account 701's 2024 files go into one zip with password pw, written into
            // Accessories.
            string package = s.Fm.PackageFiles(FileServer.Db, "701", 2024, "pw");
            Assert.True(s.OnDisk(package));
            // File a is deleted from disk, so unpackaging has to restore it from the zip.
            File.Delete(Path.Combine(s.Accessories, a));

            // Unpackaging consumes the zip: it is no longer on disk afterwards.
            Assert.True(s.Fm.UnpackageFiles(FileServer.Db, package, "702", 2025, "pw"));
            Assert.False(s.OnDisk(package));
            Assert.Equal("first", File.ReadAllText(Path.Combine(s.Accessories, a)));
            // Both names now have a reference row for account 702, year 2025.
            Assert.Equal(2, s.Sql("select count(*) from SubFileTable s join MainFileInfoTable m on m.id = s.id"
                + " where s.Account = '702' and s.[Year] = 2025 and m.FileName in (?, ?)", a, b));
        }

        // The server's cleaner: files the list names are kept, the account's others deleted, status 4 and 5
        // purged in any account; an "#EMPTY#" list deletes all of the account's files.
        [Fact]
        public void CleanerKeepsListedDeletesOthersAndPurgesDeleted()
        {
            string kept = s.Add("801", 2024, "k"), unlisted = s.Add("801", 2024, "u"), other = s.Add("802", 2024, "o");
            string deleting = s.Add("802", 2024, "d"), deleted = s.Add("802", 2024, "x");
            // Two files of account 802 are put into the statuses the cleaner purges: one through
            // DeleteFile, the other set to Deleted directly.
            s.Fm.DeleteFile(deleting);
            s.Fm.SetFileStatus(deleted, FileStatus.Deleted);
            string list = Path.Combine(s.Root, "list.txt");
            // The list names only the file to keep, one name per line.
            File.WriteAllText(list, kept + "\r\n");

            // The clean is started through the client; the server works on a thread of its own,
            // and WaitForCleaning waits for it.
            s.Client.ClearRedundanceFiles(FileServer.Db, "801", 2024, list);
            s.WaitForCleaning();
            Assert.True(s.OnDisk(kept));
            // The kept file keeps exactly its one reference row.
            Assert.Equal(1, s.Sql("select count(*) from SubFileTable where id = (select id from MainFileInfoTable where FileName = ?)", kept));
            Assert.False(s.OnDisk(unlisted));
            Assert.Equal(0, s.Sql("select count(*) from MainFileInfoTable where FileName = ?", unlisted));
            // The account 802 file in Normal status is outside the cleaned account and stays.
            Assert.True(s.OnDisk(other));
            Assert.False(s.OnDisk(deleting));
            Assert.False(s.OnDisk(deleted));
            Assert.Equal(0, s.Sql("select count(*) from MainFileInfoTable where FileStatus in (4, 5)"));

            // The #EMPTY# marker stands for an empty list, so nothing of account 801 is kept.
            File.WriteAllText(list, "#EMPTY#\r\n");
            s.Client.ClearRedundanceFiles(FileServer.Db, "801", 2024, list);
            s.WaitForCleaning();
            Assert.False(s.OnDisk(kept));
            Assert.True(s.OnDisk(other));
        }
    }
}
