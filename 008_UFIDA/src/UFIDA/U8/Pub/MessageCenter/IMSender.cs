/*
 * Sends a UTU instant message. Send reads the server address from an application-server config
 * file located through the registry. It wraps the receivers, sender and subject in an XML
 * MessageHeader and picks a message type from the content's Type element. It then builds a
 * LoginInfo string and passes all three strings to UTUMessageHelper.SendMessage. The server
 * address sits in a static field shared by all calls and falls back to 127.0.0.1. Instances hold
 * an IMMessage set through Message and send it through the IMessageSender interface.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Diagnostics;
using System.Security;
using log4net;
using UFIDA.U8.ECE.UTU.API.Common;

namespace UFIDA.U8.Pub.MessageCenter
{
	public class IMSender : IMessageSender
	{
        private static readonly ILog log = LogManager.GetLogger(typeof(IMSender));
        static string userid = "";
        static string password = "";
        static string IMServer = "";
        static int IMServerPort = -1;
        static bool bIMSrvProxy = false;
        static string IMSrvProxyAddr = "";
        static int IMSrvProxyPort = -1;
        static bool bIMSrvProxyAuth = false;
        static string IMSrvProxyUser = "";
        static string IMSrvProxyPass = "";
        private IMMessage msg = null;

        /// <summary>
        /// 获取UTU服务端IP地址
        /// </summary>
        private static void GetConfigInfo()
        {
            // Stays empty if the registry key or its default value is missing, so filePath then
            // starts with a backslash.
            string path = "";

            // 注册表中获取程序所在路径 
            Microsoft.Win32.RegistryKey installKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Selsaro\WF\V8.700\Install\CurrentInstPath");
            if (installKey != null)
            {
                // An empty name reads the key's default (unnamed) value.
                if (installKey.GetValue("") != null)
                    path = (string)installKey.GetValue("");
                installKey.Close();
            }

            // 解析 .Login.BO.config 获取 UTU 服务端参数
            string filePath = path+@"\AppServer\SelsaRo.U8.Framework.Login.BO.config";
            if (File.Exists(filePath))
            {
                log.Debug("IMSender 1");
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the file
                // loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);

                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                // The prefix maps the config's namespace so XPath can match its elements; an
                // unprefixed XPath name would match only elements in no namespace.
                nsMgr.AddNamespace("p", "http://www.selsaro.com.cn/U8/Configuration");
                XmlNode settingsNode = xmlDoc.SelectSingleNode("//p:u8appserversettings", nsMgr);
                if (settingsNode != null)
                {
                    XmlNode addNode = settingsNode.SelectSingleNode("p:add[@key='UTUServer']", nsMgr);

                    if (addNode != null)
                    {
                        // IMServer is assigned only here, so when the file or node is missing it
                        // keeps whatever an earlier call left in it.
                        IMServer = addNode.Attributes["value"].InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// 发送IM消息，xml格式遵循 IM_Message.xsd
        /// </summary>
        public static void Send(string sender, IList receivers, string msgStr, string subject, string userToken)
        {
            log.Debug(string.Format("Subject = {0}, Content = {1},userToken={2}", 
                subject, msgStr,userToken));
            // The config is re-read on every send rather than cached once.
            GetConfigInfo();
            string IMReceiver = "";
            foreach (string receiver in receivers)
            {
                // Escaping keeps receiver names from breaking the XML; for example "a&b" becomes
                // "a&amp;b".
                IMReceiver += string.Format("<IM>{0}</IM>", SecurityElement.Escape(receiver));
            }
            // The subject goes into a CDATA section, made safe by CDataText, while the sender is
            // entity-escaped like the receivers.
            string IMHeader = string.Format(@"<?xml version='1.0' encoding='UTF-8'?><MessageHeader xmlns='UFIDA.U8.Pub.MessageCenter'><Receiver><Assigned>{0}</Assigned></Receiver><Sender>{1}</Sender><Subject><![CDATA[{2}]]></Subject></MessageHeader>", IMReceiver, SecurityElement.Escape(sender), CDataText(subject));
            UTUMessageHelper helper = new UTUMessageHelper();
            if (string.IsNullOrEmpty(IMServer))
                IMServer = "127.0.0.1";

            //调用api发送通知信息
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // msgStr must be well-formed XML; it is parsed before the try block, so a parse error
            // reaches the caller instead of being logged.
            doc.LoadXml(msgStr);
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
            // The content is expected in the same namespace as the header's default namespace.
            mgr.AddNamespace("a", "UFIDA.U8.Pub.MessageCenter");
            string loginInfo = "<LoginInfo Server='{0}' UserID='{1}' Password='{2}' MessageType='{3}'/>";
            string utuPassword = "YOUR_UTU_PASSWORD";
            XmlNode typeNode = doc.SelectSingleNode("//a:Type", mgr);
            try
            {
                // Matching is case-insensitive: a Type of "Audit" or "AUDIT" selects message type
                // 602, and any other value or no Type element selects 600.
                if (typeNode != null && typeNode.InnerText.ToLower() == "audit")
                {
                    loginInfo = string.Format(loginInfo, IMServer, "asuser", utuPassword, "602");
                }
                else
                {
                    log.Debug("发送UTU通知 信息");
                    Trace.WriteLine("发送UTU通知 信息");
                    loginInfo = string.Format(loginInfo, IMServer, "asuser", utuPassword, "600");
                }

                string format = "开始发送UTU信息 LoginInfo={0} header={1} content={2}";

                // The password is masked in the log by replacing its exact attribute text in
                // loginInfo.
                log.Debug(string.Format(format, loginInfo.Replace("Password='" + utuPassword + "'", "Password='***'"), IMHeader, msgStr));
                helper.SendMessage(loginInfo, IMHeader, msgStr);
                log.Debug("完成发送UTU信息");
                Trace.WriteLine("完成发送UTU信息");
            }
            catch (Exception e)
            {
                // Errors from building the login info or from SendMessage are only logged, so the
                // caller sees no failure.
                log.Error("发送UTU消息出现异常:"+e.Message);
            }
        }

        private static string CDataText(string text)
        {
            // Splits every "]]>" so it cannot close the CDATA section early. For example, "x]]>y"
            // becomes "x]]]]><![CDATA[>y", which an XML reader joins back into "x]]>y". A null
            // subject stays null and is formatted as empty.
            return text == null ? null : text.Replace("]]>", "]]]]><![CDATA[>");
        }

        public IPortableMessage Message
        {
            get { return msg; }
            // Any value that is not an IMMessage leaves msg null, so a later SendMessage throws.
            set { msg = value as IMMessage; }
        }

        void IMessageSender.SendMessage()
        {
            if (msg == null)
            {
                throw new System.ApplicationException("");
            }

            Send(msg.Sender, msg.Receivers, msg.Content, msg.Subject,msg.UserToken);
        }
	}
}
