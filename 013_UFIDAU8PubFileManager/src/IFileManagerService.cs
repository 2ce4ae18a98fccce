/*
 * Lists the operations the file service offers over remoting. Files are tracked by name with a
 * FileStatus, size and owner, and can be added, read, modified and deleted. References can come
 * from other database, account and year combinations. One account-year's files can be packaged and
 * unpacked elsewhere, and operator rights can be tested.
 */
using System;
using System.IO;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// 文件管理服务：FileManagerImp 在服务端实现，FileManagerClient 通过远程调用使用
    /// </summary>
    public interface IFileManagerService
    {
        FileStatus RequestStatus(string fileName);
        void SetFileStatus(string fileName, FileStatus filestatus);
        /// <summary>
        /// In the shown example caller, AddFile returns the server's name for the file. The caller
        /// copies the content to GetAccessoriesPath() plus that name, then sets FileStatus.Normal.
        /// </summary>
        string AddFile(string owner, long fileSize, string database, string account, int year);
        string AddFileCheck(string owner, long fileSize, string database, string account, int year, string fileguidname);
        string AddFileExtion(string fileName);
        void SetFileSize(string fileName, long fileSize);
        long GetFileSize(string FileName);
        bool DeleteFile(string fileName);
        bool DeleteRef(string fileName, string database, string account, int year);
        bool DeletedFile(string fileName);
        bool ModifyFile(string fileName, long currentSize);
        bool ForceModifyFile(string fileName, long currentSize, bool force);
        bool ReadFile(string fileName);
        string PackageFiles(string database, string account, int year, string passWord);
        bool UnpackageFiles(string database, string fileName, string account, int year, string passWord);
        string GetAccessoriesPath();
        void ClearRedundanceFiles(string database, string account, int year, string localFile);
        void CopyFileSQL(string fileName, string database, string account, string year);
        string AddFileModify(string fileName, string owner, long fileSize, FileStatus fileStatus, string database, string account, int year);
        void AddFileRecord(string fileName, string owner, long fileSize, FileStatus fileStatus, string database, string account, int year);
        bool AddRef(string fileName, string database, string account, int year);
        bool TestSecurity(string userName, string passWord, FileAccess access);
        DateTime GetFileUpLoadTime(string FileName);
        string GetFileOwer(string fileName);
    }
}
