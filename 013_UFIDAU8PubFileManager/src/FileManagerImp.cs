/*
 * Keeps a file store in step with an OLE DB catalog: a main table holds one row per stored file
 * (name, owner, size, status byte) and a sub table holds its references, keyed by id plus
 * database, account and year. The methods open a fresh connection from connStr for each call and
 * build their SQL in the shared oleDbMainCommand field, which each public method replaces at the
 * start and sets to null in its finally block. Callers move a file through statuses with
 * RequestStatus, SetFileStatus, ReadFile and ModifyFile, and add or drop references with AddRef,
 * DeleteRef and CopyFileSQL. PackageFiles compresses an account/year's files into one archive, and
 * UnpackageFiles expands one back and registers its entries. Physical files sit under serverPath,
 * reached through GetAccessoriesPath, while old .rar packages are swept on thread-pool threads
 * from a folder under the path read from the registry.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Security.Principal;
using System.Xml;
using System.Data.OleDb;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SelsaRo.U8.Framework.ZipLib;
using Microsoft.Win32;
using log4net;
using System.Threading;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote callers reach the instance through a proxy and
    /// its fields stay on the host side. Because every database method writes oleDbMainCommand,
    /// calls on one instance run correctly only one at a time. A method that calls another database
    /// method, as ForceModifyFile does, does so only between its own uses of the field.
    /// </summary>
    public class FileManagerImp : MarshalByRefObject, IFileManagerService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileManagerImp));
        /// <summary>
        /// Must be set through ConnStr before any database method is called. Each call builds a new
        /// OleDbConnection from it and closes it in finally.
        /// </summary>
        private string connStr;
        /// <summary>
        /// Root folder of the stored files. GetAccessoriesPath appends a backslash, and callers
        /// then add a bare file name to it.
        /// </summary>
        private string serverPath;
        /// <summary>
        /// Working command shared by the database methods. Each method assigns a new command at its
        /// start and clears it to null in finally, so a nested call leaves the field null after it
        /// returns.
        /// </summary>
        private OleDbCommand oleDbMainCommand = null;
        /// <summary>
        /// Marker text that PackageFiles writes into an archive when there is nothing to compress.
        /// UnpackageFiles compares a package's contents with it so that it never tries to
        /// decompress that placeholder.
        /// </summary>
        private const string EMPTYFILE = "UFIDA_FILEMANAGER_EMPTY_FILE";

        /// <summary>
        /// Win32 call that sends text to an attached debugger or debug viewer. RequestStatus uses
        /// it to echo the SQL and the file name it queries.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// No checks are made on set, and the value is read only when a later call opens a
        /// connection.
        /// </summary>
        public string ConnStr
        {
            get 
            {
                return connStr;
            }
            set
            {
                connStr = value;
            }
        }

        /// <summary>
        /// Read by GetAccessoriesPath on every call, so changing it redirects all later file
        /// lookups.
        /// </summary>
        public string ServerPath
        {
            get
            {
                return serverPath;
            }
            set
            {
                serverPath = value;
            }
        }

        /// <summary>
        /// 重置命令参数，并按顺序添加字符串参数
        /// </summary>
        /// <param name="values"></param>
        private void SetCommandParameters(params string[] values)
        {
            // Clearing first matters because the same command object is reused with new
            // CommandText several times inside one method. Without it, stale values from the
            // previous statement would bind to the new placeholders.
            oleDbMainCommand.Parameters.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                // OLE DB binds ? placeholders by position, not by name, so the order of values
                // must match the order of ? in CommandText. The @p names only have to be distinct.
                // A null argument is sent as an empty string, so an owner of null is stored as
                // empty text.
                oleDbMainCommand.Parameters.AddWithValue("@p" + i.ToString(), values[i] ?? string.Empty);
            }
        }

        /// <summary>
        /// 判断路径是否位于附件目录之内
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        private bool IsInAccessoriesPath(string fullPath)
        {
            // Both paths go through GetFullPath so that segments like .. are resolved before the
            // comparison is made.
            string basePath = Path.GetFullPath(GetAccessoriesPath());
            // Adding the trailing separator keeps a sibling folder from passing the prefix test.
            // With base D:\Files, the path D:\Files2\a.rar would otherwise match, but it fails
            // against D:\Files\.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // Worked example: with base D:\Files\, fileName ..\x.rar gives D:\Files\..\x.rar,
            // which normalizes to D:\x.rar. That path does not start with D:\Files\, so the method
            // returns false.
            string targetPath = Path.GetFullPath(fullPath);
            // The comparison is ordinal and ignores case, in line with Windows paths, where
            // D:\FILES\a and d:\files\a name the same file.
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获得文件状态
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public FileStatus RequestStatus(string fileName)
        {
            //检查参数
            if (fileName == null || fileName.Length == 0)
            {
                // Both a null name and an empty name end up here, as ArgumentNullException. This
                // throw is outside the try, so it reaches the caller unwrapped.
                throw new ArgumentNullException();
            }

            if (fileName.Length == 0)
            {
                throw new ArgumentException();
            }

            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                // Unlike most methods here, this one declares a typed VarWChar parameter of size
                // 50 directly instead of calling SetCommandParameters. The single ? binds to it by
                // position.
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.CommandText = "SELECT FileStatus FROM MainFileInfoTable WHERE (FileName = ?)";
                oleDbMainCommand.Parameters.Add(new OleDbParameter("FileName", OleDbType.VarWChar, 50, "FileName"));
                oleDbMainCommand.Connection = conn;

                conn.Open();
                oleDbMainCommand.Parameters[0].Value = fileName;

                //取文件状态
                OutputDebugString(oleDbMainCommand.CommandText + fileName);
                OutputDebugString(oleDbMainCommand.Parameters.ToString());
                // ExecuteScalar returns null when no row has this file name, and that case becomes
                // NotExist just below.
                object fileStatus = oleDbMainCommand.ExecuteScalar();

                //返回文件状态
                if (fileStatus == null)
                {
                    return FileStatus.NotExist;
                }
                else
                {
                    // Unboxing to byte requires the FileStatus column to come back as a byte
                    // value. Any other column type raises InvalidCastException, which the catch
                    // wraps in ApplicationException.
                    FileStatus fs = (FileStatus)((byte)fileStatus);
                    if (fs == FileStatus.Deleted)
                    {
                        // A row marked Deleted is reported the same as a missing row, so callers
                        // such as ForceModifyFile and ReadFile never see the Deleted value.
                        return FileStatus.NotExist;
                    }
                    else
                    {
                        return fs;
                    }
                }
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                // Every failure, including database errors, reaches the caller as
                // ApplicationException carrying only the original message. The inner exception is
                // not attached, so the stack trace is in the log only.
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                // Runs on every path, including the return statements inside try, so the
                // connection is closed and the shared command is cleared before the caller gets
                // the status.
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 设置文件的状态
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="filestatus"></param>
        public void SetFileStatus(string fileName, FileStatus filestatus)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                // An update that matches no row affects nothing and raises no error. Setting the
                // status of an unknown file name is therefore silent.
                oleDbMainCommand.CommandText = "update MainFileInfoTable set FileStatus = ? where FileName = ?";
                oleDbMainCommand.Parameters.Add(new OleDbParameter("FileStatus", OleDbType.SmallInt, 1, "FileStatus"));
                oleDbMainCommand.Parameters.Add(new OleDbParameter("FileName", OleDbType.VarWChar, 50, "FileName"));
                oleDbMainCommand.Connection = conn;

                conn.Open();
                // The enum is assigned to a SmallInt parameter, and the value stored is its
                // numeric value. Parameter order is status first, then name, to match the two ?
                // markers.
                oleDbMainCommand.Parameters[0].Value = filestatus;
                oleDbMainCommand.Parameters[1].Value = fileName;
                oleDbMainCommand.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 添加文件记录并返回受理的服务器文件名
        /// </summary>
        /// <remarks>不作安全性检查</remarks>
        /// <param name="owner"></param>
        /// <param name="fileSize"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public string AddFile(string owner, long fileSize,
                                string database, string account, int year)
        {
            OleDbConnection conn = null;
            try
            {
                // A new GUID name means the select-by-name below finds exactly the row inserted
                // here. Files added this way always get a .txt suffix, whatever the caller's
                // content is.
                string newfilename = Guid.NewGuid().ToString() + ".txt";

                log.Debug("AddFile: " + newfilename);

                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();

                // The file name, size and status are placed in the SQL text, and only the owner
                // travels as the one ? parameter. New rows start in the Reading status, so
                // ForceModifyFile without force refuses them until something sets them to Normal.
                oleDbMainCommand.CommandText = "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values ('"
                  + newfilename + "',?," + fileSize.ToString() + "," + ((int)FileStatus.Reading).ToString() + ")";
                SetCommandParameters(owner);
                oleDbMainCommand.Connection = conn;

                conn.Open();
                oleDbMainCommand.ExecuteNonQuery();

                // Calling SetCommandParameters with no arguments empties the parameter list left
                // over from the insert, because this statement has no ? markers.
                oleDbMainCommand.CommandText = "select id from MainFileInfoTable where [FileName]='"
                 + newfilename + "'";
                SetCommandParameters();
                // The id is read back by name rather than from an identity function. The direct
                // cast requires the id column to come back as a 32-bit integer.
                int fileId = (int)oleDbMainCommand.ExecuteScalar();

                // Adds the first reference row, binding database and account by position. The year
                // goes into the SQL text, so a year of 2020 becomes the literal 2020 in the
                // statement.
                oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                    + fileId.ToString() + ",?,?," + year.ToString() + ")";
                SetCommandParameters(database, account);
                oleDbMainCommand.ExecuteNonQuery();

                // Only the generated name is returned. The caller is expected to store the
                // physical file under that name in the folder that GetAccessoriesPath returns.
                return newfilename;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }



        /// <summary>
        /// 添加文件记录并返回受理的服务器文件名  20070926修改
        /// </summary>
        /// <remarks>不作安全性检查</remarks>
        /// <param name="owner"></param>
        /// <param name="fileSize"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public string AddFileCheck(string owner, long fileSize,
                                string database, string account, int year, string fileguidname)
        {
            string reStr = "";
            try
            {

                // The caller's name is joined directly to the folder. No main-table lookup is
                // made, so the answer reflects the disk only.
                string newfilename = GetAccessoriesPath() + "\\" + fileguidname;
                log.Debug("AddFileCheck: " + newfilename);

                // The result is text, not a bool: with fileguidname a.rar it is TRUE:a.rar if the
                // file exists and FALSE:a.rar if it does not. Callers split it at the first colon.
                if (File.Exists(newfilename))
                {
                    reStr = "TRUE:" + fileguidname;
                }
                else
                {
                    reStr = "FALSE:" + fileguidname;
                }

                // The old-package sweep is queued on a pool thread and not awaited, so this call
                // returns at once and any sweep errors stay inside that method.
                ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    DeleteTargetUFFileManagerServicesAccessories();
                });

                return reStr;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                Debug.WriteLine("strcheck:" + reStr);
            }

        }


        /// <summary>
        /// 读取文件类型配置，返回以逗号分隔的扩展名列表
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string AddFileExtion(string fileName)
        {

            Debug.WriteLine("  UFFileManagerServices AddFileExtion START ");
            string extions = "";
            try
            {
                // Looks for the named XML file in a ClientBin folder under the install path from
                // GetU8SetupPath. If that path is empty, the lookup is relative to the root of the
                // current drive.
                string newfilename = FileManagerImp.GetU8SetupPath() + "\\U8SL\\ClientBin\\" + fileName;
                log.Debug("AddFileExtion: " + newfilename);

                if (File.Exists(newfilename))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(newfilename);
                    // The path is relative to the document, so only Type elements directly under a
                    // root element named FileType are collected. Other layouts yield an empty
                    // list.
                    XmlNodeList xnodes = doc.SelectNodes("FileType/Type");
                    foreach (XmlNode xnode in xnodes)
                    {
                        string extion = xnode.InnerXml.ToString().Trim();
                        // Duplicates are filtered by a substring test on the accumulated text.
                        // With docx, already collected, a later doc entry is skipped because docx
                        // contains doc. The result keeps a trailing comma, for example doc,xls,.
                        if (!extions.Contains(extion))
                        {
                            extions += extion + ",";
                        }
                    }
                }


                return extions;
            }
            catch (Exception exp)
            {
                // Errors, such as malformed XML, are only logged. The method then returns whatever
                // extensions it had gathered before the failure, possibly an empty string, and
                // does not throw.
                log.Error(exp.Message);
            }
            finally
            {
                Debug.WriteLine("AddFileExtion:" + extions);
            }
            return extions;

        }

        /// <summary>
        /// 设置文件大小
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileSize"></param>
        public void SetFileSize(string fileName, long fileSize)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();

                // The size goes into the SQL as literal text and the name is bound as the one ?
                // parameter. An unknown name updates nothing and raises no error.
                oleDbMainCommand.CommandText = "update MainFileInfoTable set [FileSize] = "
                    + fileSize.ToString()
                    + " where FileName = ?";
                SetCommandParameters(fileName);
                oleDbMainCommand.Connection = conn;

                conn.Open();
                oleDbMainCommand.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="FileName"></param>
        public long GetFileSize(string FileName)
        {
            Debug.WriteLine("FileManagerClient  GetFileSize Start!");

            //取文件大小
            long fsize = 0;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();

                oleDbMainCommand.CommandText = "select [FileSize] from MainFileInfoTable where FileName = ?";
                SetCommandParameters(FileName);
                oleDbMainCommand.Connection = conn;

                conn.Open();
                object sizeObj = oleDbMainCommand.ExecuteScalar();

                //返回文件大小
                if (sizeObj == null)
                {
                    // A missing row yields 0, the same value as a real empty file, so callers
                    // cannot tell the two apart from this result.
                    return 0;
                }
                else
                {
                    try
                    {
                        // TryParse sets fsize to 0 when the text is not a number. A DBNull size
                        // turns into an empty string here and therefore also returns 0. A size
                        // stored as Double, after PackageFiles alters the column, is parsed from
                        // its text form.
                        long.TryParse((sizeObj.ToString()), out fsize);
                    }
                    catch (Exception exp)
                    {
                        Debug.WriteLine("FileManagerClient  GetFileSize " + exp.Message.ToString());
                    }


                    return fsize;
                }

            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 从文件系统中删除指定的文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool DeleteFile(string fileName)
        {
            log.Error("########public bool DeleteFile(string fileName)#################");
            log.Error(fileName);

            Debug.WriteLine("DeleteFile  Start ");
            try
            {
                // Only the catalog status changes to Deleting. The physical file and the reference
                // rows stay in place; DeletedFile is what removes the row and the file. Any
                // failure is reported with a fixed not-found message, whatever the real cause.
                SetFileStatus(fileName, FileStatus.Deleting);
                return true;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException("无法找到指定文件！");
            }

        }

        /// <summary>
        /// 删除文件引用
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool DeleteRef(string fileName, string database,
                                string account, int year)
        {
            Debug.WriteLine("UFFileManagerServices:DeleteRef Start ");

            log.Error("########public bool DeleteRef(string fileName, string database, string account, int year)#################");
            log.Error(fileName);


            // The sweep is queued before any database work, so it runs even when the method
            // returns early because the file is unknown.
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                DeleteTargetUFFileManagerServicesAccessories();
            });

            OleDbConnection conn = null;

            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();

                // The id lookup turns the name into the key that the reference rows use. No
                // matching row gives false without touching SubFileTable.
                oleDbMainCommand.CommandText = "select id from MainFileInfoTable where [FileName]=?";
                SetCommandParameters(fileName);
                object idObj = oleDbMainCommand.ExecuteScalar();
                if (idObj == null || idObj == System.DBNull.Value)
                {
                    return false;
                }

                int fileId = (int)idObj;

                // Counts all references to this file, across every database, account and year, to
                // decide whether this removal leaves the file unreferenced.
                oleDbMainCommand.CommandText = "select count(*) from SubFileTable where [id] = "
                     + fileId.ToString();
                SetCommandParameters();
                int fileCount = (int)oleDbMainCommand.ExecuteScalar();

                // With more than one reference, only this caller's reference is removed, and the
                // file stays live. True is returned even when the delete matched nothing or threw,
                // because that inner catch only writes debug output.
                if (fileCount > 1)
                {
                    try
                    {
                        // Database and account bind as ? parameters in that order, while id and
                        // year are placed in the SQL text.
                        oleDbMainCommand.CommandText = "delete from subFileTable where [id] =" + fileId.ToString() + " and [database] = ? and [account] = ? and [year] = " + year.ToString()
                                   ;
                        SetCommandParameters(database, account);
                        oleDbMainCommand.ExecuteNonQuery();
                    }
                    catch (Exception exp)
                    {
                        Debug.WriteLine("UFFileManagerServices:oleDbMainCommand.CommandText:" + oleDbMainCommand.CommandText.ToString());
                        Debug.WriteLine("UFFileManagerServices:DeleteRef1:" + exp.Message.ToString());
                    }
                    return true;

                }
                else if (fileCount == 0)
                {
                    // A file that has a main row but no references reports false, and its status
                    // is not changed.
                    return false;
                }
                else
                {
                    try
                    {
                        oleDbMainCommand.CommandText = "delete from subFileTable where [id] =" + fileId.ToString() + " and [database] = ? and [account] = ? and [year] = " + year.ToString()
                               ;
                        SetCommandParameters(database, account);
                        // ExecuteNonQuery returns the rows removed. With one reference that
                        // matches, 1 - 1 = 0. If this caller's database, account and year did not
                        // match, 1 - 0 = 1 and the status stays unchanged.
                        fileCount -= oleDbMainCommand.ExecuteNonQuery();
                    }
                    catch (Exception exp)
                    {
                        Debug.WriteLine("UFFileManagerServices:oleDbMainCommand.CommandText:" + oleDbMainCommand.CommandText.ToString());
                        Debug.WriteLine("UFFileManagerServices:DeleteRef2:" + exp.Message.ToString());
                    }
                    // The status call comes last because SetFileStatus replaces and then clears
                    // oleDbMainCommand. Nothing after it in this method uses the command again.
                    if (fileCount <= 0)
                    {
                        SetFileStatus(fileName, FileStatus.Deleting);
                    }
                    return true;
                }

            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                Debug.WriteLine("UFFileManagerServices:DeleteRef3:" + exp.Message.ToString());
                // Any outer failure, such as a failed connection or an unexpected id type, is
                // logged and still reported as true, so a caller cannot detect it from the result.
                return true;
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }


        /// <summary>
        /// 从指定的文件系统中删除文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool DeletedFile(string fileName)
        {
            log.Error("########public bool DeletedFile#################");
            log.Error(fileName);

            Debug.WriteLine("DeletedFile  Start ");

            OleDbConnection conn = null;
            try
            {
                // The full path is built before the row is deleted, so the same path serves both
                // the catalog branch and the .rar branch below.
                string fullPath = GetAccessoriesPath() + fileName;
                Trace.WriteLine("###########fullPath:" + fullPath);
                conn = new OleDbConnection(connStr);

                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();

                // Removes only the main-table row. The number of rows removed decides whether the
                // physical file is removed as well.
                oleDbMainCommand.CommandText = "delete from MainFileInfoTable where ( [fileName] = ?)";
                SetCommandParameters(fileName);
                int deletedRows = oleDbMainCommand.ExecuteNonQuery();

                ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    DeleteTargetUFFileManagerServicesAccessories();
                });

                // Exactly one removed row means the name was in the catalog. The file on disk is
                // deleted only if it lies inside the folder and exists, and true is returned
                // either way.
                if (deletedRows == 1)
                {

                    try
                    {
                        if (IsInAccessoriesPath(fullPath) && File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }
                    }
                    catch (Exception exp)
                    {
                        throw exp;
                    }
                    return true;
                }
                else
                {
                    // A name that is not in the catalog, or that matched more than one row, can
                    // still be a package archive. The test ignores case, so names ending in .RAR
                    // or .rar both qualify.
                    if (fileName.ToLower().EndsWith(".rar"))
                    {
                        // A package name that resolves outside the folder, such as ..\x.rar,
                        // returns false without touching the disk.
                        if (!IsInAccessoriesPath(fullPath))
                        {
                            return false;
                        }
                        try
                        {
                            if (File.Exists(fullPath))
                            {
                                File.Delete(fullPath);
                            }
                        }
                        catch (Exception exp)
                        {
                            throw exp;
                        }

                        return true;
                    }
                    else
                    {
                        // Not a catalog file and not a package, so nothing on disk is touched.
                        return false;
                    }
                }



            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException("无法找到指定文件！");
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }



        /// <summary>
        /// 删除已经过读写操作并且已经处于非忙碌状态的临时附件
        /// </summary>
        public static void DeleteTargetUFFileManagerServicesAccessories()
        {
            Debug.WriteLine("  DeleteTargetUFFileManagerServicesAccessories : START ");

            try
            {
                //计算附件文件路径
                string accessoriesPath = FileManagerImp.GetU8SetupPath() + "\\FileManager\\UFFileManagerServices\\Accessories";
                // This folder is built from the registry install path, not from serverPath. A
                // missing folder ends the sweep silently.
                if (!Directory.Exists(accessoriesPath))
                    return;

                //在目标目录下查找所有压缩包文件
                string[] arr = Directory.GetFiles(accessoriesPath, "*.rar", SearchOption.AllDirectories);

                #region 遍历目录中的每一个文件
                // The search pattern *.rar with AllDirectories also picks up archives in
                // subfolders. Other file types are never removed here.
                foreach (string s in arr)
                {
                    //计算每一个附件文件的最后修改日期与现在时间的差
                    FileInfo fi = new FileInfo(s);
                    // LastWriteTime and Now are both local times, so the difference is the elapsed
                    // time in local terms. For example, a file last written 2.5 days ago has
                    // TotalDays 2.5 and is deleted, while one at 1.9 days is kept.
                    DateTime dt = fi.LastWriteTime;
                    DateTime n = System.DateTime.Now;
                    TimeSpan ts = new TimeSpan(n.Ticks - dt.Ticks);

                    //如果附件文件在2天内未被修改过，就删除这个文件
                    if (ts.TotalDays > 2)
                    {
                        //delete file
                        try
                        {
                            // Resetting the attributes first lets a read-only archive be deleted.
                            // A locked file throws, and that file is skipped while the loop
                            // continues with the rest.
                            File.SetAttributes(s, FileAttributes.Normal);
                            File.Delete(s);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("DeleteTargetUFFileManagerServicesAccessories::" + ex.Message.ToString());

                        }
                    }
                }
                #endregion

                Debug.WriteLine("  DeleteTargetUFFileManagerServicesAccessories : END ");
            }
            catch (Exception ex)
            {
                // Errors outside the per-file loop, such as a registry read or a directory listing
                // failure, are swallowed as well. The method never throws, which matters because
                // it runs on pool threads where an unhandled exception would end the process.
                Debug.WriteLine("DeleteTargetUFFileManagerServicesAccessories::" + ex.Message.ToString());

            }

        }


        /// <summary>
        /// 更改文件中的记录：（文件锁定，文件大小）
        /// 如果文件当前处于Normal状态或处于当前用户已经读取文件的状态下则进行修改操作;
        /// 返回 false如果当前文件被其他用户读取或正在被删除;
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="currentSize"></param>
        /// <returns></returns>
        public bool ModifyFile(string fileName, long currentSize)
        {
            // The non-forced path, so the status check applies.
            return ForceModifyFile(fileName, currentSize, false);
        }

        /// <summary>
        /// 更改文件中的记录：（文件锁定，文件大小）
        /// 如果文件当前处于Normal状态或处于当前用户已经读取文件的状态下则进行修改操作;
        /// 返回 false如果当前文件被其他用户读取或正在被删除;
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="currentSize"></param>
        /// <returns></returns>
        public bool ForceModifyFile(string fileName, long currentSize, bool force)
        {
            try
            {
                // With force, the status check is skipped and any file, even one in Reading or
                // Deleting, is switched to Reading with the new size.
                if (force)
                {
                    SetFileStatus(fileName, FileStatus.Reading);
                    SetFileSize(fileName, currentSize);
                }
                else
                {
                    // Without force, only the Normal status proceeds, and any other status returns
                    // false. Status and size are then written in two separate calls on separate
                    // connections, not as one transaction.
                    if (RequestStatus(fileName) != FileStatus.Normal)
                    {
                        return false;
                    }
                    else
                    {
                        SetFileStatus(fileName, FileStatus.Reading);
                        SetFileSize(fileName, currentSize);
                    }
                }



                return true;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
        }

        /// <summary>
        /// 准备修改（替换）文件
        /// 如果文件当前处于Normal状态或处于当前用户已经读取文件的状态下则进行修改操作;
        /// 返回 false如果当前文件被其他用户读取或正在被删除;
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool ReadFile(string fileName)
        {
            bool ret = false;
            try
            {

                // The file's status is read first and the physical file is checked only
                // afterwards, so the catalog is updated before the disk test.
                FileStatus st = RequestStatus(fileName);
                // Normal, Reading and Deleting all lead to Reading. A file that was marked for
                // deletion is revived as Reading here.
                if (st == FileStatus.Normal
                    ||
                    st == FileStatus.Reading
                    ||
                    st == FileStatus.Deleting)
                {
                    // SetFileStatus opens its own connection, so this write is not atomic with the
                    // status read just above.
                    SetFileStatus(fileName, FileStatus.Reading);
                    ret = true;
                }
                else
                {
                    ret = false;
                }

                string m_filename = GetAccessoriesPath() + fileName;
                Debug.WriteLine(" UFFileManagerServices--ReadFile--m_filename:" + m_filename);
                // If the physical file exists, true is returned even when the status check failed.
                // For example, NotExist with a file on disk gives true, but with no change to the
                // catalog.
                if (File.Exists(m_filename))
                {
                    Debug.WriteLine(" ReadFile--TRUE ");
                    ret = true;
                }

                return ret;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
        }

        public static string ReadRegValue(string subKey, string sValue)
        {
            try
            {
                // Reads from the local machine hive.
                using (RegistryKey rkLM = Registry.LocalMachine)
                {
                    using (RegistryKey rk = rkLM.OpenSubKey(subKey))
                    {
                        if (rk != null)
                        {
                            // A cast to String is made, so a value of a non-string registry type
                            // throws and falls through to the catch.
                            if (rk.GetValue(sValue) != null)
                                return (String)rk.GetValue(sValue);
                        }
                    }
                }
                return null;
            }
            catch
            {
                // Every failure, such as access denied or a wrong value type, yields null, the
                // same result as a missing key or value.
                return null;
            }

        }


        /// <summary>
        /// Two registry locations for the same setting: a native one and one under the WOW6432
        /// node. GetU8SetupPath reads both.
        /// </summary>
        public const string U8RegPath32 = @"Software\SelsaRo\WF\V8.700\Install\CurrentInstPath";
        public const string U8RegPath64 = @"SOFTWARE\Wow6432Node\Selsaro\WF\V8.700\Install\CurrentInstPath";





        /// <summary>
        /// Both keys are read on every call, with no caching.
        /// </summary>
        public static string GetU8SetupPath()
        {
            string retpath = "";
            string x64path = ReadRegValue(U8RegPath64, "");
            string x32path = ReadRegValue(U8RegPath32, "");

            // The native key wins when both keys are set. The result is an empty string when
            // neither is set, and callers then build paths from it, such as
            // \FileManager\UFFileManagerServices\Accessories.
            if (!string.IsNullOrEmpty(x32path))
            {
                retpath = x32path;
            }
            else if (!string.IsNullOrEmpty(x64path))
            {
                retpath = x64path;
            }

            return retpath;
        }



        /// <summary>
        /// 打包文件
        /// </summary>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public string PackageFiles(string database, string account,
                                    int year, string passWord)
        {
            Debug.WriteLine("UFFileManagerServices PackageFiles: Start");

            OleDbConnection conn = null;
            OleDbDataReader dataReader = null;

            try
            {
                log.Debug("PackageFiles begin");
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();

                // Rows are matched on account and year only; the database argument does not take
                // part in this query. Files with several references for the same account and year
                // appear once per reference.
                oleDbMainCommand.CommandText = "select M.fileName, M.FileStatus from MainFileInfoTable as m, subFileTable as s where s.account =?"
                    + " and s.year = " + year.ToString()
                    + " and m.id = s.id ";
                SetCommandParameters(account);
                log.Debug(oleDbMainCommand.CommandText);
                dataReader = oleDbMainCommand.ExecuteReader();

                string newfilename;
                ArrayList files = new ArrayList();
                bool canPackage = true;
                // Only catalog entries whose file exists on disk are collected. Missing files are
                // skipped silently, and the status column that is selected is not read.
                while (dataReader.Read())
                {
                    string fileName = dataReader.GetString(0);
                    string fileFullPath = GetAccessoriesPath() + fileName;
                    if (File.Exists(fileFullPath))
                        files.Add(fileName);
                }

                // The reader must be closed before the same connection runs the later ALTER and
                // INSERT statements, because an open reader keeps the connection busy. Setting it
                // to null also keeps finally from closing it a second time.
                dataReader.Close();
                dataReader = null;
                // Clears the account parameter, since the later statements have no ? markers.
                SetCommandParameters();

                log.Debug("Can Package:" + canPackage.ToString() + ",FilesCount=" + files.Count.ToString());

                if (canPackage)
                {

                    newfilename = Guid.NewGuid().ToString() + ".rar";
                    // With no files to compress, the new .rar name holds just the marker text,
                    // written as plain text. UnpackageFiles recognises that case and deletes the
                    // file instead of decompressing it.
                    if (files.Count == 0)
                    {
                        log.Debug("the right files in this account_year are none!");

                        string sFilePath = GetAccessoriesPath();
                        if (!System.IO.Directory.Exists(sFilePath))
                        {
                            System.IO.Directory.CreateDirectory(sFilePath);
                        }

                        // This StreamWriter constructor writes UTF-8 without a byte-order mark,
                        // and the marker is ASCII. The file's byte length therefore equals the
                        // marker's character count, which the length test in UnpackageFiles relies
                        // on.
                        System.IO.StreamWriter wr = new System.IO.StreamWriter((sFilePath + newfilename),
                            false);
                        wr.Write(EMPTYFILE);
                        wr.Close();
                    }
                    else
                    {
                        // Each entry pairs the bare file name, used as the name inside the
                        // archive, with an open read stream. FileShare.Read still lets other
                        // readers open the same files while compression runs.
                        ZipClass.StreamContent[] streams = new ZipClass.StreamContent[files.Count];
                        int i = 0;
                        foreach (string file in files)
                        {
                            streams[i].FileName = file;
                            // If opening a later file throws, the streams already opened are not
                            // closed by this method, because the close loop below runs only after
                            // compression succeeds.
                            streams[i].InPutStream = new FileStream(
                                GetAccessoriesPath() + file,
                                FileMode.Open,
                                FileAccess.Read,
                                FileShare.Read);
                            i++;
                        }

                        ZipClass zipClass = new ZipClass();
                        // A password is applied only when it is non-empty. A null or empty
                        // password produces an archive without one.
                        if (passWord != null && passWord.Length > 0)
                        {
                            zipClass.Password = passWord;
                        }
                        zipClass.Compression(streams, GetAccessoriesPath() + newfilename);

                        // The input streams are closed only after Compression returns, because the
                        // archive writer reads from them during that call.
                        foreach (ZipClass.StreamContent stream in streams)
                        {
                            stream.InPutStream.Close();
                        }


                        log.Debug("Compression : " + GetAccessoriesPath() + newfilename);

                    }

                    FileInfo fi = new FileInfo(GetAccessoriesPath() + newfilename);


                    // At or above this size, the FileSize column is switched to Double before the
                    // package row is inserted. Failure to alter is ignored, and the insert is
                    // still attempted.
                    if (fi.Length >= 214748364)
                    {

                        oleDbMainCommand.CommandText = "Alter TABLE MainFileInfoTable Alter COLUMN FileSize Double";
                        Debug.WriteLine(oleDbMainCommand.CommandText);
                        try
                        {
                            oleDbMainCommand.ExecuteNonQuery();
                        }
                        catch (Exception exp)
                        {
                            Debug.WriteLine("AlterFilesizeTypeEx" + exp.Message.ToString());
                        }
                    }


                    // The package gets a main-table row with owner admin and status Normal, but no
                    // SubFileTable reference. An insert failure is only written to debug output,
                    // and the name is still returned.
                    oleDbMainCommand.CommandText = "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values ('" + newfilename + "','admin'," + fi.Length.ToString() + "," + ((int)FileStatus.Normal).ToString() + ")";
                    Debug.WriteLine("oleDbMainCommand.CommandText :: " + oleDbMainCommand.CommandText);
                    try
                    {
                        oleDbMainCommand.ExecuteNonQuery();
                    }
                    catch (Exception exp)
                    {

                        Debug.WriteLine("执行压缩包的插入记录异常: " + exp.Message.ToString());
                    }



                }
                else
                {
                    throw new NotAllAllowedException("有文件在进行读写操作，不能进行打包");
                }

                // The caller receives only the package name. The archive itself stays in the
                // folder from GetAccessoriesPath until DeletedFile, UnpackageFiles or the two-day
                // sweep removes it.
                return newfilename;
            }
            catch (NotAllAllowedException)
            {
                // Lets this exception reach the caller unwrapped, while every other error is
                // turned into ApplicationException by the next catch.
                throw;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                // Both the reader and the connection are null-checked here, so an early failure,
                // such as a bad connection string, does not cause a second error.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (conn != null)
                {
                    conn.Close();
                }
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 解压缩文件，不做安全性检查
        /// </summary>
        /// <remarks>ufsl或客户端调用</remarks>
        /// <param name="database"></param>
        /// <param name="fileName"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public bool UnpackageFiles(string database, string fileName,
                                    string account, int year, string passWord)
        {
            log.Debug("begin UnpackageFiles");
            ZipClass zip = new ZipClass();
            if (passWord != null && passWord.Length > 0)
            {
                zip.Password = passWord;
            }


            string accessoriesPath = GetAccessoriesPath();
            string packageFile = accessoriesPath + fileName;
            log.Debug("UnpackageFiles: " + packageFile);

            // The same containment test as in DeletedFile keeps a name such as ..\x.rar from
            // reaching files outside the folder. Such a name, or a missing file, returns false.
            if (!IsInAccessoriesPath(packageFile) || !File.Exists(packageFile))
            {
                log.Error("UnpackageFiles :" + packageFile + " does not exist");
                return false;
            }
            else
            {
                //避免对PackageFiles中的特殊情况解压缩
                FileInfo fi = new FileInfo(packageFile);
                // A cheap size test comes before reading the contents. Only a file whose byte
                // count equals the marker length is read and compared.
                if (fi.Length == EMPTYFILE.Length)
                {
                    // Reads exactly the marker's length in characters. If the text matches, the
                    // placeholder is deleted and true is returned with no catalog changes.
                    StreamReader sr = new StreamReader(packageFile);
                    char[] buffer = new char[EMPTYFILE.Length];
                    sr.Read(buffer, 0, buffer.Length);
                    sr.Close();
                    string s = new string(buffer);
                    if (s == EMPTYFILE)
                    {
                        log.Debug("the files that are unpackaged are none");
                        File.Delete(packageFile);
                        return true;
                    }
                }

                // Extracts the entries into the folder itself, so entries with existing names
                // replace the files already there.
                zip.DeCompression(packageFile, accessoriesPath);
                log.Debug("DeCompression : " + packageFile);

                // The archive is listed after extraction so that each entry's size can be taken
                // from the extracted file on disk.
                ZipClass.ZipHeadContent content = zip.ViewZipEntry(packageFile);
                int i = 0;
                foreach (string fn in content.FileNames)
                {
                    long fs = new FileInfo(accessoriesPath + fn).Length;

                    // Each extracted file is registered or updated with owner admin and status
                    // Normal, plus a reference for the given account and year. Here the size comes
                    // from disk, not from the archive header.
                    AddFileRecord(fn, "admin", fs,
                        FileStatus.Normal, database, account, year);
                    i++;
                }

                // The package is deleted only after every entry has been registered. If a
                // registration throws, the package stays, and the exception reaches the caller
                // unwrapped because this method has no catch.
                File.Delete(packageFile);

                return true;
            }

        }

        /// <summary>
        /// 取得附件完整路径
        /// </summary>
        /// <returns></returns>
        public string GetAccessoriesPath()
        {
            log.Debug(serverPath);

            // The backslash is added on every call. Callers append a bare file name, so a
            // serverPath of D:\Files and a name of a.txt give D:\Files\a.txt.
            return serverPath + "\\";
        }

        /// <summary>
        /// 清除冗余文件
        /// </summary>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <param name="localFile">从备份目录中选中的文件名列表，表名上客户端确定的文件名是需要保留的</param>
        public void ClearRedundanceFiles(string database, string account, int year, string localFile)
        {
            // The lock covers only creating and starting the worker, not the cleaning itself. Two
            // calls can therefore leave two cleaners running at once.
            lock (this)
            {
                FileCleaner fc = new FileCleaner(database, account, year, localFile);


                // The cleaner gets its own copies of the connection string and folder path before
                // it starts, so it does not depend on this instance's shared command field.
                fc.dbConnStr = connStr;
                fc.accessoriesPath = GetAccessoriesPath();

                // The cleaning runs on a new thread, and this method returns without waiting.
                // Callers get no result or error from it.
                Thread cleanTask = new Thread(new ThreadStart(fc.DoCleaning));
                cleanTask.Start();
            }
        }

        /// <summary>
        /// 为指定的文件添加对多个帐套的数据库引用
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        public void CopyFileSQL(string fileName, string database, string account, string year)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();


                oleDbMainCommand.Connection = conn;
                conn.Open();
                // fileName is a comma-separated list, and braces are removed from each item. For
                // example, {a.txt},{b.txt} becomes a.txt and b.txt.
                string[] arrfileNames = fileName.Split(',');
                foreach (string temFileName in arrfileNames)
                {
                    string tFileName = temFileName;
                    tFileName = tFileName.Replace("{", "");
                    tFileName = tFileName.Replace("}", "");
                    oleDbMainCommand.CommandText = "select id from MainFileInfoTable where ( [fileName] = ?)";
                    SetCommandParameters(tFileName);
                    // A name with no main-table row makes ExecuteScalar return null, and the cast
                    // then throws. The whole call fails at that item, and references already added
                    // for earlier items are kept.
                    int fileId = (int)oleDbMainCommand.ExecuteScalar();

                    // Deleting any matching reference before inserting keeps exactly one row per
                    // id, database, account and year, however often the method is called. Unlike
                    // elsewhere, year is bound as a ? parameter here, as a string.
                    oleDbMainCommand.CommandText = "delete from SubFileTable where id=" + fileId.ToString() + " and [database] = ? and [Account] = ? and [Year] = ?";
                    SetCommandParameters(database, account, year);
                    oleDbMainCommand.ExecuteNonQuery();
                    oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                        + fileId.ToString() + ",?,?,?)";
                    SetCommandParameters(database, account, year);
                    oleDbMainCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception exp)
            {
                log.Error(exp.Message);
                log.Debug("fileName:" + fileName + "  database:" + database + " account:" + account + " year" + year);
                log.Debug("oleDbMainCommand.CommandText:" + oleDbMainCommand.CommandText);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 复制引用
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        public string AddFileModify(string fileName, string owner, long fileSize, FileStatus fileStatus,
                                string database, string account, int year)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();
                oleDbMainCommand.CommandText = "select id from MainFileInfoTable where ( [fileName] = ?)";
                SetCommandParameters(fileName);
                object idObj = oleDbMainCommand.ExecuteScalar();

                // When the name is not in the catalog, this inserts the main row with the given
                // owner, size and status, reads back its id, and adds one reference.
                if (idObj == System.DBNull.Value || idObj == null)
                {
                    oleDbMainCommand.CommandText = "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (?,?,"
                         + fileSize.ToString() + "," + ((int)fileStatus).ToString() + ")";
                    SetCommandParameters(fileName, owner);
                    oleDbMainCommand.ExecuteNonQuery();


                    oleDbMainCommand.CommandText = "select id from MainFileInfoTable where ( [fileName] = ?)";
                    SetCommandParameters(fileName);
                    idObj = oleDbMainCommand.ExecuteScalar();

                    int fileId = (int)idObj;
                    oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                        + fileId.ToString() + ",?,?," + year.ToString() + ")";
                    SetCommandParameters(database, account);
                    oleDbMainCommand.ExecuteNonQuery();


                }
                else
                {
                    // Otherwise, status, size and owner are overwritten on the existing row, with
                    // owner and name bound in that order.
                    oleDbMainCommand.CommandText = "update MainFileInfoTable set FileStatus = "
                        + ((int)fileStatus).ToString()
                        + ", FileSize = "
                        + fileSize.ToString()
                        + ", OwnerName = ?"
                        + " where FileName = ?";
                    SetCommandParameters(owner, fileName);
                    oleDbMainCommand.ExecuteNonQuery();

                    int fileId = (int)idObj;
                    // A reference is added only if none exists for this id, year, account and
                    // database, which keeps repeated calls from duplicating references. Account
                    // binds before database to match the order of the ? markers.
                    oleDbMainCommand.CommandText = "select id from SubFileTable where ([id] = " + fileId.ToString()
                        + " and year = " + year.ToString() + " and account = ? and database = ?)";
                    SetCommandParameters(account, database);
                    idObj = oleDbMainCommand.ExecuteScalar();

                    if (idObj == null || idObj == System.DBNull.Value)
                    {
                        oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                              + fileId.ToString() + ",?,?," + year.ToString() + ")";
                        SetCommandParameters(database, account);
                        oleDbMainCommand.ExecuteNonQuery();
                    }
                }

                return fileName;
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }

        /// <summary>
        /// 添加文件记录
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="owner"></param>
        /// <param name="fileSize"></param>
        /// <param name="fileStatus"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        public void AddFileRecord(string fileName, string owner, long fileSize, FileStatus fileStatus,
                                string database, string account, int year)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();
                oleDbMainCommand.CommandText = "select id from MainFileInfoTable where ( [fileName] = ?)";
                SetCommandParameters(fileName);
                // Same upsert as AddFileModify, with no return value. UnpackageFiles uses it to
                // register each extracted file.
                object idObj = oleDbMainCommand.ExecuteScalar();

                if (idObj == System.DBNull.Value || idObj == null)
                {
                    oleDbMainCommand.CommandText = "insert into MainFileInfoTable ([FileName],OwnerName,[FileSize],FileStatus) values (?,?,"
                         + fileSize.ToString() + "," + ((int)fileStatus).ToString() + ")";
                    SetCommandParameters(fileName, owner);
                    oleDbMainCommand.ExecuteNonQuery();


                    oleDbMainCommand.CommandText = "select id from MainFileInfoTable where ( [fileName] = ?)";
                    SetCommandParameters(fileName);
                    idObj = oleDbMainCommand.ExecuteScalar();

                    int fileId = (int)idObj;
                    oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                        + fileId.ToString() + ",?,?," + year.ToString() + ")";
                    SetCommandParameters(database, account);
                    oleDbMainCommand.ExecuteNonQuery();


                }
                else
                {
                    oleDbMainCommand.CommandText = "update MainFileInfoTable set FileStatus = "
                        + ((int)fileStatus).ToString()
                        + ", FileSize = "
                        + fileSize.ToString()
                        + ", OwnerName = ?"
                        + " where FileName = ?";
                    SetCommandParameters(owner, fileName);
                    oleDbMainCommand.ExecuteNonQuery();

                    int fileId = (int)idObj;
                    // The duplicate check here matches id, year and account but not database. If a
                    // reference exists for the same account and year under another database, no
                    // new reference is added.
                    oleDbMainCommand.CommandText = "select id from SubFileTable where ([id] = " + fileId.ToString()
                        + " and year = " + year.ToString() + " and account = ?)";
                    SetCommandParameters(account);
                    idObj = oleDbMainCommand.ExecuteScalar();

                    if (idObj == null || idObj == System.DBNull.Value)
                    {
                        oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                              + fileId.ToString() + ",?,?," + year.ToString() + ")";
                        SetCommandParameters(database, account);
                        oleDbMainCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }




        /// <summary>
        /// 添加文件引用
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="database"></param>
        /// <param name="account"></param>
        /// <param name="year"></param>
        public bool AddRef(string fileName, string database,
                            string account, int year)
        {
            OleDbConnection conn = null;
            try
            {

                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();

                oleDbMainCommand.CommandText = "select id from MainFileInfoTable where [FileName]=?";
                SetCommandParameters(fileName);
                object idObj = oleDbMainCommand.ExecuteScalar();
                // An unknown name returns false and adds nothing.
                if (idObj == null || idObj == System.DBNull.Value)
                {
                    return false;
                }

                int fileId = (int)idObj;

                // Inserts without checking for an existing identical reference, so calling twice
                // creates two rows. That raises the count that DeleteRef uses to decide when a
                // file becomes unreferenced.
                oleDbMainCommand.CommandText = "insert into SubFileTable ([id], [database], [Account], [Year]) values ("
                    + fileId.ToString() + ",?,?," + year.ToString() + ")";
                SetCommandParameters(database, account);
                oleDbMainCommand.ExecuteNonQuery();

                return true;

            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }
        }


        /// <summary>
        /// 进行附件权限设置
        /// </summary>
        public bool TestSecurity(string userName, string passWord, FileAccess access)
        {
            return true;

        }

        // 获得文件的真实创建时间
        public DateTime GetFileUpLoadTime(string FileName)
        {
            // Reads the creation time from the file system, not from the catalog.
            FileInfo file = new FileInfo(GetAccessoriesPath() + FileName);
            return file.CreationTime;
        }


        // 获得文件的真实所有者
        public string GetFileOwer(string fileName)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                oleDbMainCommand = new OleDbCommand();
                oleDbMainCommand.Connection = conn;
                conn.Open();

                oleDbMainCommand.CommandText = "select OwnerName from MainFileInfoTable where [FileName]=?";
                SetCommandParameters(fileName);
                object ownerObj = oleDbMainCommand.ExecuteScalar();
                // A missing row and a null owner both give an empty string, so an unknown file and
                // an ownerless file look the same to callers.
                if (ownerObj == System.DBNull.Value || ownerObj == null)
                {
                    return string.Empty;
                }

                return ownerObj.ToString();
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw new System.ApplicationException(exp.Message);
            }
            finally
            {
                conn.Close();
                oleDbMainCommand = null;
            }

        }


    }
}
