// Example caller of the file manager: does the part of the programs that use FileManagerClient
// (file operations, package/unpackage) and the task server's calls of the COM TrashFileCleaner.
//   FileManagerExample files <host:port> <database> <account> <year> <local file>
//   FileManagerExample delete <host:port> <database> <account> <year> <server file name>
//   FileManagerExample package <host:port> <database> <account> <year> <to account> <to year> [password]
//   FileManagerExample clean "<xml of the task>"
using System;
using System.IO;
using UFIDA.U8.Pub.FileManager;

static class Program
{
    static int Main(string[] a)
    {
        if (a.Length > 0 && a[0] == "clean")
        {
            var cleaner = new TrashFileCleaner();
            Console.WriteLine(cleaner.CleanOnTaskSvr(a[1]));
            Console.WriteLine(cleaner.Alert(a[1]));
            return 0;
        }
        var client = new FileManagerClient();
        client.SetServerInfoStr(a[1]);
        IFileManagerService fm = client.Server;
        string db = a[2], acc = a[3];
        int year = int.Parse(a[4]);
        if (a[0] == "delete")
        {
            Console.WriteLine("drop the reference of " + acc + "/" + year + ": " + fm.DeleteRef(a[5], db, acc, year) + ", " + fm.RequestStatus(a[5]));
            return 0;
        }
        if (a[0] == "package")
        {
            string package = fm.PackageFiles(db, acc, year, a.Length > 7 ? a[7] : null);
            Console.WriteLine("packaged " + acc + "/" + year + " into " + package + ", " + fm.GetFileSize(package) + " bytes");
            Console.WriteLine("unpackaged into " + a[5] + "/" + a[6] + ": " + fm.UnpackageFiles(db.Split('@')[0] + "@" + a[5], package, a[5], int.Parse(a[6]), a.Length > 7 ? a[7] : null));
            return 0;
        }
        // Add: the server names the file (locked while it is written), the client puts it there and frees it.
        long size = new FileInfo(a[5]).Length;
        string name = fm.AddFile("example", size, db, acc, year);
        File.Copy(a[5], fm.GetAccessoriesPath() + name);
        Console.WriteLine("added " + name + ": " + fm.RequestStatus(name));
        fm.SetFileStatus(name, FileStatus.Normal);
        Console.WriteLine("after upload: " + fm.RequestStatus(name) + ", " + fm.GetFileSize(name) + " bytes, owner " + fm.GetFileOwer(name));
        Console.WriteLine("read: " + fm.ReadFile(name) + ", " + fm.RequestStatus(name));
        Console.WriteLine("modify while read: " + fm.ModifyFile(name, size + 1));
        fm.SetFileStatus(name, FileStatus.Normal);
        Console.WriteLine("modify: " + fm.ModifyFile(name, size + 1) + ", " + fm.GetFileSize(name) + " bytes, " + fm.RequestStatus(name));
        fm.SetFileStatus(name, FileStatus.Normal);
        Console.WriteLine("reference from " + acc + "/" + (year + 1) + ": " + fm.AddRef(name, db, acc, year + 1));
        Console.WriteLine("drop that reference: " + fm.DeleteRef(name, db, acc, year + 1) + ", " + fm.RequestStatus(name));
        return 0;
    }
}
