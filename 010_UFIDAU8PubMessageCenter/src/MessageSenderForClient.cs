/*
 * Delivers message-center messages, given as XML header and body strings, from the client side.
 * PostMessage sends typeId 4, 5 and 7 to HTTP endpoints, 8 to a plugin loaded by reflection and 6
 * to a message queue. It tries mail (1) locally and saves anything not delivered through the DAO
 * for the server. Both Post methods check header and body against schemas, write Base64
 * attachments to disk and build a MsgEntity for SendByClient, which gets XSLT-styled senders from
 * CreateSenderFormMsg. SendForClient mails through SmtpClient with a native-DLL fallback, using
 * static SMTP settings that only MailSender() fills, so MailSender() must run first.
 */
namespace UFIDA.U8.Pub.MessageCenter
{
    using log4net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Net.Security;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Policy;
    using System.Text;
    using System.Web;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Xml.Xsl;
    using TestConsole.TestCase;
    using UFIDA.U8.Framework.Lib.Context;
    using SelsaRo.U8.Framework.Login.UI;
    using SelsaRo.U8.Framework.LoginContext;
    using SelsaRo.U8.Framework.ServiceMarkable;

    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain reach an
    /// instance through a proxy rather than a copy. The only per-instance state is the isException
    /// validation flag; the mail settings and the DAO are static and shared by every instance.
    /// </summary>
    [ServiceVisible]
    public class MessageSenderForClient : MarshalByRefObject
    {
        /// <summary>
        /// JSON request body for the typeId=4 endpoint, built by SenderWeiChatGongZhongService.
        /// accountid comes from login data with '#' turned into '(default)', send_type is fixed at
        /// "2", filter_type comes from the header and members holds a single entry; merials is left
        /// unset there.
        /// </summary>
        [DataContract]
        public class MaterialSdata
        {
            [DataMember]
            public string accountid { get; set; }

            [DataMember]
            public string send_type { get; set; }

            [DataMember]
            public string filter_type { get; set; }

            /// <summary>
            /// The one entry that SenderWeiChatGongZhongService puts here already contains literal
            /// double-quote characters, so user id u01 is stored as a five-character string with a
            /// quote at each end.
            /// </summary>
            [DataMember]
            public List<string> members { get; set; }

            [DataMember]
            public List<Material> merials { get; set; }
        }

        [DataContract]
        public class Material
        {
            [DataMember]
            public string id { get; set; }

            [DataMember]
            public string Type { get; set; }

            [DataMember]
            public string Title { get; set; }

            [DataMember]
            public string createTime { get; set; }
        }

        [DataContract]
        public class AppServerRequestData
        {
            [DataMember]
            public string accountid { get; set; }
            [DataMember]
            public int iPageSize { get; set; }

            [DataMember]
            public int iPageIndex { get; set; }

            [DataMember]
            public string cTitle { get; set; }

            [DataMember]
            public string dBeginData { get; set; }

            [DataMember]
            public string dEndData { get; set; }

        }

        [DataContract]
        public class MateriaRQdata
        {
            [DataMember]
            public int iPageSize { get; set; }

            [DataMember]
            public int iPageIndex { get; set; }

            [DataMember]
            public string cTitle { get; set; }

            [DataMember]
            public string dBeginData { get; set; }

            [DataMember]
            public string dEndData { get; set; }

        }

        [DataContract]
        public class MateriaSRQdata
        {
            [DataMember]
            public int id { get; set; }

            [DataMember]
            public int iType { get; set; }

            [DataMember]
            public int sendType { get; set; }

            [DataMember]
            public int filterType { get; set; }

            [DataMember]
            public List<string> phonenums { get; set; }

        }

        /// <summary>
        /// JSON request body for the typeId=5 endpoint, filled by SenderWeiChatQiYeService from
        /// same-named header elements and from the body's Content and Receiver elements. A missing
        /// element leaves its property as an empty string rather than null.
        /// </summary>
        [DataContract]
        public class AppServerRequestSendEAData
        {
            /// <summary>
            /// 应用账套号
            /// </summary>
            [DataMember]
            public string accountID { get; set; }

            /// <summary>
            /// 消息接收人
            /// </summary>
            [DataMember]
            public string cToUser { get; set; }

            /// <summary>
            /// 消息内容
            /// </summary>
            [DataMember ]
            public string content { get; set; }
            /// <summary>
            /// 消息类型
            /// </summary>
            [DataMember]
            public string contenttype { get; set; }


            /// <summary>
            /// 消息的功能ID
            /// </summary>
            [DataMember ]
            public string cFuncID { get; set; }

            /// <summary>
            /// 消息通知信息
            /// </summary>
            [DataMember]
            public string typeinfo { get; set; }

            /// <summary>
            /// 收信人email
            /// </summary>
            [DataMember ]
            public string email { get; set; }

            /// <summary>
            /// 短信人电话号码
            /// </summary>
            [DataMember]
            public string phone { get; set; }
        }

        private static string dllpathBase;
        /// <summary>
        /// Shared by ValidateMsg, ValidateMsgHeader and ValidationCallBack: the callback sets it on
        /// any schema error, and each validator tests it after reading the whole document. It is
        /// cleared only in the validators' catch blocks, so it must be false when a validation
        /// starts, or that validation fails even for a valid document.
        /// </summary>
        private bool isException = false;

       
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        public static extern UInt32 GetLastError();

     


        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int Warn_NoFile(int sendType, [MarshalAs(UnmanagedType.LPWStr)] string sAddress, [MarshalAs(UnmanagedType.LPWStr)] string sContent_type, [MarshalAs(UnmanagedType.LPWStr)] string sContentValue, [MarshalAs(UnmanagedType.LPWStr)] string sTopic, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder serror);


        

        

        /// <summary>
        /// 获取当前客户端邮件设置信息
        /// </summary>
        /// <param name="si"></param>
        /// <returns></returns>
        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int GetSetupInfo(ref SETUPINFO si);

        /// <summary>
        /// 使用CDO 发送邮件。
        /// </summary>
        /// <param name="sendType"></param>
        /// <param name="sAddress"></param>
        /// <param name="sContend_type"></param>
        /// <param name="sContendValue"></param>
        /// <param name="sTopic"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int SendMail(int sendType, [MarshalAs(UnmanagedType.LPTStr)] string sAddress, [MarshalAs(UnmanagedType.LPTStr)] string sContend_type, [MarshalAs(UnmanagedType.LPTStr)] string sContendValue, [MarshalAs(UnmanagedType.LPTStr)] String STopic, [Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder sError);

        /// <summary>
        /// SendForClient's fallback calls the native session functions in this order: IniSend, then
        /// AddFile for each attachment that exists on disk, then SendMail once per recipient, then
        /// CloseSend. Attachments are therefore registered before any SendMail call of the same
        /// session.
        /// </summary>
        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int IniSend();

        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int AddFile([MarshalAs(UnmanagedType.LPTStr)] string fileName);

        [DllImport("ufmailForClient.dll", CharSet = CharSet.Auto)]
        public static extern int CloseSend();


