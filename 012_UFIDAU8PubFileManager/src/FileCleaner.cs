/*
 * Clears redundant files for U8 account-years. For each account-year, Find produces a list file,
 * and that file (or a marker file for an empty set) goes to the file manager client's
 * ClearRedundanceFiles. CleanOnTaskSvr handles one account-year described by a request XML and
 * returns an alert XML. DoCleaning decrypts a data source config from the system directory and
 * walks every account and year in ua_account for each data source. Both paths first call
 * GetFileServerInfo, which logs in or reuses a token. It returns the file server info string and
 * the U8 data source that ClearRedundanceFiles needs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using FileManagerClient = UFIDA.U8.Pub.FileManager.FileManagerClient;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Xml;

using log4net;
using FindAccReference;
using System.Runtime.InteropServices;
using SelsaRo.U8.Framework.Login.UI;

using SelsaRo.U8.Framework.LoginContext;
namespace UFIDA.U8.Pub.FileManager
{
	/// <summary>
	/// FileCleaner 的摘要说明。
	/// </summary>
    internal class FileCleaner
    {
        #region private fields
        /// <summary>
        /// Shared by every call on this instance; its server info string and operator settings are
        /// assigned again before each ClearRedundanceFiles call.
        /// </summary>
        private FileManagerClient UFileClient;
        private FindAccsClass findacc;
        /// <summary>
        /// Created in the constructor and created again in GetFileServerInfo if it is still null.
        /// </summary>
        private clsLogin u8login;
        private ILog m_Log;

        /// <summary>
        /// Joined to the path returned by GetSystemDirectory in DoCleaning; if the file is absent,
        /// the timer run logs at Info level and ends.
        /// </summary>
        private const string CONFIGFILENAME = "config.dat";//该文件存储了U8的数据源信息，路径假定为system32目录下

        /// <summary>
        /// DoCleaning calls this twice with the same key: first with a null buffer, whose return
        /// value sizes the StringBuilder, then again to fill it; a result starting with #ERROR#
        /// counts as failure.
        /// </summary>
        [DllImport("UMiscell.dll", EntryPoint = "UnlockInfo",
             CallingConvention = CallingConvention.StdCall)]
        private static extern int UnlockInfo(string szSource, StringBuilder szDest, uint dwKey);//解密函数(Unicode)
        /// <summary>
        /// This handle and the two IDs below feed GenerateDecodeKey.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetProcessHeap")]
        private static extern IntPtr GetProcessHeap();//获取堆句柄
        [DllImport("Kernel32.dll",	EntryPoint="GetCurrentThreadId")]
        private static extern UInt32 GetCurrentThreadId();
        [DllImport("Kernel32.dll",EntryPoint="GetCurrentProcessId")]
        private static extern UInt32 GetCurrentProcessId();
        [DllImport("Kernel32.dll",EntryPoint="GetSystemDirectory")]
        private static extern UInt32 GetSystemDirectory(StringBuilder buff,UInt32 size);
        /// <summary>
        /// size goes in by reference because the Win32 call reads the buffer capacity from it and
        /// writes back the length of the name.
        /// </summary>
        [DllImport("Kernel32.dll",EntryPoint="GetComputerName")]
        private static extern bool GetComputerName(StringBuilder buff,ref Int32 size);
        #endregion

		/// <summary>
		/// If a step throws, the fields after it stay null; the error is logged through the
		/// parameter because m_Log may not be assigned yet.
		/// </summary>
		public FileCleaner(ILog log)
		{
            try
            {
                UFileClient = new FileManagerClient();
                u8login = new clsLogin();
                m_Log = log;
                findacc = new FindAccsClass();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
		}
        #region private methods

        /// <summary>
        /// Builds the UnlockInfo key from the process heap handle, the process ID and the calling
        /// thread's ID, so the value depends on the calling thread; on any exception it logs and
        /// returns 0.
        /// </summary>
        private uint GenerateDecodeKey()
        {
            try
            {
                IntPtr pHeap = GetProcessHeap();
                UInt32 currentPid = GetCurrentProcessId();
                UInt32 currentThreadId = GetCurrentThreadId();

                // C# arithmetic is unchecked by default, so the shifts and additions wrap within
                // 32 bits instead of throwing.
                return (UInt32)((pHeap.ToInt32() << 2) | (currentThreadId << 16)) + currentPid + (currentThreadId >> 2);
            }
            catch (Exception e)
            {
                m_Log.Error(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// 调用u8Login的Null方法登陆服务器并获取文件服务器的相关信息
		/// 采用虚拟用户asuser账户
        /// </summary>
        /// <param name="account"></param>
        /// <param name="year"></param>
        /// <param name="dbserver"></param>
        /// <param name="server"></param>
        /// <param name="DataSource">出参--U8数据源</param>
        /// <returns></returns>
        private string GetFileServerInfo(string account,short year,string dbserver,string server, string userToken, ref string DataSource)
        {
            if(u8login == null)
            {
                u8login = new clsLogin();
            }
            string accYear = year.ToString();
            string operatorCode = "asuser";//虚拟用户
            string OperatorPassword = "<asuser-password>";//虚拟用户
            string loginType = "AS";//U8登入类型
            string sysDate = "1899-01-01";
            // Example: data source code SRV and account 001 give SRV@001.
            string dbsource = dbserver + "@" + account;

            string result = string.Empty;
            string fileSvr = server;


            // An empty token makes this method log in as the virtual user and shut the session
            // down afterwards; a token reuses an existing session, with no login or ShutDown.
            if ( userToken == null || userToken.Length == 0 ) // 给类库用
            {
                // On failure DataSource is left unchanged and an empty string is returned, which
                // both callers still pass to SetServerInfoStr.
                if (!u8login.login(loginType, operatorCode, OperatorPassword, fileSvr, sysDate, dbsource, ""))
                {
                    m_Log.Error("login failed :account=" + dbsource + ",year=" + accYear + ",date=" + sysDate + ",server=" + fileSvr + ",err=" + u8login.ErrDescript);
                    return "";
                }
                DataSource = u8login.dataSource;
                result = u8login.GetFileServerInfo(u8login.userToken, false);
                // ShutDown runs only after a successful login, and only after both the data source
                // and the server info have been read from the session.
                u8login.ShutDown();
            }
            else // 给业务处理模块用
            {
FileManagerBGServices.log.Debug("UFIDA.U8.Pub.FileManager.TrashFileCleaner not login");
                // The data source is taken from the session the token identifies.
                UserData userData = u8login.GetLoginInfo(userToken);
                DataSource = userData.DataSource;
                result = u8login.GetFileServerInfo(userToken, false);
            }
            return result;
        }
		
        #region Xml转码函数
        /// <summary>
        /// 对要写入XML数据库中的文本进行编码 (合并自原来的ConstServer，后来的BillHelper)
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>编码后文本</returns>
        private static string XmlEncode(string text)
        {
            // Null, empty and whitespace-only text is returned as is, with no escaping.
            if (text == null || text.Trim() == "")
            {
                return text;
            }

            StringWriter strwriter = new StringWriter();
            XmlTextWriter xmlwriter = new XmlTextWriter(strwriter);
            // WriteString escapes markup characters, so a<b becomes a&lt;b; Flush moves the
            // buffered output into the StringWriter before it is read.
            xmlwriter.WriteString(text);
            xmlwriter.Flush();
            return strwriter.ToString();
        }

        /// <summary>
        /// 对XML数据库中的文本进行解码 合并自原来的ConstServer，后来的BillHelper
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>解码后文本</returns>
        private static string XmlDecode(string text)
        {
            if (text == null || text.Trim() == "")
            {
                return text;
            }

            // Wrapping the text in an element lets the reader resolve entities, so a&amp;b decodes
            // to a&b; text that is not well-formed element content makes the reader throw.
            StringReader strreader = new StringReader("<Text>" + text + "</Text>");
            XmlTextReader xmlreader = new XmlTextReader(strreader);
            xmlreader.ReadStartElement();
            return xmlreader.ReadString();
        }
        #endregion
        #endregion
        #region methods for client

        /// <summary>
        /// Handles one account-year request. Any exception, such as a missing attribute or a year
        /// outside the Int16 range, is caught and reported with success -1 and the exception
        /// message as the description. A normal run returns success 0 with the account and year
        /// filled in; a Find error is only logged and still returns success 0.
        /// </summary>
        public string CleanOnTaskSvr(string xml)
        {
            StreamWriter sw = null;
            string resultV = @"<alert success='0' description='无用文件清除成功!' account='' year=''></alert>";
            XmlDocument resultXml = new XmlDocument();
            resultXml.LoadXml(resultV);
            try
            {
                XmlDocument argsXML = new XmlDocument();
                argsXML.LoadXml(xml);

                XmlElement argsElement = argsXML.DocumentElement;
                string sAppServer = argsElement.Attributes.GetNamedItem("AppServer").InnerText;
                string sConnString = argsElement.Attributes.GetNamedItem("ConnString").InnerText;
                string sAccount = argsElement.Attributes.GetNamedItem("account").InnerText;
                Int16 sYear = Int16.Parse(argsElement.Attributes.GetNamedItem("year").InnerText);
                string sDataSource = argsElement.Attributes.GetNamedItem("DataSource").InnerText;
                // LoginUserToken is an optional child element; without it the token stays empty
                // and GetFileServerInfo performs its own login.
                XmlNode tokenNode = argsElement.SelectSingleNode("LoginUserToken");
                
                string sUserToken = "";
				
                if (tokenNode != null)
                {
                     sUserToken = tokenNode.InnerText;
                }
FileManagerBGServices.log.Debug("UFIDA.U8.Pub.FileManager.TrashFileCleaner UserToken:" + (sUserToken.Length > 0 ? "(set)" : "(empty)"));
                resultXml.DocumentElement.Attributes["account"].Value = sAccount;
                resultXml.DocumentElement.Attributes["year"].Value = sYear.ToString();
                // The database name is appended directly, so the caller's ConnString must already
                // end with a separator; account 001 and year 2015 append database=UFDATA_001_2015.
                sConnString = sConnString + "database=UFDATA_" + sAccount + "_" + sYear.ToString();

                string u8DataSource = "";
                // u8DataSource starts empty and receives the U8 data source through the ref
                // parameter; the returned file server info string goes to the client.
                UFileClient.SetServerInfoStr(GetFileServerInfo(sAccount, sYear, sDataSource, sAppServer, sUserToken, ref u8DataSource));
                // These are assigned after the server info string and before any
                // ClearRedundanceFiles call below.
                UFileClient.FileOperator = "UFFSManager";
                UFileClient.OperatorPassWord = "<file-operator-password>";



                string AccFile = "";
                string sErrDesc = "";
                // Find fills AccFile with a path and sErrDesc with error text. A false result with
                // non-blank error text is logged and nothing is cleaned; a false result with blank
                // text counts as an empty account set.
                if (!findacc.Find(sConnString, ref AccFile, ref sErrDesc))
                {
				    m_Log.Debug("find");
                    if (sErrDesc.Trim().Length > 0)	//find时发生了错误
                    {
                        m_Log.Info("FindAccsClass.Find failed:dbsource=" + sDataSource + ",account=" + sAccount + ",year=" + sYear.ToString()+",errdesc=" + sErrDesc);
                    }
                    else	//空账套
                    {
					    m_Log.Debug("empty");
                        // The empty case still calls ClearRedundanceFiles, passing a marker file
                        // whose only line is #EMPTY#; sw is set to null after Close so the finally
                        // block does not close it again.
                        string sAccEmpty = Path.GetTempPath() + "AccEmpty.txt";
                        sw = new StreamWriter(File.Open(sAccEmpty, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite));
                        sw.WriteLine("#EMPTY#");
                        sw.Close();
                        sw = null;
                        UFileClient.ClearRedundanceFiles(u8DataSource, sAccount, (int)sYear, sAccEmpty);
                    }
                }
                else//非空账套
                {
					m_Log.Debug("nonempty");
					m_Log.Debug(AccFile);
                    FileInfo fi = new FileInfo(AccFile);
                    // FileInfo.Length throws if AccFile does not exist, which lands in the catch
                    // and yields success -1; a zero-length file is handled like an empty set.
                    if (fi.Length > 0)	//有效业务日期
                    {
                        m_Log.Debug("begin ClearRedundanceFiles: account=" + sAccount + @",year=" + sYear + @",datasource=" + u8DataSource + @",AccFile=" + AccFile);
                        StreamReader sr = File.OpenText(AccFile);
                        // RemoveEmptyEntries drops blank lines, so a file holding a, a blank line
                        // and b gives two entries.
                        string[] sDates = sr.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        sr.Close();
                        // FileMode.Create truncates any ArcList1.txt left from an earlier run.
                        string arcFullName = fi.DirectoryName + "\\ArcList1.txt";
                        StreamWriter arcFile = new StreamWriter(File.Open(arcFullName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
                        for (int i = 0; i < sDates.Length; i++)
                        {
                            arcFile.Write(sDates[i] + "\r\n");
                        }
                        // The list file holds each name read from AccFile unchanged on a CRLF line
                        // (the server's cleaner splits on CRLF), built in the directory of AccFile
                        // rather than the temp directory.
                        arcFile.Close();
                        UFileClient.ClearRedundanceFiles(u8DataSource, sAccount, (int)sYear, arcFullName);
                    }
                    else//无效业务日期
                    {
                        // Same marker file as the empty-set case, used here when Find succeeds but
                        // its list file has no content.
                        string sAccEmpty = Path.GetTempPath() + "AccEmpty.txt";
                        sw = new StreamWriter(File.Open(sAccEmpty, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite));
                        sw.WriteLine("#EMPTY#");
                        sw.Close();
                        sw = null;
                        m_Log.Debug("begin ClearRedundanceFiles: account=" + sAccount + @",year=" + sYear + @",datasource=" + u8DataSource + @",AccFile=" + sAccEmpty);
                        UFileClient.ClearRedundanceFiles(u8DataSource, sAccount, (int)sYear, sAccEmpty);
                    }
                }
                return resultXml.OuterXml;
            }
            catch (Exception e)
            {
                m_Log.Error(e.Message);
                resultXml.DocumentElement.Attributes["success"].Value = "-1";
                resultXml.DocumentElement.Attributes["description"].Value = e.Message;
                return resultXml.OuterXml;
            }
            finally
            {
                // sw is non-null only if an exception hit between creating the marker writer and
                // closing it.
                if (sw != null)
                    sw.Close();
            }
        }

        #endregion

        #region methods for timer
        /// <summary>
        /// Timer entry that cleans every account-year of every data source in the decrypted config;
        /// the state argument is not read. One catch surrounds the whole run, so an exception on
        /// any account stops the remaining accounts and data sources until the next call.
        /// </summary>
        public void DoCleaning(object state)
        {
            FileStream fsConfig = null;
            StreamReader rdr = null;
            StreamWriter wtr = null;
            SqlConnection cnn = new SqlConnection();
            try
            {
                Int32 bufferSize = 261;//MAX_LENGTH=260
                StringBuilder pathBuffer = new StringBuilder(null, bufferSize);
                if (!GetComputerName(pathBuffer, ref bufferSize))
                {
                    m_Log.Error("GetComputerName failed");
                    return;
                }
                string computerName = pathBuffer.ToString();
                m_Log.Debug("GetComputerName:" + computerName);

                //取得系统所在目录
                UInt32 nBuffsize = 261;//MAX_LENGTH=260
                StringBuilder nSysDirBuff = new StringBuilder(null, (int)nBuffsize);
                UInt32 nSize = GetSystemDirectory(nSysDirBuff, nBuffsize);
                // GetSystemDirectory returns 0 on failure and the required size when the buffer is
                // too small, so either value ends the run.
                if (((nSize == 0)) || (nSize > nBuffsize))
                {
                    m_Log.Error("DoCleaning-GetSystemDirectory:buffer is too small");
                    return;
                }
                string sysDir = nSysDirBuff.ToString();
                sysDir += "\\" + CONFIGFILENAME;

                if (!File.Exists(sysDir))
                {
                    m_Log.Info("Datasource config file does not exist");
                    return;
                }

                // FileShare.ReadWrite lets the file be read while another process holds it open
                // for reading or writing.
                fsConfig = File.Open(sysDir, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                rdr = new StreamReader(fsConfig);
                string encodedStr = rdr.ReadToEnd();
                rdr.Close();
                rdr = null;

                m_Log.Debug("Has read config file: " + sysDir);
                

                //解密
                UInt32 nDecodeKey = GenerateDecodeKey();
                Int32 nNumOfChar;
                nNumOfChar = UnlockInfo(encodedStr, null, nDecodeKey);
                StringBuilder decodedStr = new StringBuilder(null, nNumOfChar * sizeof(char));
                UnlockInfo(encodedStr, decodedStr, nDecodeKey);
                if (decodedStr.ToString().StartsWith("#ERROR#"))
                {
                    m_Log.Error("Decoding the datasource config file failed");
                    return;
                }
                m_Log.Debug("Has decoded config file");

                XmlDocument configXML = new XmlDocument();
                configXML.LoadXml(decodedStr.ToString());
                // Each Connstring element is one data source, and its code attribute is the data
                // source code passed to GetFileServerInfo.
                XmlNodeList nodes = configXML.SelectNodes("//selsaro/data/Connstring");
                foreach (XmlNode node in nodes)//多个数据源
                {
                    string connStr;
                    connStr = node.InnerText;

                    m_Log.Debug("process connect string");

                    string DataSource = node.Attributes.GetNamedItem("code").InnerText;

                    // Points the connection at ufsystem: a string without initial catalog gets one
                    // appended, otherwise master is replaced, so ...;initial catalog=master
                    // becomes ...;initial catalog=ufsystem.
                    if (connStr.IndexOf("initial catalog") == -1)//连接字符串没有指定数据库
                    {
                        connStr += ";initial catalog=ufsystem;";
                    }
                    else
                    {
                        connStr = connStr.Replace("master", "ufsystem");
                    }

                    // SqlConnection rejects a Provider keyword, so the OLE DB prefix is removed
                    // here and put back before the string goes to Find.
                    connStr = connStr.Replace("PROVIDER=SQLOLEDB;", "");

                    // One SqlConnection serves every data source; its ConnectionString can only be
                    // changed while it is closed, which is why it is closed at the end of each
                    // pass and again in finally.
                    cnn.ConnectionString = connStr;
                    cnn.Open();

                    SqlCommand cmd = new SqlCommand();
                    // GetString and GetInt16 require cacc_id to be character data and iyear to be
                    // smallint; any other type throws and ends the run.
                    cmd.CommandText = "select cacc_id,iyear from ua_account";//这条SQL适用SQL2000及以上
                    cmd.Connection = cnn;
                    SqlDataReader accSet =cmd.ExecuteReader();
                    while(accSet.Read())
                    {
                        string account = accSet.GetString(0);
                        Int16 year = accSet.GetInt16(1);

                        string u8DataSource = "";
                        // The computer name is passed as the server, and the empty token makes
                        // GetFileServerInfo log in and shut down once per account-year.
                        UFileClient.SetServerInfoStr(GetFileServerInfo(account, year, DataSource, computerName, "", ref u8DataSource));
                        UFileClient.FileOperator = "UFFSManager";
                        UFileClient.OperatorPassWord = "<file-operator-password>";
                        string connString;
                        // Example: ...;initial catalog=ufsystem; with account 001 and year 2015
                        // becomes ...;initial catalog=UFDATA_001_2015;, and PROVIDER=SQLOLEDB; is
                        // then put in front.
                        connString = connStr.Replace("ufsystem", "UFDATA_" + account + "_" + year.ToString());
                        connString = "PROVIDER=SQLOLEDB;" + connString;
                        string AccFile = "";
                        string sErrDesc = "";
                        // Same three outcomes as in CleanOnTaskSvr, but with no result to return,
                        // a Find error is only logged.
                        if (!findacc.Find(connString, ref AccFile, ref sErrDesc))
                        {
							m_Log.Debug("find");
                            if (sErrDesc.Trim().Length > 0)	//find时发生了错误
                            {
                                m_Log.Info("FindAccsClass.Find failed:dbsource=" + DataSource + ",account=" + account + ",year=" + year.ToString()+",errdesc=" + sErrDesc);
                            }
                            else	//空账套
                            {
								m_Log.Debug("empty");
                                string sAccEmpty = Path.GetTempPath() + "AccEmpty.txt";
                                // wtr is set to null after Close so the finally block closes it
                                // only if writing failed.
                                wtr = new StreamWriter(File.Open(sAccEmpty, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite));
                                wtr.WriteLine("#EMPTY#");
                                wtr.Close();
                                wtr = null;
                                UFileClient.ClearRedundanceFiles(u8DataSource, account, (int)year, sAccEmpty);
                            }
                        }
                        else//非空账套
                        {
							m_Log.Debug("nonempty");
                            FileInfo fi = new FileInfo(AccFile);
                            if (fi.Length > 0)	//有效业务日期
                            {
                                m_Log.Debug("begin ClearRedundanceFiles: account=" + account + @",year=" + year + @",datasource=" + u8DataSource + @",AccFile=" + AccFile);
                                // AccFile is passed straight through; the on-demand path copies its
                                // names into a list file first.
                                UFileClient.ClearRedundanceFiles(u8DataSource, account, (int)year, AccFile);

                            }
                            else//无效业务日期
                            {
                                string sAccEmpty = Path.GetTempPath() + "AccEmpty.txt";
                                wtr = new StreamWriter(File.Open(sAccEmpty, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite));
                                wtr.WriteLine("#EMPTY#");
                                wtr.Close();
                                wtr = null;
                                m_Log.Debug("begin ClearRedundanceFiles: account=" + account + @",year=" + year + @",datasource=" + u8DataSource + @",AccFile=" + sAccEmpty);
                                UFileClient.ClearRedundanceFiles(u8DataSource, account, (int)year, sAccEmpty);
                            }
                        }
                    }
                    // Closing the reader and then the connection lets the next data source assign
                    // a new connection string.
                    accSet.Close();
                    cnn.Close();
                }
                
            }
            catch (Exception e)
            {
                m_Log.Error(e.Message);
                return;
            }
            finally
            {
                if (fsConfig != null)
                    fsConfig.Close();

                if (rdr != null)
                    rdr.Close();

                if (wtr != null)
                    wtr.Close();

                // Only an exception inside the loop can leave the connection open here.
                if (cnn.State == ConnectionState.Open)
                {
                    cnn.Close();
                }
            }
        }
        #endregion
    }
}
