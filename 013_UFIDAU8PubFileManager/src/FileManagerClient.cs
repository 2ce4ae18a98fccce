/*
 * Connects to the file service and guards use of that connection. SetServerInfoStr builds a
 * remoting proxy from "host:port", and Server hands the proxy out or throws when none was set.
 * ClearRedundanceFiles checks the operator's rights, copies a local list into the server's
 * accessories folder under a fresh GUID name, then asks the server to clean by that list.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// 文件管理客户端：通过远程调用（TCP 通道）使用文件服务器服务 UFFileManagerServices 上的 FileManagerImp
    /// </summary>
    public class FileManagerClient
    {
        /// <summary>服务在通道上发布的名称</summary>
        public const string ServiceUri = "UFFileManagerServices";

        private IFileManagerService server;

        public FileManagerClient()
        {
        }

        /// <summary>文件操作员</summary>
        public string FileOperator { get; set; }

        /// <summary>文件操作员口令</summary>
        public string OperatorPassWord { get; set; }

        /// <summary>
        /// 设置文件服务器信息（登录返回的 "主机:端口"）；为空时不连接
        /// </summary>
        public void SetServerInfoStr(string serverInfo)
        {
            server = null;
            if (string.IsNullOrEmpty(serverInfo))
                return;
            // The lock keeps two callers from both finding no "tcp" channel and registering it
            // twice, which throws. The check lets many clients in one process share a single
            // channel.
            lock (typeof(FileManagerClient))
            {
                if (ChannelServices.GetChannel("tcp") == null)
                    ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
            // GetObject only builds a proxy; no connection is tried until the first call made
            // through Server.
            server = (IFileManagerService)Activator.GetObject(typeof(IFileManagerService), "tcp://" + serverInfo + "/" + ServiceUri);
        }

        /// <summary>文件服务器上的服务</summary>
        public IFileManagerService Server
        {
            get
            {
                if (server == null)
                    throw new InvalidOperationException("No file server: SetServerInfoStr was not given one.");
                return server;
            }
        }

        /// <summary>
        /// 清除冗余文件：把本地的保留文件名列表放到服务器的附件目录，再由服务器按列表清理
        /// </summary>
        public void ClearRedundanceFiles(string database, string account, int year, string localFile)
        {
            if (!Server.TestSecurity(FileOperator, OperatorPassWord, FileAccess.ReadWrite))
                throw new UnauthorizedAccessException("File operator refused: " + FileOperator);
            string listName = Guid.NewGuid().ToString() + ".lst";
            File.Copy(localFile, Server.GetAccessoriesPath() + listName);
            Server.ClearRedundanceFiles(database, account, year, listName);
        }
    }
}