        /// <summary>
        /// The sequential layout mirrors the native settings structure that GetSetupInfo fills, so
        /// field order and the SizeConst byte counts must stay as they are. The byte arrays carry
        /// UTF-16 text padded with NUL characters, and each bool field is marshalled as a four-byte
        /// Win32 BOOL by default.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SETUPINFO
        {
            /// <summary>
            /// Nonzero means the native side reports mail as configured; MailSender() turns it into
            /// bIsSetup.
            /// </summary>
            public int bSetup;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] sPop3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] sSmtp;
            public int nPop3Port;
            public int nSmtpPort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] sMailUser;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] sMailPassword;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] sPostUser;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] sPostPath;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] sUserAddr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] sMailCharset;
            public bool bSmtpSSL;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] sSenderName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] sMailUser_big;
        }

        /// <summary>
        /// SMTP settings decoded by MailSender() and shared process-wide. SendForClient reads
        /// sSmtp, sMailUser, sMailPassword, sUserAddr and sUserName, all of which stay null until
        /// MailSender() has run at least once.
        /// </summary>
        private static string sSmtp;
        private static string sMailUser;
        private static string sMailPassword;
        internal static string sMailCharset;
        private static string sUserAddr;

        private static string sUserName;

        /// <summary>
        /// Read only by CheckMailSetupForClient, where the later SMTP-host test decides the
        /// returned value.
        /// </summary>
        private static bool bIsSetup;

        /// <summary>
        /// Copied from the native settings by MailSender(). SendForClient takes its SSL flag and
        /// port as parameters rather than reading these.
        /// </summary>
        internal static bool iSmtpSSL;
        internal static int ISmtpPort;
        /// <summary>
        /// Created once at type initialisation. It is used for type and style lookups and for
        /// saving messages that are left for the server to send.
        /// </summary>
        private static readonly IMessageDAO msgDao = new SQLDAOFactory().GetMessageDAO();
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageSenderForClient));

        /// <summary>
        /// Loads the client's mail settings through the native GetSetupInfo and decodes them into
        /// the static fields. A failing native call is only logged; the zero-filled buffers then
        /// decode to empty strings and bIsSetup becomes false.
        /// </summary>
        public static void MailSender()
        {

            log.Debug("MailSender");
            //获取邮件服务器设置

            SETUPINFO si = new SETUPINFO();

            // Each array is allocated at exactly its SizeConst length so the marshaller can copy
            // the fixed-size native buffers into and out of the struct that is passed by
            // reference.
            si.bSetup = 0;
            si.sPop3 = new byte[128];
            si.sSmtp = new byte[128];
            si.nPop3Port = 0;
            si.nSmtpPort = 0;
            si.sMailUser = new byte[64];
            si.sMailPassword = new byte[64];
            si.sPostUser = new byte[64];
            si.sPostPath = new byte[256];
            si.sUserAddr = new byte[256];

            si.sMailCharset = new byte[64];
            si.bSmtpSSL = false;
            si.sSenderName = new byte[80];
            si.sMailUser_big = new byte[256];
  
                //邮件设置信息读取 真实的邮件配置信息的存储地，对应GetSetupInfo（）。 

                try
                 {
                    GetSetupInfo(ref si);
                }
                catch (Exception ex)
                {
                    log.Debug(ex);
                    log.Error (ex.Message);
                }
                log.Debug ("After GetSetupInfo");
                bIsSetup = si.bSetup != 0 ? true : false;

                // Buffers are decoded as UTF-16 and NULs are trimmed from both ends. A 128-byte
                // sSmtp buffer holds at most 64 characters; a 12-character host uses 24 bytes,
                // leaving 104 zero bytes that decode to 52 NULs and are trimmed away.
                sUserAddr = Encoding.Unicode.GetString(si.sUserAddr).Trim('\0');
                sSmtp = Encoding.Unicode.GetString(si.sSmtp).Trim('\0');
                sMailUser = Encoding.Unicode.GetString(si.sMailUser).Trim('\0');
                // An empty short user name falls back to the larger sMailUser_big buffer.
                if (string.IsNullOrEmpty(sMailUser))
                {
                    sMailUser = Encoding.Unicode.GetString(si.sMailUser_big).Trim('\0');
                }
                sMailPassword = Encoding.Unicode.GetString(si.sMailPassword).Trim('\0');
                sUserName = Encoding.Unicode.GetString(si.sSenderName).Trim('\0');

                sMailCharset = Encoding.Unicode.GetString(si.sMailCharset).Trim('\0');


                // SSL flag and port are kept as read, with no range check; a zero port from failed
                // setup stays zero.
                iSmtpSSL = si.bSmtpSSL;
                ISmtpPort = si.nSmtpPort;
        }

        /// <summary>
        /// Reports whether mail can be sent from the client. The SMTP-host test below assigns the
        /// flag in both of its branches, so the result is true exactly when sSmtp is non-empty,
        /// whatever bIsSetup holds.
        /// </summary>
        private static bool CheckMailSetupForClient()
        {
            bool blImportFromSMTP = false;
               //首先检查邮箱配置信息是否正确。

                    if (!bIsSetup)
                    {
                        blImportFromSMTP = false ;
                    }
                    else
                    {
                        blImportFromSMTP = true;
                    }
                   

                    if (sSmtp == null || sSmtp == string.Empty)
                    {
                        blImportFromSMTP = false;
                    }
                    else
                    {
                        blImportFromSMTP = true;
                       
                    }
                return blImportFromSMTP;
           
        }

        #region 辅助方法注册调试打印

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Writes a tagged line to the Windows debug output. Any exception from the native call is
        /// swallowed, so tracing never interrupts a send.
        /// </summary>
        public static void OutputDebugStringByNet(string message)
        {
            try
            {
                OutputDebugString("OutputDebugStringByNetMessageSenderForClient::" + message);
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Handles typeId 8: it loads the plugin assembly by name, creates its MAMessageCenter type
        /// through reflection and calls SendMessage(header, content, message). Only assembly-load
        /// and file-not-found errors are caught and logged; any other exception propagates to
        /// PostMessage.
        /// </summary>
        private void InvokeMAServer(string header, string content)
        {
            try
            {
                Assembly assembly = Assembly.Load("PeldaVik.U8.MA.MessageCenterPlugin");
                if (assembly == null)
                {
                    log.Error("PeldaVik.U8.MA.MessageCenterPlugin 加载失败！");
                    return;
                }
                Type pluginType = assembly.GetType("PeldaVik.U8.MA.MessageCenterPlugin.MAMessageCenter");
                if (pluginType == null)
                {
                    log.Error("PeldaVik.U8.MA.MessageCenterPlugin.MAMessageCenter 加载失败！");
                    return;
                }
                // Creates the instance through the type's constructor, public or not. A null
                // result is only logged, and the SendMessage call below still goes ahead.
                object pluginInstance = pluginType.InvokeMember(null, BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, null, null);
                if (pluginInstance == null)
                {
                    log.Error("实例化YonYou.U8.MA.MessageCenterPlugin.MAMessageCenter失败！");
                }
                // Marks the third argument as by-reference, so the plugin can write an error text
                // back into args[2]. An empty or null value there counts as success.
                ParameterModifier param = new ParameterModifier(3);
                param[2] = true;
                ParameterModifier[] paramModifiers = new ParameterModifier[] { param };
                string message = "";
                object[] args = new object[] { header, content, message };
                pluginType.InvokeMember("SendMessage", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, pluginInstance, args, paramModifiers, null, null);
                // Reads the value written back by the plugin. Any non-empty text is logged as a
                // failure, but PostMessage still returns "True" for typeId 8.
                message = args[2] as string ?? "";
                if (message != "")
                {
                    log.Error("发送移动消息失败:" + message);
                }
            }
            catch(System.IO.FileLoadException er)
            {
                // FusionLog holds the assembly binder's trace of the locations it probed, which is
                // the main clue when the plugin cannot be loaded.
                log.Error(er);
                log.Error(er.FusionLog);
                if (er.InnerException != null)
                    log.Error(er.InnerException);
            }
            catch (System.IO.FileNotFoundException er)
            {
                log.Error(er);
                log.Error(er.FusionLog);
                if (er.InnerException != null)
                    log.Error(er.InnerException);
            }
        }
        #region 微信报账


        /// <summary>
        /// 微信企业号GMessage
        /// </summary>
        /// <param name="header"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public String SenderWeiChatQiYeService(string header, string content)
        {
            // Sends a typeId 5 message. The host comes from the header's EISServer element or,
            // failing that, from the login data behind the header's UserToken. Header and body
            // fields are packed into AppServerRequestSendEAData and posted as JSON. Network-level
            // failures return "Netnotconnect_Client", other WebExceptions return their message,
            // and XML parsing errors propagate to the caller.
            log.Debug("发送微信服务 微信企业号 开始！");
            log.Debug("向微信服务器发消息header：" + header);
            log.Debug("向微信服务器发消息content：" + content);
            String strAppServer = "";
            var docHeader = new XmlDocument();
            // Setting XmlResolver to null stops LoadXml from fetching external DTDs or entities
            // referenced by the header.
            docHeader.XmlResolver = null;
            docHeader.LoadXml(header);
            XmlNamespaceManager headerManger = new XmlNamespaceManager(docHeader.NameTable);
            // Every element queried below must be in the UFIDA.U8.Pub.MessageCenter namespace; the
            // ns prefix exists only for these XPath queries.
            headerManger.AddNamespace("ns", "UFIDA.U8.Pub.MessageCenter");
            XmlNode appServerNode = docHeader.SelectSingleNode("//ns:EISServer", headerManger);

          
            String accountid = "";
            if (appServerNode != null)
            {
                strAppServer = appServerNode.InnerText.ToString();
                
            }
            // The login lookup runs when EISServer is missing or empty. It is also the only place
            // accountid gets a value, so a header that supplies EISServer leaves accountid empty
            // for the account fallback further down.
            if (appServerNode == null || strAppServer == "")
            {
                #region 从当前登陆信息中获取EISServer信息
                XmlNode usertokenNode = docHeader.SelectSingleNode("//ns:UserToken", headerManger);
                #region 设置UserToken信息
                if (usertokenNode != null)
                {
                    String usertoken = usertokenNode.InnerXml.ToString();
                    clsLogin clslogin = new clsLogin();

                    // GetLoginInfo resolves the token to session data. A null result leaves
                    // strAppServer empty, which leads to the exception below.
                    UserData UD = clslogin.GetLoginInfo(usertoken);
                    if (UD != null)
                    {
                        accountid = UD.DataSource;
                        log.Debug("获取UserData信息");
                        #region 设置Login信息到MSGEntity信息
                        String loginusertoken = string.Format("<LoginInfo><SubID>{0}</SubID><AppServer>{1}</AppServer><OperDate>{2}</OperDate><DataSource>{3}</DataSource><WorkSerial>{4}</WorkSerial><UserToken>{5}</UserToken></LoginInfo>",
                             UD.cSubID, UD.AppServer, UD.operDate, UD.DataSource, UD.WorkStationSerial, usertoken);
                        clsLoginClass loginclass=new clsLoginClass();
                       
                        clsLogin clslogins = new clsLogin();
                        //获取手机配置地址
                        ServerType ServerTypemobile = ServerType.ServerType_MobileWeb;
                        // Asks the login component for the server registered as the mobile web
                        // server of the session's application server, rather than using the
                        // application server itself.
                        strAppServer = clslogins.GetServerExInfo(UD.AppServer.ToString(), ServerTypemobile);
                        #endregion

                    }
                }
                #endregion
                #endregion
            }
            OutputDebugStringByNet(strAppServer);
            // Without a host there is nowhere to post, so this method throws instead of returning
            // a status string. The message starts with "404:", unlike the typeId 4 variant.
            if (strAppServer == "" || strAppServer == null)
            {
                OutputDebugStringByNet("请配置互联网服务器!");
                throw new Exception("404:请配置互联网服务器！");
            }
            

            String weichatHosturl = strAppServer;

            if (string.IsNullOrEmpty(weichatHosturl))
            { log.Error("weichat QiYe service address is null"); }

            // The server value is placed after a fixed http scheme and before a fixed path, so it
            // must hold only host and optional port text, with no scheme of its own.
            String host = "http://" + weichatHosturl + "/eis/api/msg/PostMessage/?typeId=5";
            

            log.Debug("发送微信服务企业号: " + host);
           

            //构建对象
            AppServerRequestSendEAData material = new AppServerRequestSendEAData();

            var accountIDNode = docHeader.SelectSingleNode("//ns:account", headerManger);
            String account = "";
            if (accountIDNode != null)
            {
                account = accountIDNode.InnerText.ToString();

            }
            // Account falls back to the login DataSource with every '#' replaced by '(default)',
            // so "001#" becomes "001(default)". When neither source gives a value, the account
            // stays empty.
            if (accountIDNode == null || account == "")
            {
                account = accountid.Replace("#", "(default)");
            }
             material.accountID = account;

            //添加功能ID
             var FuncIDNode = docHeader.SelectSingleNode("//ns:FunctionID", headerManger);
            String  FuncID = "";
              if (FuncIDNode != null)
            {
                FuncID = FuncIDNode.InnerText.ToString();

            }
            material.cFuncID = FuncID;
             var typeinfoNode = docHeader.SelectSingleNode("//ns:typeinfo", headerManger);
            String typeinfo = "";
            if (typeinfoNode  != null)
            {
                typeinfo = typeinfoNode.InnerText.ToString();
            }
            material.typeinfo = typeinfo;
             var contenttypeNode = docHeader.SelectSingleNode("//ns:contenttype", headerManger);
            String contenttype = "";
            if (contenttypeNode  != null)
            {
                contenttype = contenttypeNode.InnerText.ToString();
            }
            material.contenttype = contenttype;
             var emailNode = docHeader.SelectSingleNode("//ns:email", headerManger);
            String email = "";
            if (emailNode  != null)
            {
                email = emailNode.InnerText.ToString();
            }
                material.email = email;
             var phoneNode = docHeader.SelectSingleNode("//ns:phone", headerManger);
            String phone = "";
            if (phoneNode != null)
            {
                phone = phoneNode.InnerText.ToString();
            }
            material.phone = phone;

            var docmessage = new XmlDocument();
            docmessage.XmlResolver = null;
            #region 构建req对象报文
            docmessage.LoadXml(content);
            XmlNamespaceManager manager = new XmlNamespaceManager(docmessage.NameTable);
            manager.AddNamespace("nsmessage", "UFIDA.U8.Pub.MessageCenter");
            
            String messagecontent = "";
            var messageNode = docmessage.SelectSingleNode("//nsmessage:Content", manager);
            if (messageNode != null)
            {
                // Takes the inner XML of Content, markup included, and sends the Base64 of its
                // UTF-8 bytes, so "ab" is sent as "YWI=". The catch keeps the raw text if encoding
                // fails.
                messagecontent = messageNode.InnerXml.ToString();
                try
                {
                    messagecontent = System.Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(messagecontent));
                }
                catch (Exception)
                {
                    messagecontent = messageNode.InnerXml.ToString();
                }
            }
            material.content = messagecontent;
            
          
            String receiver = "";
            var receiverNode = docmessage.SelectSingleNode("//nsmessage:Receiver", manager);
            if (receiverNode != null)
            {
                // The Receiver element's inner XML is passed through unchanged as the recipient
                // string.
                receiver = receiverNode.InnerXml.ToString();
            }
            material.cToUser = receiver;
            #endregion
           
            //对象序列化 为查询条件
            string jsondata = TestConsole.TestCase.JsonHelper.SerializeObject(material);

            if (host.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
            }


            List<String> mateinres = new List<string>();
           
            // ContentLength is set from the UTF-8 byte count, not the character count, so
            // multi-byte characters are counted correctly before the body is written.
            byte[] reqjsondata = Encoding.UTF8.GetBytes(jsondata);
            var webRequest = (HttpWebRequest)WebRequest.Create(host);

            webRequest.Method = "POST";
            webRequest.ContentLength = reqjsondata.Length;
            webRequest.ContentType = "application/json";
               try 
            { 
                   
                        Stream request = webRequest.GetRequestStream();
                        request.Write(reqjsondata, 0, reqjsondata.Length);
                        //设置为90s 过期时间
                       webRequest.Timeout = 90000; 
                                 webRequest.Headers.Set("Pragma", "no-cache");
                                 request.Flush();
                                request.Close();
                                //读取返回值  
                                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                                Stream streamReceive = response.GetResponseStream();
                                Encoding encoding = Encoding.UTF8;
                                StreamReader streamReader = new StreamReader(streamReceive, encoding);
                                // The whole response body is read as UTF-8 and returned unchanged
                                // as this send's result.
                                string respones = streamReader.ReadToEnd();
                              
                                streamReceive.Dispose();
                                streamReader.Dispose();
                                log.Debug("发送微信企业服务结束！");
           
                                OutputDebugStringByNet("客户端发送" + respones);
                                return respones;

            }  
            catch (WebException exception)
              {

                  // DNS, connect, receive and error-status failures all collapse into the fixed
                  // "Netnotconnect_Client" status; ProtocolError covers a reply with an error code
                  // such as 500. Any other WebException status, a timeout for example, returns the
                  // exception text instead.
                  if ((exception.Status == WebExceptionStatus.NameResolutionFailure) || (exception.Status == WebExceptionStatus.ReceiveFailure) || ((exception.Status == WebExceptionStatus.ProtocolError) || (exception.Status == WebExceptionStatus.ConnectFailure)))
                  {
                      return "Netnotconnect_Client";

                  }
                  else
                  {
                      OutputDebugStringByNet("客户端发送" + exception.Message.ToString());
                      return exception.Message.ToString();
                  }

              }
        }

          /// <summary>
          /// Sends a typeId 7 push. The host is the header's AppServer element or, failing that,
          /// the session's application server taken from the UserToken login data. The body is the
          /// inner XML of the first EisPushMessage element, posted as application/xml to the
          /// mapush.ashx handler. Unlike the other two senders, an empty host is only logged and is
          /// still used to build the request.
          /// </summary>
          public String SenderWeiChatPushMessageService(string header, string content)
        {
            log.Debug("发送微信服务 PUSH 消息开始！");
            log.Debug("向微信服务器发消息header：" + header);
            log.Debug("向微信服务器发消息content：" + content);
            String strAppServer = "";
            var docHeader = new XmlDocument();
            docHeader.XmlResolver = null;
            docHeader.LoadXml(header);
            XmlNamespaceManager headerManger = new XmlNamespaceManager(docHeader.NameTable);
            headerManger.AddNamespace("ns", "UFIDA.U8.Pub.MessageCenter");
            XmlNode appServerNode = docHeader.SelectSingleNode("//ns:AppServer", headerManger);

          
            String accountid = "";
            if (appServerNode != null)
            {
                strAppServer = appServerNode.InnerText.ToString();
                
            }
            if (appServerNode == null || strAppServer == "")
            {
                #region 从当前登陆信息中获取EISServer信息
                XmlNode usertokenNode = docHeader.SelectSingleNode("//ns:UserToken", headerManger);
                #region 设置UserToken信息
                if (usertokenNode != null)
                {
                    String usertoken = usertokenNode.InnerXml.ToString();
                    clsLogin clslogin = new clsLogin();

                    UserData UD = clslogin.GetLoginInfo(usertoken);
                    if (UD != null)
                    {
                        accountid = UD.DataSource;
                        log.Debug("获取UserData信息");
                        #region 设置Login信息到MSGEntity信息
                        String loginusertoken = string.Format("<LoginInfo><SubID>{0}</SubID><AppServer>{1}</AppServer><OperDate>{2}</OperDate><DataSource>{3}</DataSource><WorkSerial>{4}</WorkSerial><UserToken>{5}</UserToken></LoginInfo>",
                             UD.cSubID, UD.AppServer, UD.operDate, UD.DataSource, UD.WorkStationSerial, usertoken);
                    
                        clsLoginClass loginclass=new clsLoginClass();
                       
                        clsLogin clslogins = new clsLogin();
                        //获取手机配置地址
                        ServerType ServerTypemobile = ServerType.ServerType_MobileWeb;
                        // Uses the application server directly, with no mobile-server lookup as in
                        // the typeId 4 and 5 senders.
                        strAppServer = UD.AppServer.ToString();
                        #endregion

                    }
                }
                #endregion
                #endregion
            }
            String weichatHosturl = strAppServer;

            if (string.IsNullOrEmpty(weichatHosturl))
            { log.Error("weichat PUSH service address is null"); }
            System.Diagnostics.Debug.WriteLine("******************" + weichatHosturl);
            String host = "http://" + weichatHosturl + "/U8Auditwebsite/mapush.ashx";
          
            //构建对象
            #region 准备参数
            if (host.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
            }


            List<String> mateinres = new List<string>();

            String messagecontent = "";
            var docmessage = new XmlDocument();
            docmessage.XmlResolver = null;
            docmessage.LoadXml(content);
            // This query has no namespace prefix, so it matches only an EisPushMessage element in
            // no namespace. If none is found, an empty body is posted.
            var messageNode = docmessage.SelectSingleNode("//EisPushMessage");
          
            if (messageNode != null)
            {
                messagecontent = messageNode.InnerXml.ToString();
            }
            byte[] reqjsondata = Encoding.UTF8.GetBytes(messagecontent);
            var webRequest = (HttpWebRequest)WebRequest.Create(host);

            webRequest.Method = "POST";
            // Length is again the UTF-8 byte count of the body, set before the stream is opened.
            webRequest.ContentLength = reqjsondata.Length;
            webRequest.ContentType = "application/xml";
            #endregion

            try
            {
            Stream request = webRequest.GetRequestStream();
            request.Write(reqjsondata, 0, reqjsondata.Length);
            //设置为90s 过期时间
            webRequest.Timeout = 90000;
            webRequest.Headers.Set("Pragma", "no-cache");
            request.Flush();
            request.Close();
           
                   
                              
                                //读取返回值  
                                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                                Stream streamReceive = response.GetResponseStream();
                                Encoding encoding = Encoding.UTF8;
                                StreamReader streamReader = new StreamReader(streamReceive, encoding);
                                string respones = streamReader.ReadToEnd();

                                streamReceive.Dispose();
                                streamReader.Dispose();
                               
                               
                                OutputDebugStringByNet("客户端发送" + respones);
                                return respones;

            }  
            catch (WebException exception)
              {

                  // Same status mapping as the typeId 5 sender: network-level failures give
                  // "Netnotconnect_Client", and any other status gives the exception text.
                  if ((exception.Status == WebExceptionStatus.NameResolutionFailure) || (exception.Status == WebExceptionStatus.ReceiveFailure) || ((exception.Status == WebExceptionStatus.ProtocolError) || (exception.Status == WebExceptionStatus.ConnectFailure)))
                  {
                      return "Netnotconnect_Client";

                  }
                  else
                  {
                      OutputDebugStringByNet("客户端发送" + exception.Message.ToString());
                      return exception.Message.ToString();
                  }

              }
        }


          /// <summary>
          /// Sends a typeId 4 message as MaterialSdata JSON to the same PostMessage API, with query
          /// typeId=4. The host is resolved as for typeId 5, and the only recipient is the header's
          /// userid element.
          /// </summary>
          public String SenderWeiChatGongZhongService(string header, string content)
        {
            log.Debug("发送微信PUSH消息开始！");
            log.Debug("向微信PUSH消息发消息header：" + header);
            log.Debug("向微信PUSH消息发消息content：" + content);
            String strAppServer = "";
            var docHeader = new XmlDocument();
            docHeader.XmlResolver = null;
            docHeader.LoadXml(header);
            XmlNamespaceManager headerManger = new XmlNamespaceManager(docHeader.NameTable);
            headerManger.AddNamespace("ns", "UFIDA.U8.Pub.MessageCenter");
            XmlNode appServerNode = docHeader.SelectSingleNode("//ns:EISServer", headerManger);


            String accountid = "";
            if (appServerNode != null)
            {
                strAppServer = appServerNode.InnerText.ToString();

            }
            if (appServerNode == null || strAppServer == "")
            {
                #region 从当前登陆信息中获取EISServer信息
                XmlNode usertokenNode = docHeader.SelectSingleNode("//ns:UserToken", headerManger);
                #region 设置UserToken信息
                if (usertokenNode != null)
                {
                    String usertoken = usertokenNode.InnerXml.ToString();
                    clsLogin clslogin = new clsLogin();

                    UserData UD = clslogin.GetLoginInfo(usertoken);
                    if (UD != null)
                    {
                        accountid = UD.DataSource;
                        log.Debug("获取UserData信息");
                        #region 设置Login信息到MSGEntity信息
                        String loginusertoken = string.Format("<LoginInfo><SubID>{0}</SubID><AppServer>{1}</AppServer><OperDate>{2}</OperDate><DataSource>{3}</DataSource><WorkSerial>{4}</WorkSerial><UserToken>{5}</UserToken></LoginInfo>",
                             UD.cSubID, UD.AppServer, UD.operDate, UD.DataSource, UD.WorkStationSerial, usertoken);
                        clsLoginClass loginclass = new clsLoginClass();

                        clsLogin clslogins = new clsLogin();
                        //获取手机配置地址
                        ServerType ServerTypemobile = ServerType.ServerType_MobileWeb;
                        strAppServer = clslogins.GetServerExInfo(UD.AppServer.ToString(), ServerTypemobile);
                        #endregion

                    }
                }
                #endregion
                #endregion
            }
            OutputDebugStringByNet(strAppServer);
            if (strAppServer == "" || strAppServer == null)
            {
                OutputDebugStringByNet("请配置互联网服务器!");
                // Same missing-host exception as the typeId 5 sender, but without the "404:"
                // prefix.
                throw new Exception("请配置互联网服务器！");
            }

            String weichatHosturl = strAppServer;

            if (string.IsNullOrEmpty(weichatHosturl))
            { log.Error("weichat PUSH service address is null"); }
            #region 组装微信消息
            var material = new MaterialSdata();

            // accountid is filled only when the login fallback ran. When the header already
            // carries EISServer, the account sent is an empty string.
            accountid = accountid.Replace("#", "(default)");
            material.accountid = accountid;

            var filterTypeNode = docHeader.SelectSingleNode("//ns:filter_type", headerManger);
            String filterType = "";
            if (filterTypeNode != null)
            {
                filterType = filterTypeNode.InnerText.ToString();

            }
            material.filter_type = filterType;
            // Always "2" here; the header cannot change it.
            material.send_type = "2";

            //添加成员账号的信息

            String MaterialUserName = "";
            // userid is read as inner XML, so any markup inside that element is copied into the
            // member entry too.
            var MaterialUserNode = docHeader.SelectSingleNode("//ns:userid", headerManger);
            if (MaterialUserNode != null)
            {
                MaterialUserName = MaterialUserNode.InnerXml.ToString();
            }
            // Wraps the user id in literal double quotes, so user id u01 becomes a five-character
            // string with a quote at each end before serialization.
            MaterialUserName = "\"" + MaterialUserName + "\"";
            material.members = new List<string> { MaterialUserName };

            //构建req对象
            //对象序列化 为查询条件
            string jsondata = TestConsole.TestCase.JsonHelper.SerializeObject(material);

            //HTTP POST
        
           
            String host = "http://" + weichatHosturl + "/eis/api/msg/PostMessage/?typeId=4";

            if (host.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            { 
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
            }


            List<String> mateinres = new List<string>();
            // ContentLength follows the UTF-8 byte length of the serialized JSON.
            byte[] reqjsondata = Encoding.UTF8.GetBytes(jsondata);
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(host);
            webRequest.Method = "POST";
            webRequest.ContentLength = reqjsondata.Length;
            webRequest.ContentType = "application/json";
            #endregion

            try
            {
            Stream request = webRequest.GetRequestStream();
            request.Write(reqjsondata, 0, reqjsondata.Length);
            //设置为90s 过期时间
            webRequest.Timeout = 90000;
            webRequest.Headers.Set("Pragma", "no-cache");
            request.Flush();
            request.Close();
          
                   
                              
                                //读取返回值  
                                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                                Stream streamReceive = response.GetResponseStream();
                                Encoding encoding = Encoding.UTF8;
                                StreamReader streamReader = new StreamReader(streamReceive, encoding);
                                string respones = streamReader.ReadToEnd();

                                streamReceive.Dispose();
                                streamReader.Dispose();
                               
                               
                                OutputDebugStringByNet("客户端发送" + respones);
                                return respones;

            }  
            catch (WebException exception)
              {

                  // Network-level failures map to "Netnotconnect_Client" here too; other statuses
                  // return the exception message.
                  if ((exception.Status == WebExceptionStatus.NameResolutionFailure) || (exception.Status == WebExceptionStatus.ReceiveFailure) || ((exception.Status == WebExceptionStatus.ProtocolError) || (exception.Status == WebExceptionStatus.ConnectFailure)))
                  {
                      return "Netnotconnect_Client";

                  }
                  else
                  {
                      OutputDebugStringByNet("客户端发送" + exception.Message.ToString());
                      return exception.Message.ToString();
                  }

              }
        }


        /// <summary>
        /// Accepts a server certificate only when the platform's own chain and name checks reported
        /// no policy errors. Once installed on ServicePointManager, the callback is process-wide
        /// and applies to every later HTTPS request in the application domain.
        /// </summary>
        private static bool RemoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        #endregion

        /// <summary>
        /// Main entry point. It loads dependencies, rejects empty input with a status string, then
        /// dispatches by typeId: 8, 5, 4 and 7 return before any schema check, and 6 gets a
        /// UserToken and is queued. Type 1 is tried as client-side mail, and every other type is
        /// saved for the server. Returns "True" when delivered here and "Send To Apperver" when
        /// left for the server. An unknown type, or a header or body that fails its schema, throws.
        /// </summary>
        public string PostMessage(int typeId, string header, string content)
        {
            log.Debug("content " + content);
         OutputDebugStringByNet ("MessageClient: " + Assembly.GetExecutingAssembly().Location);
            // Both dependency loaders run on every call, before the empty-input check.
            MessageDispatcher.LoadDependentAssemblyDll_DotNet();
            MessageDispatcher.LoaddependentAssemblyDll_VC();

            if(string .IsNullOrEmpty(header)||string .IsNullOrEmpty(content))
            {
                log.Warn("消息头或者消息体不能为空");
                return "Header OR message is NULL";
                 
            }
            // The plugin's result is only logged, so typeId 8 reports "True" unless an exception
            // other than a load failure escapes.
            if (typeId == 8)
            {
                InvokeMAServer(header, content);
                return "True";
            }

            if (typeId == 5)
            {
                return SenderWeiChatQiYeService(header, content);
            }
            if (typeId == 4)
            {
                return SenderWeiChatGongZhongService(header, content);
            }

             if (typeId == 7)
            {
                return SenderWeiChatPushMessageService(header, content);
            }

            // For typeId 6, a header without UserToken gets one appended from the platform
            // context, so the queued message carries the caller's session. Lookups use the root
            // element's namespace. Any failure is only traced, and the header is then left as it
            // was.
            if (typeId == 6 && !string.IsNullOrEmpty(header))
            {
                try
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(header);
                    System.Xml.XmlNamespaceManager xmlNameSpace=new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
                    xmlNameSpace.AddNamespace("my", xmlDoc.DocumentElement.NamespaceURI);
                    System.Xml.XmlNode node = xmlDoc.SelectSingleNode("//my:UserToken", xmlNameSpace);
                    if (node == null)
                    {
                        if (!string.IsNullOrEmpty(UFPlatformContext.Current.Token))
                        {
                            System.Xml.XmlElement element = xmlDoc.CreateElement("UserToken",
                                                                            xmlDoc.DocumentElement.NamespaceURI);
                            element.InnerText = UFPlatformContext.Current.Token;
                            xmlDoc.DocumentElement.AppendChild(element);
                            header = xmlDoc.OuterXml;
                        }
                    }
                }
                catch (Exception exp)
                {
                    System.Diagnostics.Trace.WriteLine("为UTU消息补UserToken的过程中报错："+exp.Message);
                }
            }

            // Types 5, 4, 7 and 8 have already returned, so only the remaining ids need a stored
            // type definition. A missing definition throws ArgumentException.
            MsgTypeEntity msgType = msgDao.GetMsgTypeById(typeId);
           
            if (msgType == null)
            {
                log.Warn("类型不存在，请使用定义好的消息类型");
                throw new ArgumentException("类型不存在，请使用定义好的消息类型");
            }
            // The header schema comes from the embedded resource MessageHeader.xsd, and its stream
            // is closed right after the header check.
            Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MessageHeader.xsd");
            // Schema checks are skipped for strings of 10 * 1024 * 1024 = 10,485,760 characters or
            // more, so oversized input goes straight to deserialization unchecked.
            if (header.Length < 10 * 1024 * 1024)
                ValidateMsgHeader(header, schemaStream);

           schemaStream.Close();
            if (content.Length < 10 * 1024 * 1024)
               ValidateMsg(content, msgType.Schema);

            

            // GetMessageHeader throws if the root element does not match MessageHeader, so the
            // code below can rely on msgHeader being non-null.
            MessageHeader msgHeader = GetMessageHeader(header);
            
            IList<string> fileList = new List<string>();
            char[] splitFlag = { ',' };

            // Attached is a comma-separated list of name[Base64] items, such as
            // "a.txt[QUJD],b.pdf[REVG]". The Base64 alphabet contains no comma or bracket, but a
            // file name containing one breaks this split.
            if (!String.IsNullOrEmpty(msgHeader.Attached))
            {
                //读取并且缓存文件
                String[] tempArray = null;

                try
                {
                    tempArray = msgHeader.Attached.Split(splitFlag);
                }
                catch (Exception) 
                {
                    throw new ArgumentException("Mail Attached File Is Too Big");
                }
                
                foreach (String file in tempArray )
                {
                    //获取并且得到应该存放的磁盘路径，为了避免名字重复将会使用GUID值作为名字。
                    String[] tempFileAttach = file.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    // An item lacking either the name or the data part is skipped; "a.txt[]"
                    // splits into one element only.
                    if (tempFileAttach.Length < 2)
                        continue;

                    // Attachments go into an attach folder under the install path, which is
                    // created on first use.
                    String uploadDir = Path.Combine(SQLDAOImp.GetInstallPath(), "attach");


                  

                    if (!Directory.Exists(uploadDir))
                        Directory.CreateDirectory(uploadDir);

                    String tempFilePathStr = tempFileAttach[0].ToString();

                  
                    System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件:",tempFilePathStr));
                   
                    // Only the file name is kept from the supplied path. Any directory part in the
                    // header is dropped, so two attachments with the same name land on the same
                    // path in attach.
                    String destFileName = Path.Combine(uploadDir, Path.GetFileName(tempFilePathStr));

                    System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件:", destFileName));
                    
                    

                    //判断文件是否已经存在，那么就需要重新生成新的文件名
                    if (System.IO.File.Exists(destFileName))
                    {
                        // An existing file of the same name is deleted and replaced. If deletion
                        // fails, for example because the file is locked, the attachment goes into
                        // a new subfolder instead.
                        bool deleteFailed = false;
                        try
                        {
                            System.IO.File.Delete(destFileName);
                        }
                        catch (Exception )
                        {
                           //说明文件有问题，存在文件不能被删除；
                            deleteFailed = true;
                        }

                        //发现文件是不能够删除的，或者被锁定不予被删除。
                        if (deleteFailed)
                        {
                            Random random=new Random ();

                          int  intnumb=  random.Next();

                            String strTime = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff");

                            // The subfolder name is a random non-negative int, a dash and the
                            // current local time formatted down to milliseconds.
                            String strUUIndex = intnumb.ToString() + "-" + strTime;

                            // With the counter starting at 10, the loop runs at most once. A clash
                            // draws a new number at or above the old one and sets the counter to
                            // 11. If that name also exists, a GUID-named folder is used instead.
                            int createNewDir=10;
                          String destDirNameByTime=Path.Combine(uploadDir, strUUIndex);
                          System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件1:", destDirNameByTime));

                         

                          while (Directory.Exists(destDirNameByTime) && createNewDir <= 10)
                            {
                                intnumb = random.Next(intnumb, int.MaxValue);
                                strUUIndex = intnumb.ToString() + "-" + strTime;

                                 destDirNameByTime = Path.Combine(uploadDir, strUUIndex);
                                 System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件2:", destDirNameByTime));
                                
                                

                                createNewDir = createNewDir + 1;
                            }
                          if (createNewDir > 10)
                          {
                              if (Directory.Exists(destDirNameByTime))
                              {

                                   destDirNameByTime = Path.Combine(uploadDir, System.Guid.NewGuid().ToString());
                                   System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件3:", destDirNameByTime));
                                 

                              }
                          }

                          // The chosen folder is created, and the attachment keeps its original
                          // file name inside it.
                          Directory.CreateDirectory(destDirNameByTime);
                          destFileName = Path.Combine(destDirNameByTime, Path.GetFileName(tempFilePathStr));


                          System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件3:", destFileName));
                          

                        }



                    }

                    // FileMode.Create truncates any file at the path. Invalid Base64 is only
                    // logged here, which leaves an empty file that is still added to the list.
                    BinaryWriter bw = new BinaryWriter(File.Open(destFileName, FileMode.Create));
                    try
                    {
                        bw.Write(Convert.FromBase64String(tempFileAttach[1]));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }
                    finally
                    {
                        bw.Close();
                    }

                    //编码问题设置如下。
                    UFIDA.U8.Pub.MessageCenter.MailSender.WriteFileContentToTxtFile(destFileName, tempFileAttach[1]);
                    fileList.Add(destFileName);
                }
            }

            // Joins the saved full paths with commas, so two files give "path1,path2"; the
            // trailing comma is removed below.
            string filelistStr = "";

            foreach (string file in fileList)
            {
                filelistStr += String.Format("{0},", file);
            }

            // An empty list stays an empty string, so a message without attachments gets "" for
            // its attachment field.
            if (filelistStr.Length > 0)
                filelistStr = filelistStr.Remove(filelistStr.Length - 1);


            //构建消息实体，并且进行消息持久化和发送
            MsgEntity msg = new MsgEntity(typeId, msgHeader.Subject, content, msgHeader.StyleId,
                                          msgHeader.Sender, msgHeader.Receiver.ToString(), ConvertSenderType(msgHeader.SenderType),
                                          msgHeader.Account, msgHeader.Year, "", filelistStr );

        
            // When the platform context has a logged-in user, the message carries a LoginInfo XML
            // block built from the session fields and the current token.
            UserData ud = UFPlatformContext.Current.UserData;
            #region 设置UserToken信息
            if (ud  != null)
            {
                log.Debug("获取UserData信息");

                msg.UserToken = String.Format("<LoginInfo><SubID>{0}</SubID><AppServer>{1}</AppServer><OperDate>{2}</OperDate><DataSource>{3}</DataSource><WorkSerial>{4}</WorkSerial><UserToken>{5}</UserToken></LoginInfo>",
                     ud.cSubID, ud.AppServer, ud.operDate, ud.DataSource, ud.WorkStationSerial, UFPlatformContext.Current.Token);
            }
            #endregion 设置UserToken信息

            //当typeId为Mocker专用消息中心客户端中心消息时，消息直接发送到消息队列中
            if (typeId == 6)
            {
                // Type 6 messages are queued and reported as delivered without being saved through
                // the DAO here.
                MessageQueue queue=new MessageQueue();
                queue.SendMessage(msg);
                return "True" ;
            }
            else
            {
                #region 消息发送以及持久化的情况
                bool IsSendByClient = false;
                // Only mail (type 1) is attempted on the client, and any exception from
                // SendByClient counts as a failure.
                if (typeId == 1)
                {
                   
                    try
                    {
                       IsSendByClient = SendByClient(msg);
                    }
                    catch (Exception)
                    {
                       IsSendByClient = false;
                    }

                }
                //如果消息是邮件，并且使用客户端发送邮件失败的话。也将会交给服务器发送
                if (IsSendByClient == false)
                {
                    // Anything not sent on the client is saved through the DAO, and the caller
                    // gets "Send To Apperver" instead of "True".
                    OutputDebugStringByNet("PostMessage 使用客户端发送邮件失败---");
                    msgDao.SaveOrUpdate(msg);//持久化消息内容.
                    return "Send To Apperver";//需要让服务器发送消息
                }
                else
                {
                    OutputDebugStringByNet(" PostMessage 使用客户端发送邮件成功，不需要使用服务端发送邮件了。---");
                    return "True";
                }
               
                #endregion
            }



        }

        /// <summary>
        /// 按消息类型发送微信消息
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="header"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public string PostMessageForWeiChat(int typeId, string header, string context)
        {


           
            // Sends types 5, 4 and 7 to their HTTP senders with no validation, dependency loading
            // or empty-input check. Returns the sender's status string, or "TypeIDError" for any
            // other id.
            string strWeiChatSendRes = "";
            if (typeId == 5)
            {
                strWeiChatSendRes = SenderWeiChatQiYeService(header, context);
                return strWeiChatSendRes;
            }
           else  if (typeId == 4)
            {
                
                strWeiChatSendRes = SenderWeiChatGongZhongService(header, context);
                return strWeiChatSendRes;
            }
           else if (typeId == 7)
            {

                strWeiChatSendRes = SenderWeiChatPushMessageService(header, context);
                return strWeiChatSendRes;
            }
            return "TypeIDError";



        }

        /// <summary>
        /// Client-only variant of PostMessage: it validates, saves attachments and builds the
        /// MsgEntity the same way, but has no special-type dispatch and saves nothing. Returns true
        /// only for type 1 mail that SendByClient delivered. Empty input, an unknown type, an
        /// attachment list that cannot be split or invalid Base64 return false, while schema
        /// failures still throw.
        /// </summary>
        public bool PostMessageForClient(int typeId, string header, string context)
        {

        
            bool blClient = false;
            log.Debug("PostMessageForClient::content " + context);
            OutputDebugStringByNet("MessageClient: " + Assembly.GetExecutingAssembly().Location);
            MessageDispatcher.LoadDependentAssemblyDll_DotNet();
            MessageDispatcher.LoaddependentAssemblyDll_VC();

            if (string.IsNullOrEmpty(header) || string.IsNullOrEmpty(context))
            {
                log.Warn("消息头或者消息体不能为空");
                return blClient ;

            }

            

            // An unknown type returns false here, where PostMessage throws ArgumentException.
            MsgTypeEntity msgType = msgDao.GetMsgTypeById(typeId);

            if (msgType == null)
            {
                log.Warn("类型不存在，请使用定义好的消息类型");
                log.Debug("PostMessageForClient::类型不存在，请使用定义好的消息类型");
                return blClient;
            }
            Stream schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MessageHeader.xsd");
            // Same 10,485,760-character limit as in PostMessage: longer header or body text skips
            // its schema check.
            if (header.Length < 10 * 1024 * 1024)
                ValidateMsgHeader(header, schemaStream);

            schemaStream.Close();
            if (context.Length < 10 * 1024 * 1024)
                ValidateMsg(context, msgType.Schema);



            MessageHeader msgHeader = GetMessageHeader(header);

            IList<string> fileList = new List<string>();
            char[] splitFlag = { ',' };

            if (!String.IsNullOrEmpty(msgHeader.Attached))
            {
                //读取并且缓存文件
                String[] tempArray = null;

                try
                {
                    tempArray = msgHeader.Attached.Split(splitFlag);
                }
                catch (Exception)
                {
                    log.Debug("PostMessageForClient::Mail Attached File Is Too Big");
                    return blClient;
                }

                foreach (String file in tempArray)
                {
                    //获取并且得到应该存放的磁盘路径，为了避免名字重复将会使用GUID值作为名字。
                    String[] tempFileAttach = file.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tempFileAttach.Length < 2)
                        continue;

                    // Attachment handling matches PostMessage: files go to the attach folder by
                    // bare file name, with a random-and-time subfolder when an existing file
                    // cannot be deleted.
                    String uploadDir = Path.Combine(SQLDAOImp.GetInstallPath(), "attach");




                    if (!Directory.Exists(uploadDir))
                        Directory.CreateDirectory(uploadDir);

                    String tempFilePathStr = tempFileAttach[0].ToString();


                    System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件:", tempFilePathStr));

                    String destFileName = Path.Combine(uploadDir, Path.GetFileName(tempFilePathStr));

                    System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件:", destFileName));



                    //判断文件是否已经存在，那么就需要重新生成新的文件名
                    if (System.IO.File.Exists(destFileName))
                    {
                        bool deleteFailed = false;
                        try
                        {
                            System.IO.File.Delete(destFileName);
                        }
                        catch (Exception)
                        {
                            //说明文件有问题，存在文件不能被删除；
                            deleteFailed = true;
                        }

                        //发现文件是不能够删除的，或者被锁定不予被删除。
                        if (deleteFailed)
                        {
                            Random random = new Random();

                            int intnumb = random.Next();

                            String strTime = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff");

                            String strUUIndex = intnumb.ToString() + "-" + strTime;

                            int createNewDir = 10;
                            String destDirNameByTime = Path.Combine(uploadDir, strUUIndex);
                            System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件1:", destDirNameByTime));



                            // The counter again starts at 10, so at most one retry name is drawn
                            // before the GUID fallback.
                            while (Directory.Exists(destDirNameByTime) && createNewDir <= 10)
                            {
                                intnumb = random.Next(intnumb, int.MaxValue);
                                strUUIndex = intnumb.ToString() + "-" + strTime;

                                destDirNameByTime = Path.Combine(uploadDir, strUUIndex);
                                System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件2:", destDirNameByTime));



                                createNewDir = createNewDir + 1;
                            }
                            if (createNewDir > 10)
                            {
                                if (Directory.Exists(destDirNameByTime))
                                {

                                    destDirNameByTime = Path.Combine(uploadDir, System.Guid.NewGuid().ToString());
                                    System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件3:", destDirNameByTime));


                                }
                            }

                            Directory.CreateDirectory(destDirNameByTime);
                            destFileName = Path.Combine(destDirNameByTime, Path.GetFileName(tempFilePathStr));


                            System.Diagnostics.Debug.WriteLine(string.Format("开始处理附件3:", destFileName));


                        }



                    }

                    BinaryWriter bw = new BinaryWriter(File.Open(destFileName, FileMode.Create));
                    try
                    {
                        bw.Write(Convert.FromBase64String(tempFileAttach[1]));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        // Unlike PostMessage, one invalid Base64 attachment stops the whole send
                        // with false. The finally block still closes the writer, leaving an empty
                        // file on disk.
                        return blClient ;
                    }
                    finally
                    {
                        bw.Close();
                    }

                    //编码问题设置如下。
                    UFIDA.U8.Pub.MessageCenter.MailSender.WriteFileContentToTxtFile(destFileName, tempFileAttach[1]);
                    fileList.Add(destFileName);
                }
            }

            string filelistStr = "";

            foreach (string file in fileList)
            {
                filelistStr += String.Format("{0},", file);
            }

            if (filelistStr.Length > 0)
                filelistStr = filelistStr.Remove(filelistStr.Length - 1);


            //构建消息实体，并且进行消息发送
            MsgEntity msg = new MsgEntity(typeId, msgHeader.Subject, context, msgHeader.StyleId,
                                          msgHeader.Sender, msgHeader.Receiver.ToString(), ConvertSenderType(msgHeader.SenderType),
                                          msgHeader.Account, msgHeader.Year, "", filelistStr);


            // The LoginInfo block is attached here as well, although only type 1 messages are sent
            // further on.
            UserData ud = UFPlatformContext.Current.UserData;
            #region 设置UserToken信息
            if (ud != null)
            {
                log.Debug("获取UserData信息");

                msg.UserToken = String.Format("<LoginInfo><SubID>{0}</SubID><AppServer>{1}</AppServer><OperDate>{2}</OperDate><DataSource>{3}</DataSource><WorkSerial>{4}</WorkSerial><UserToken>{5}</UserToken></LoginInfo>",
                     ud.cSubID, ud.AppServer, ud.operDate, ud.DataSource, ud.WorkStationSerial, UFPlatformContext.Current.Token);
            }
            #endregion 设置UserToken信息

           
                #region 消息发送的情况
                // Types other than mail fall through with blClient still false, even though their
                // attachments were already written.
                if (typeId == 1)
                {

                    try
                    {
                        blClient = SendByClient(msg);
                       
                    }
                    catch (Exception)
                    {
                        blClient = false;
                    }

                    if (blClient == false)
                    {
                        OutputDebugStringByNet("PostMessageForClient 使用客户端发送邮件失败---");
                       
                    }
                    else
                    {
                        OutputDebugStringByNet(" PostMessageForClient 使用客户端发送邮件成功，不需要使用服务端发送邮件了。---");
                       
                    }
                }
                return blClient;
                #endregion



        }

        /// <summary>
        /// Checks the body against its type schema (errors are only logged), builds the channel
        /// senders and sends with each. The result is that of the last sender tried, so an earlier
        /// success is overwritten by a later failure. An empty sender list yields false.
        /// </summary>
        public bool SendByClient(MsgEntity msg)
        {


            bool blClient = false;
            try
            {
                
                //验证消息是否符合消息类型定义的规范
                ValidateMsg(msg);

                //创建消息发送对象
                IList senderList = CreateSenderFormMsg(msg);
                if (senderList == null)
                {
                    return false;
                }
                log.Debug( senderList.Count );

                // Each list element is cast to MailSender as the loop advances, and each send's
                // exception is turned into false for that sender alone.
                foreach (MailSender sender in senderList)
                {
                    if (sender == null)
                    {
                        blClient = false;
                    }
                    try
                    {
                        blClient = sender.SendMessageForClient(); 
                       
                        
                    }
                    catch (Exception)
                    {
                        blClient = false;
                    }
                }
              
            }
            catch (Exception)
            {
                blClient = false;
            }
            return blClient;
            

        }

        /// <summary>
        /// Sends one mail with SmtpClient using the static SMTP settings. It falls back to the
        /// native ufmailForClient.dll when SmtpClient is skipped or fails with an unrecognised
        /// error. Recipients are separated by ';'. Returns false for an invalid recipient, a
        /// recognised account or recipient error, or any exception outside the SMTP send; returns
        /// true when either route delivered.
        /// </summary>
        public bool SendForClient(String recevier,String sender,String content,String subject,String attached,bool bSSL,String swCharset,int uPort)
        {


            bool blmailsenderflag = false ;
            OutputDebugStringByNet("recevier::" + recevier + "sender::" + sender + "content::" + content + "subject::" + subject + "attached::" + attached + "bSSL::" + bSSL.ToString() + "swCharset::" + swCharset + "uPort::" + uPort.ToString());
            log.Info("Begin call MessageSenderForClient SendForClient MailSender.Send!");

               
                CheckMailSetupForClient();

            //处理收件人信息
            String[] arrayRecv = recevier.Split(new char[] { ';' });
            // When the list contains ';', every part containing '@' is checked and other parts,
            // such as the empty one after a trailing ';', are ignored. A single entry is checked
            // as a whole. Any invalid address returns false before anything is sent.
            if (arrayRecv.Length > 1)
            {
                foreach (string strrevPerson in arrayRecv)
                {
                    if (strrevPerson != "" && strrevPerson.Contains("@") == true && strrevPerson != null && strrevPerson != ";")
                    {
                        if (UFIDA.U8.Pub.MessageCenter.MailSender.ValidateMailAddress(strrevPerson) == false)
                        {
                            return false;
                        }
                    }


                }
            }
            else
            {
                if (UFIDA.U8.Pub.MessageCenter.MailSender.ValidateMailAddress(recevier) == false)
                {
                    return false;
                }

            }
               
                    // Credentials always come from the static user name and password. SSL and port
                    // come from the parameters, not from the stored iSmtpSSL and ISmtpPort.
                    SmtpClient client = new SmtpClient(sSmtp);
                    client.Port = uPort;
                    if (bSSL)
                    {
                        OutputDebugStringByNet(" EnableSsl == TRUE ");
                       
                        client.UseDefaultCredentials = false;
                        client.EnableSsl = true;
                    }
                    else
                    {
                        client.UseDefaultCredentials = false;
                        client.EnableSsl = false;
                      
                    }
                    client.Credentials = new NetworkCredential(sMailUser, sMailPassword);

            try
            {
                MailMessage myEmail = new MailMessage();
               
              
                // Recipients are added with the same filter as the check above, so the To list
                // matches what was checked.
                if (arrayRecv.Length > 1)
                {

                    foreach (string strrevPerson in arrayRecv)
                    {
                        if (strrevPerson != "" && strrevPerson.Contains("@") == true && strrevPerson != null && strrevPerson != ";")
                        {
                            myEmail.To.Add(strrevPerson);
                        }

                    }
                }
                else
                {
                    myEmail.To.Add(recevier);
                }
              

                // An empty subject or body is replaced by the current date and time text, so
                // neither is blank.
                if (subject.Trim().ToString() == "")
                {
                    subject = System.DateTime.Now.ToString();
                }

                if (content.Trim().ToString() == "")
                {
                    content = System.DateTime.Now.ToString();
                }

                // Line breaks are stripped because a mail subject must fit on a single header
                // line.
                subject = subject.Replace("\r\n", "");
                subject = subject.Replace("\r", "");
                subject = subject.Replace("\n", "");



                myEmail.Subject = subject;

                string safeContent = "";
                // Text that contains <html> in any case is kept as is. Other text has each \n
                // turned into <br/> so line breaks survive HTML rendering. Only the SmtpClient
                // route uses this converted body.
                if (content.ToString().ToLower().IndexOf("<html>") != -1)
                {
                    safeContent = content.ToString();
                }
                else
                {
                    safeContent = content.ToString().Replace("\n", "<br/>");
                }
                myEmail.Body = safeContent;
                //设置发送者邮箱
                if (UFIDA.U8.Pub.MessageCenter.MailSender.ValidateMailAddress(sender))
                {
                    // From uses the sender parameter when it is a valid address, else the
                    // configured sUserAddr, else a fixed no-reply address. The configured sender
                    // name is the display name in the first two cases.
                    myEmail.From = new System.Net.Mail.MailAddress(sender.Trim(), sUserName.ToString());
                    OutputDebugStringByNet("标记名称sender:" + sUserName.ToString());

                }
                else if (UFIDA.U8.Pub.MessageCenter.MailSender.ValidateMailAddress(sUserAddr))
                {
                    myEmail.From = new System.Net.Mail.MailAddress(sUserAddr.Trim(), sUserName.ToString());
                    OutputDebugStringByNet("标记名称sUserAddr:" + sUserName.ToString());

                }
                else
                {
                    myEmail.From = new System.Net.Mail.MailAddress("noreply@mail.example");
                }
                #region 邮件MailMessage设置和健值对
                if (content.IndexOf("<html>", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    myEmail.IsBodyHtml = true;
                }
                else if (content.IndexOf("</html>", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    myEmail.IsBodyHtml = true;
                }
                else
                {
                    myEmail.IsBodyHtml = false;
                }
             

                // Whatever the check above chose, the body is always marked as HTML.
                myEmail.IsBodyHtml = true;

                if (bSSL)
                {
                    // Replaces the process-wide certificate callback with MailSender's validation,
                    // for this and every later SSL connection in the application domain.
                    ServicePointManager.ServerCertificateValidationCallback = delegate(Object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                    {
                        return UFIDA.U8.Pub.MessageCenter.MailSender.OurCertificateValidation(obj, certificate, chain, errors);
                    };
                }

           
               
                //抄送情况
                
                if (sender != null)
                {

                    // For one public mail domain, matched as a case-insensitive substring of the
                    // sender, the sender is also added as a CC recipient.
                    if (sender.ToLower().Contains("@163.com"))//对于163个人邮箱，存在发送失败情况。可以增加抄送参数解决
                    {
                        OutputDebugStringByNet("添加抄送人员的名单给自己!");
                        System.Net.Mail.MailAddress ccAddress = new System.Net.Mail.MailAddress(sender);
                        myEmail.CC.Add(ccAddress);
                    }                  

                }



                // The charset name is matched case-insensitively: UTF-8 and GB2312 map to those
                // encodings, and any other value maps to UTF-16 (Encoding.Unicode).
                if (swCharset.ToUpper() == "UTF-8")
                {
                    myEmail.SubjectEncoding = System.Text.Encoding.UTF8;

                    myEmail.BodyEncoding = System.Text.Encoding.UTF8;
                }
                else if (swCharset.ToUpper() == "GB2312")
                {
                    myEmail.SubjectEncoding = System.Text.Encoding.GetEncoding("GB2312");

                    myEmail.BodyEncoding = System.Text.Encoding.GetEncoding("GB2312");
                }
                else
                {
                    myEmail.SubjectEncoding = System.Text.Encoding.Unicode;
                    myEmail.BodyEncoding = System.Text.Encoding.Unicode;
                }

                #region 增加邮件头的部分

                // Fixed priority, mailer-identification and receipt-request headers are added to
                // every message.
                myEmail.Headers.Add("X-Priority", "3");
                myEmail.Headers.Add("X-MSMail-Priority", "Normal");
                myEmail.Headers.Add("X-Mailer", "Microsoft Outlook Express 6.00.2900.2869");
                myEmail.Headers.Add("X-MimeOLE", "Produced By Microsoft MimeOLE V6.00.2900.2869");
                myEmail.Headers.Add("ReturnReceipt", "1");
                #endregion 

                #endregion

                #region  邮件附件解析部分逻辑
                // Each comma-separated path becomes an Attachment with no existence check. A
                // missing file throws here, before the send block, so the outer catch returns
                // false and the native route is never tried.
                if (attached != null && attached.Length != 0)
                {
                    //处理每一个附件
                    char[] splitFlag = { ',' };


                    String[] attachfilenames = attached.Split(splitFlag);
                    foreach (string file in attachfilenames)
                    {
                        Attachment data = new Attachment(file);


                        myEmail.Attachments.Add(data);
                    }


                }

                #endregion

     
              

                bool blSentBySmtp = false;
                try
                {

                    
                    OutputDebugStringByNet(myEmail.From.ToString ());
                    OutputDebugStringByNet(myEmail.To[0].ToString());

                    
                    #region 如果注册表存在值的话就说明不是第一次使用允许发送，否则说明是第一次使用
                    // The status value from CheckMailConnfigStatus picks the route. Only when it
                    // already reads "1" is SmtpClient used, after the configured delay. Otherwise
                    // it is set to "1" and this call goes through the native DLL, so the first
                    // send on a machine always takes the native route.
                    string strMailConfigRegistryValue = UFIDA.U8.Pub.MessageCenter.MailSender.CheckMailConnfigStatus("SendMailByNetMessageSenderForClient");
                    if (strMailConfigRegistryValue == "1")
                    {
                        UFIDA.U8.Pub.MessageCenter.MailSender.SetDelayTime(); 
                        client.Send(myEmail);

                     

                        // The message and its attachment streams are disposed on success and on
                        // failure alike, so the native route below works only from the raw strings
                        // and paths.
                        myEmail.Attachments.Dispose();
                        myEmail.Dispose();

                      OutputDebugStringByNet("SendMailSuccess");
                        blSentBySmtp = true;
                    }
                    else
                    {
                        UFIDA.U8.Pub.MessageCenter.MailSender.SetEmailRegistry("SendMailByNetMessageSenderForClient", "1");
                        blSentBySmtp = false;
                    }

                    #endregion

                    blmailsenderflag = blSentBySmtp;
                }
                catch (Exception ex)
                {

                    // Any SmtpClient failure also sets the status to "1", so later calls try
                    // SmtpClient again.
                    UFIDA.U8.Pub.MessageCenter.MailSender.SetEmailRegistry("SendMailByNetMessageSenderForClient", "1");
                    OutputDebugStringByNet ("邮件发送返回值:" + ex.Message.ToString());

                    #region 辅助判断
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException.Message.ToString().Contains("net_io_connectionclosed") == true)
                        {
                            // This only adds a port hint to the debug output; the route is still
                            // chosen by the message-text checks below.
                            OutputDebugStringByNet("SendMailBy_SendMailAdmin建议::更换SMTP端口号为 587，来支持STARTTLS加密方式。");
                        }

                    }
                    #endregion
                    myEmail.Attachments.Dispose();
                    myEmail.Dispose();

                    #region 最后一次尝试
                    // Errors recognised by their message text as recipient or account problems
                    // return false at once and skip the native fallback. Every other error
                    // continues to the native DLL.
                    if (ex.Message.ToString().Contains("User not found:") == true || ex.Message.ToString().Contains("user locked") == true || ex.Message.ToString().Contains("邮箱不可用") == true)//对于接收者的错误
                    {
                        OutputDebugStringByNet("Exception: 接收方邮箱账号找不到,不可用,或者不存在。");

                        return false;

                    }
                    else if (ex.Message.ToString().Contains("bad sequence of commands") == true || ex.Message.ToString().Contains("命令顺序不正确") == true)//对于发送者的错误
                    {
                        OutputDebugStringByNet("邮箱账号和密码或者授权码有问题，请重新的确认邮箱配置是否正确");
                        return false;
                    }
                    else if (ex.Message.ToString().Contains("authentication is required") == true || ex.Message.ToString().Contains("不允许使用邮箱名称") == true)//对于发送者的错误
                    {
                        OutputDebugStringByNet("邮箱账号和密码或者授权码有问题，请重新的确认邮箱配置是否正确");
                        return false;
                    }
                    else if (ex.Message.ToString().Contains("mail from address must be same as authorization user") == true || ex.Message.ToString().Contains("参数或变量中有语法错误") == true)//对于发送者的错误
                    {
                        OutputDebugStringByNet("邮箱账号和密码或者授权码有问题，请重新的确认邮箱配置是否正确");
                        return false;
                    }

                    else
                    {
                        OutputDebugStringByNet("SendMailByMessageSenderForClient_NotSuccess,Now BY ufmailForClient.dll");
                        blSentBySmtp = false;

                        log.Error("5smtpclient.send 异常:!" + ex.Message);

                    }
                    #endregion

                }


                if (blSentBySmtp == false)
                {
                    //当SmtpClient发送失败之后，需要通过ufmailForClient.dll进行发送邮件信息.
                    StringBuilder serror = new StringBuilder(255);

                    //邮件中心发送邮件的方法.

                    log.Error(" IniSend Start ");
                    // The native session is opened once, existing attachment files are added, and
                    // SendMail is called per recipient with first argument 3 and "text/html";
                    // CloseSend then ends the session. The native side receives the original
                    // content, not the <br/>-converted body.
                    IniSend();
                    log.Error(" IniSend End ");

                    #region 增加附件
                    if (attached != null && attached.Length != 0)

                    {
                        char[] splitFlag = { ',' };
                        String[] attachfilenames = attached.Split(splitFlag);
                        foreach (string file in attachfilenames)
                        {
                            //增加附加件
                            if (System.IO.File.Exists(file) == true)
                            {
                                log.Error(" AddFile  Start  sSubstr " + file);
                                AddFile(file);
                                log.Error(" AddFile  End   ");
                            }


                        }
                    }
                    #endregion



                    int bResult = 0;

                    if (arrayRecv.Length > 1)
                    {
                        foreach (string strrevPerson in arrayRecv)
                        {
                            if (strrevPerson != "" && strrevPerson.Contains("@") == true && strrevPerson != null && strrevPerson != ";")
                            {
                                log.Error(" SendMail  Start  m_receive  " + strrevPerson);
                                bResult = SendMail(3, strrevPerson, "text/html", content, subject, serror);
                                log.Error(" SendMail  End   ");
                                // A return of 1 counts as delivered, and one delivered recipient
                                // is enough for the method to return true.
                                if (bResult == 1)
                                {
                                    blmailsenderflag = true;
                                }

                            }
                        }
                    }
                    else
                    {
                        log.Error(" SendMail  Start  recevier  " + recevier);
                        bResult = SendMail(3, recevier, "text/html", content, subject, serror);
                        log.Error(" SendMail  End   ");
                        if (bResult == 1)
                        {
                            blmailsenderflag = true;
                        }
                    }


                    // bResult holds only the last recipient's return value, so this log can report
                    // a failure even when an earlier recipient succeeded and the method returns
                    // true.
                    if (bResult != 1)
                    {


                        //发送邮件失败的情况
                        log.Error("ufmail8.SendMail发送失败:" + serror.ToString());

                    }
                    else
                    {



                        log.Info("ufmail8.SendMail发送成功");
                    }




                    CloseSend();



                    //发送过程结束
                }

                log.Info("Ending call MailSender.Send!");
            }
            catch (Exception ex)
            {
                // Any other exception, including errors building addresses or attachments, is
                // logged with its inner message, and the method returns false.
                log.Error(ex.Message);
               
                if (ex.InnerException != null)
                { log.Error(ex.InnerException.Message ); }
                blmailsenderflag = false;

            }

            return blmailsenderflag;



        }
        /// <summary>
        /// Checks a failed send against rules in MsgCenterSendMail.XML under the setup path and
        /// returns "TRUE:" when any rule matches, "FALSE:" otherwise. A rule matches when its
        /// ReturnMessage occurs in the error and either its mailExition occurs in the recipient
        /// address or its mailServer occurs in the SMTP server name, all compared
        /// case-insensitively. A missing file, or a read error before any match, gives "FALSE:".
        /// </summary>
        public static string IsNeedDeleteFromSendMailFailedMessageTable(String smtpServer, String sendmailAddress, String sendmailError)
        {
            String resultValue = "";
            bool blReceiveMailNotExit = false;
           

            #region 判断逻辑
            System.Diagnostics.Debug.WriteLine("IsNeedDeleteFromSendMailFailedMessageTable Start ");

                  String strFSXMLFile = MessageDispatcher.GetU8SetupPath() + "\\MessageCenter\\MsgCenterSendMail.XML";
                if (File.Exists(strFSXMLFile ))
                 {

						 try 
					 	 { 
						 System.Xml.XmlDocument xmldom = new System.Xml.XmlDocument();
						 xmldom.XmlResolver = null;
						 xmldom.Load(strFSXMLFile);
						 // Rules are the ReveiveMailNotExist children of mailDealWith under the
						 // MsgCenterSendMail root. Each rule needs the mailExition, mailServer and
						 // ReturnMessage attributes; a missing one throws a null reference, which
						 // ends the scan in the catch below.
						 System.Xml.XmlNodeList notExistNodes = xmldom.SelectNodes("MsgCenterSendMail/mailDealWith/ReveiveMailNotExist");
						   	   
						 foreach (System.Xml.XmlNode node in notExistNodes)
                           
						  {
							 
							 string mailExition=node.Attributes ["mailExition"].Value.ToString().Trim() ;
							 string mailServer=node.Attributes ["mailServer"].Value.ToString().Trim() ;
							 string mailreturnMessage=node.Attributes ["ReturnMessage"].Value.ToString().Trim() ;

							   // For example, a rule with mailExition "abc" and ReturnMessage "not
							   // found" matches a recipient containing "ABC" with the error "User
							   // Not Found". An empty mailExition or mailServer disables that half
							   // of the rule, and an empty ReturnMessage disables both halves.
							   if(mailExition!=""&&mailreturnMessage !="")
							   {
								   if(sendmailAddress.ToLower().Contains(mailExition.ToLower())==true&&sendmailError.ToLower().Contains(mailreturnMessage.ToLower())==true)
								   {
									  blReceiveMailNotExit=true ;

								   }
								  

							   }
							    if(mailServer!=""&&mailreturnMessage !="")
							   {
								   if(smtpServer.ToLower().Contains(mailServer.ToLower())==true&&sendmailError .ToLower().Contains(mailreturnMessage.ToLower())==true)
								   {
									  blReceiveMailNotExit=true ;

								   }
								  

							   }

						  }

						 }
						 catch(Exception ex)
						 {
						 log.Info("IsNeedDeleteFromSendMailFailedMessageTable: " + ex.Message.ToString());
						 }
					
                 }
                            


          
            // Exactly one of the two strings is returned, so callers get text ending in a colon
            // rather than a bool.
            if (blReceiveMailNotExit == true)
            {
                resultValue = "TRUE:";
            }
            if (blReceiveMailNotExit == false)
            {
                resultValue = "FALSE:";
            }


            
            
            System.Diagnostics.Debug.WriteLine("IsNeedDeleteFromSendMailFailedMessageTable end ");
          #endregion

            return resultValue;


        }


        /// <summary>
        /// 设置邮件发送前的延迟时间，从注册表读取MailDelay，读取不到时默认1000毫秒
        /// </summary>
        public static void SetDelayTime() 
        {

            // Reads MailDelay from the Login key under HKLM. A present value is used as
            // milliseconds; a missing value, missing key, registry error or a value of "0" gives
            // 1000. "2500" therefore sleeps 2.5 seconds, and a non-numeric value makes int.Parse
            // throw to the caller.
            String strMailLockedRegSubKeyPart = "SOFTWARE\\\\SELSARO\\\\WF\\\\V8.700\\\\Login";
            String strMailLockedRegSubKeyValue = "MailDelay";
            String TimeDelay = "";

            try
            {
                using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine)
                {
                    using (Microsoft.Win32.RegistryKey regKeyMailLock = hklm.OpenSubKey(strMailLockedRegSubKeyPart))
                    {
                        if (regKeyMailLock != null)
                        {
                            if(regKeyMailLock.GetValue(strMailLockedRegSubKeyValue)!=null)
                            {
                            TimeDelay  = regKeyMailLock.GetValue(strMailLockedRegSubKeyValue).ToString();
                            }
                            else 
                            {
                            TimeDelay   = "1000";

                            }
                        }
                    }
                }
            }
            catch 
            {
               TimeDelay ="1000";
            }
            int delaytime = 0;
            if(TimeDelay !="" && TimeDelay != null  && TimeDelay !="0" )
            {

               
                delaytime = int.Parse (TimeDelay);
            }
            else 
            {
               delaytime = 1000;
            }
            MessageSenderForClient.OutputDebugStringByNet("TimeDelay：：" + delaytime.ToString());

            // Blocks the calling thread; SendForClient calls this immediately before each
            // SmtpClient send.
            System.Threading.Thread.Sleep(delaytime);
        }


       

        #region 内部公用的实现和代码
        /// <summary>
        /// 验证消息是否符合消息类型定义的规范
        /// </summary>
        /// <param name="msg"></param>
        private void ValidateMsg(MsgEntity msg)
        {
            // Unlike the string overload, schema errors here are only logged. The
            // ApplicationException thrown on a failed check is caught below, the flag is reset and
            // nothing propagates. A message with no type skips validation.
            log.Debug("Begin ValidateMsg");
            try
            {
                if (msg.MsgType == null)
                {
                    log.Info("Msg.MsgType is null");
                    return;
                }
                StringReader sr1 = new StringReader(msg.Context);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                // The schema is registered for the UFIDA.U8.Pub.MessageCenter target namespace.
                // Reading the whole document through a validating reader raises ValidationCallBack
                // for each schema error instead of throwing, while malformed XML still throws.
                settings.Schemas.Add(@"UFIDA.U8.Pub.MessageCenter",
                                     new XmlTextReader(new StringReader(msg.MsgType.Schema)));
                settings.ValidationEventHandler += ValidationCallBack;
                XmlReader r = XmlReader.Create(sr1, settings);
                while (r.Read())
                {
                }
                if (isException)
                {
                    throw new ApplicationException();
                }
            }
            catch (Exception bse)
            {
                if (isException)
                {
                    isException = false;
                }
                log.Error(bse.Message);
            }
            log.Debug("End ValidateMsg");
        }

        /// <summary>
        /// 通过字符串内容获取接收者对象
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        internal ReceiverType GetReceiverObjFromStr(string str)
        {
            // CanDeserialize only checks that the root element matches ReceiverType. On a mismatch
            // the method logs and returns null, which makes CreateSenderFormMsg return an empty
            // sender list.
            ReceiverType receiver = null;
            XmlSerializer ser = new XmlSerializer(typeof(ReceiverType));
            if (ser.CanDeserialize(new XmlTextReader(new StringReader(str))))
            {
                receiver = (ReceiverType)ser.Deserialize(new StringReader(str));
            }
            else
            {
                log.Error("接受者字串不能正确解析，请检查!");
            }
            return receiver;
        }

        /// <summary>
        /// 通过一个xslt来转换消息内容
        /// </summary>
        /// <param name="msgStr"></param>
        /// <param name="xsltStr"></param>
        /// <param name="bdecoded"></param>
        /// <returns></returns>
        internal string TransformMessage(string msgStr, string xsltStr, bool bdecoded)
        {
            // Applies the XSLT and returns the inner XML of the output's root element, so the
            // output must be well-formed XML with one root, whose tags are dropped. Output <r>Tom
            // &amp; Ann</r> gives "Tom &amp; Ann", or "Tom & Ann" when bdecoded is true. Any
            // failure is logged and yields an empty string.
            log.Debug("Begin TransformMessage");
            try
            {
                XslCompiledTransform xsltTransform = new XslCompiledTransform();
                XmlTextReader reader = new XmlTextReader(new StringReader(xsltStr));
                xsltTransform.Load(reader, null, null);

                XmlDocument xmlMsg = new XmlDocument();
                xmlMsg.XmlResolver = null;
                xmlMsg.Load(new StringReader(msgStr));
                MemoryStream mstream = new MemoryStream();
                xsltTransform.Transform(xmlMsg, null, mstream);

                //回写数据
                XmlDocument xmldoc = new XmlDocument();
                // The output stream is rewound before being parsed back, otherwise Load would
                // start at the end and find no content.
                mstream.Seek(0, SeekOrigin.Begin);
                xmldoc.Load(mstream);
                log.Debug("Begin TransformMessage");
                log.Debug(xmldoc.DocumentElement.InnerXml);
                if (bdecoded)
                {
                    return HttpUtility.HtmlDecode(xmldoc.DocumentElement.InnerXml);
                }
                return xmldoc.DocumentElement.InnerXml;
            }
            catch (XsltException xslte)
            {
                log.Error(xslte.Message);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// 通过消息类型和发送者类型获取相应的样式
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="senderType"></param>
        /// <returns></returns>
        public string GetStyleBySenderType(int typeid, byte senderType)
        {
            // Fetches the stylesheet stored for a message type and one channel bit. Throws
            // ApplicationException when none is defined, which CreateSenderFormMsg catches per
            // channel, so only that channel is dropped.
            MsgStyleEntity style = msgDao.GetMsgStyleBySenderType(typeid, senderType);
            if (style != null)
            {
                return style.Style;
            }
            throw new ApplicationException("没有定义与消息类型相应的样式");
        }

        /// <summary>
        /// 通过消息对象创建消息发送者对象
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public ArrayList CreateSenderFormMsg(MsgEntity msg)
        {
            // Builds one sender per channel bit set in SenderType (SMS, mail, portal, IM), each
            // with that channel's receiver list and the body run through that channel's XSLT. A
            // failure in one channel is logged and leaves the others in place. Returns an empty
            // list when no sender type can be found or the receiver text cannot be parsed.
            log.Debug("Begin CreateSenderFormMsg");
            ArrayList result = null;
            try
            {
                
                //消息发送者对象列表
                result = new ArrayList();

                //获取发送类型
                if (msg.SenderType == 0)
                {
                    // A zero SenderType is filled from the message type definition, so a type
                    // storing only MAIL yields a mail-only sender list. If it is still zero,
                    // nothing can be sent.
                    msg.SenderType = msgDao.GetMsgTypeById(msg.TypeId).SenderType;
                    if (msg.SenderType == 0)
                    {
                        log.Error("发送类型不能为空");
                        return result;
                    }
                }
                log.Debug("1.0");
                
                ReceiverType receiver = GetReceiverObjFromStr(msg.Receiver);
                if (receiver == null)
                {
                    return result;
                }
                log.Debug("1.1");
                if ((msg.SenderType & (byte)SenderType.SMST) != 0)
                {
                    try
                    {
                        MobileSender mobileSender = new MobileSender();
                        MobileMessage mobileMsg = new MobileMessage();

                        if (receiver.Assigned != null && receiver.Assigned.Mobile != null && receiver.Assigned.Mobile.Length != 0)
                        {
                            foreach (string str in receiver.Assigned.Mobile)
                            {
                                mobileMsg.Receivers.Add(str);
                            }
                        }
                        mobileMsg.Sender = msg.Sender;
                        // SMS, mail and portal content is HTML-decoded after the transform; IM
                        // content further down is not.
                        mobileMsg.Content = TransformMessage(msg.Context, GetStyleBySenderType(msg.TypeId, (byte)SenderType.SMST), true);
                        mobileSender.Message = mobileMsg;
                        result.Add(mobileSender);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }
                }
                log.Debug("1.2");
                if ((msg.SenderType & (byte)SenderType.MAIL) != 0)
                {
                    try
                    {
                        log.Debug("1.2.1");
                        MailSender mailSender = new MailSender();
                        log.Debug("1.2.2");
                        MailMsg mailMsg = new MailMsg();
                        log.Debug("1.2.3");
                        if (receiver.Assigned != null && receiver.Assigned.Mail != null && receiver.Assigned.Mail.Length != 0)
                        {
                            foreach (string str in receiver.Assigned.Mail)
                            {
                                mailMsg.Receivers.Add(str);
                            }
                        }
                        log.Debug("1.2.4");
                        mailMsg.Sender = msg.Sender;
                        mailMsg.Subject = msg.Subject;
                        // Mail is the only channel that receives the comma-joined attachment paths
                        // saved by the Post methods.
                        mailMsg.Attached = msg.Attached;
                        mailMsg.Content = TransformMessage(
                            msg.Context,
                            GetStyleBySenderType(msg.TypeId, (byte)SenderType.MAIL),
                            true);
                        log.Debug("1.2.5");
                        mailSender.Message = mailMsg;
                        result.Add(mailSender);
                        log.Debug("1.2.6");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }
                }
                log.Debug("1.3");
                if ((msg.SenderType & (byte)SenderType.PTLM) != 0)
                {
                    try
                    {
                        PortalMsgSender portalSender = new PortalMsgSender();
                        PortalContent portalMsg = new PortalContent();

                        if (receiver.Assigned != null && receiver.Assigned.Portal != null && receiver.Assigned.Portal.Length != 0)
                        {
                            foreach (string str in receiver.Assigned.Portal)
                            {
                                portalMsg.Receivers.Add(str);
                            }
                        }
                        portalMsg.Sender = msg.Sender;
                        portalMsg.Account = msg.Account;
                        portalMsg.Year = msg.Year;
                        portalMsg.Content = TransformMessage(
                            msg.Context,
                            GetStyleBySenderType(msg.TypeId, (byte)SenderType.PTLM),
                            true);
                        portalSender.Message = portalMsg;
                        result.Add(portalSender);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.StackTrace);
                        log.Debug(ex.Source);
                        log.Error(ex.Message);
                    }
                }
                log.Debug("1.4");
                if ((msg.SenderType & (byte)SenderType.IM) != 0)
                {
                    try
                    {
                        IMSender imSender = new IMSender();
                        IMMessage imMsg = new IMMessage();
                        if (receiver.Assigned != null && receiver.Assigned.IM != null && receiver.Assigned.IM.Length != 0)
                        {
                            foreach (String str in receiver.Assigned.IM)
                            {
                                imMsg.Receivers.Add(str);
                            }
                        }
                        imMsg.Sender = msg.Sender;
                        imMsg.Subject = msg.Subject;
                        // IM is the only channel given the session LoginInfo block built in the
                        // Post methods.
                        imMsg.UserToken = msg.UserToken;
                        log.Debug(msg.Context);
                        imMsg.Content = TransformMessage(
                            msg.Context,
                            GetStyleBySenderType(msg.TypeId, (byte)SenderType.IM),
                            false);
                        log.Debug(string.Format("转换后：{0}", imMsg.Content));
                        imSender.Message = imMsg;
                        result.Add(imSender);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.StackTrace);
                        log.Debug(ex.Source);
                        log.Error(ex.Message);
                    }
                }
                log.Debug("1.6");
                log.Debug("1.7");
                log.Debug("1.8");
                log.Debug("result.count" + result.Count.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            log.Debug("End CreateSenderFormMsg");
            return result;
        }

        /// <summary>
        /// 将多种发送类型的发送类型字符串转换为字节
        /// </summary>
        /// <param name="senderType">发送类型字符串,多种类型字符串以","分隔:SMS,Mail,Portal...</param>
        /// <returns >发送类型字节值</returns>
        internal static byte ConvertSenderType(string senderType)
        {
            // Returns 0 for null or empty input; otherwise it ORs the bit of each comma-separated
            // name, so "SMS,mail" gives SMST | MAIL. Names are matched case-insensitively but not
            // trimmed, so "SMS, mail" yields only SMST, because " mail" maps to 0.
            if (senderType == null || senderType.Length == 0)
            {
                return 0;
            }
            byte result = 0;
            if (senderType.IndexOf(',') == -1)
            {
                result = TypeStrToByte(senderType);
            }
            else
            {
                string[] ss = senderType.Split(',');
                foreach (string s in ss)
                {
                    result |= TypeStrToByte(s);
                }
            }
            return result;
        }

        /// <summary>
        /// 发送类型字符串转换为字节
        /// </summary>
        /// <param name="senderType"></param>
        /// <returns></returns>
        private static byte TypeStrToByte(string senderType)
        {
            // Unknown names give 0, which adds nothing when ORed into the result.
            byte result = 0;
            if (string.Compare("SMS", senderType,true) == 0)
            {
                result = (byte)SenderType.SMST;
            }
            else if (string.Compare("mail", senderType, true) == 0)
            {
                result = (byte)SenderType.MAIL;
            }
            else if (string.Compare("portal", senderType, true) == 0)
            {
                result = (byte)SenderType.PTLM;
            }
            else if (string.Compare("IM", senderType, true) == 0)
            {
                result = (byte)SenderType.IM;
            }
            return result;
        }

        /// <summary>
        /// 获取消息头对象
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        internal MessageHeader GetMessageHeader(string header)
        {

            // CanDeserialize checks only the root element. A header with the right root but bad
            // content can still throw from Deserialize, and a wrong root throws
            // ApplicationException.
            XmlSerializer serializer = new XmlSerializer(typeof(MessageHeader));
            if (serializer.CanDeserialize(new XmlTextReader(new StringReader(header))))
            {
                return (MessageHeader)serializer.Deserialize(
                    new StringReader(header));
            }
            else
            {
                log.Warn("消息头不能被正常格式化，请检查!");
                throw new ApplicationException("消息头不能被正常格式化，请检查!");
            }
        }

        /// <summary>
        /// 验证消息头是否符合规范
        /// </summary>
        /// <exception cref="ApplicationException">消息头验证规范不通过时抛出异常</exception>
        /// <param name="header"></param>
        /// <param name="schema"></param>
        internal void ValidateMsgHeader(string header, Stream schema)
        {
            // Checks the header against the embedded header schema. Any schema error or read
            // failure is logged and rethrown after isException is cleared, so callers such as
            // PostMessage stop on an invalid header.
            try
            {
                StringReader sr1 = new StringReader(header);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(@"UFIDA.U8.Pub.MessageCenter",
                                     new XmlTextReader(schema));
                settings.ValidationEventHandler += ValidationCallBack;
                XmlReader r = XmlReader.Create(sr1, settings);
                while (r.Read())
                {
                }
                if (isException)
                {
                    log.Warn("消息头格式有误，请检查!");
                    throw new ApplicationException("消息头格式有误，请检查!");
                }
            }
            catch (Exception ex)
            {
                if (isException)
                {
                    isException = false;
                }
                log.Warn(ex.Message);
                throw ;

            }
        }

        /// <summary>
        /// 与xml消息结构需匹响应内容
        /// </summary>
        /// <param name="header"></param>
        /// <param name="schema"></param>
        internal void ValidateMsg(string header, string schema)
        {
            // Body counterpart of ValidateMsgHeader, with the schema text taken from the message
            // type; despite the parameter name, both Post methods pass the message body here.
            // Failures are logged and rethrown.
            try
            {
                StringReader sr1 = new StringReader(header);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(@"UFIDA.U8.Pub.MessageCenter",
                                     new XmlTextReader(new StringReader(schema)));
                settings.ValidationEventHandler += ValidationCallBack;
                XmlReader r = XmlReader.Create(sr1, settings);
                while (r.Read())
                {
                }
                if (isException)
                {
                    log.Warn("消息体格式有误，请检查!");
                    throw new ApplicationException("消息体格式有误，请检查!");
                }
            }
            catch (Exception ex)
            {
                if (isException)
                {
                    isException = false;
                }
                log.Warn(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Records that a validation error occurred and logs its text. The validators test the flag
        /// only after the whole document has been read, so every error is logged before any of them
        /// throws.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            if (e.Exception != null)
            {
                log.Warn(e.Exception.Message);
            }
            isException = true;
        }
        #endregion
    }
}
