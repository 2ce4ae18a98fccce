using System;
using System.IO;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using log4net;
using Microsoft.Win32;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 邮件发送者: sends a MailMsg from the client with the client's mail setup (ufmailForClient), and holds
    /// the mail helpers the senders and the mail admin share. Flags live under HKLM\SOFTWARE\SELSARO\WF\V8.700\Login.
    /// </summary>
    public class MailSender
    {
        private const string LoginKey = @"SOFTWARE\SELSARO\WF\V8.700\Login";
        private static readonly ILog log = LogManager.GetLogger(typeof(MailSender));
        private MailMsg msg;

        public IPortableMessage Message
        {
            get { return msg; }
            set { msg = value as MailMsg; }
        }

        /// <summary>
        /// Sends the message through the client's mail setup (read by MessageSenderForClient.MailSender); true when it went out.
        /// </summary>
        public bool SendMessageForClient()
        {
            if (msg == null)
                throw new ApplicationException("");
            MessageSenderForClient.MailSender();
            string[] receivers = new string[msg.Receivers.Count];
            msg.Receivers.CopyTo(receivers, 0);
            return new MessageSenderForClient().SendForClient(string.Join(";", receivers), msg.Sender ?? "", msg.Content ?? "",
                msg.Subject ?? "", msg.Attached, MessageSenderForClient.iSmtpSSL, MessageSenderForClient.sMailCharset, MessageSenderForClient.ISmtpPort);
        }

        /// <summary>
        /// Rewrites a decoded text attachment as UTF-8 with a byte order mark, so mail readers show it in the
        /// right encoding; other attachments stay as written.
        /// </summary>
        public static void WriteFileContentToTxtFile(string fileName, string base64Content)
        {
            if (!string.Equals(Path.GetExtension(fileName), ".txt", StringComparison.OrdinalIgnoreCase))
                return;
            try
            {
                string text = new UTF8Encoding(false, true).GetString(Convert.FromBase64String(base64Content));
                File.WriteAllText(fileName, text, new UTF8Encoding(true));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        public static bool ValidateMailAddress(string address)
        {
            if (string.IsNullOrEmpty(address) || address.Trim().IndexOf('@') <= 0)
                return false;
            try
            {
                return new MailAddress(address.Trim()).Address == address.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static bool OurCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// The value of a mail flag ("1" once that sender has been used), or "" when it is not set.
        /// </summary>
        public static string CheckMailConnfigStatus(string name)
        {
            return CheckMailRegistry(name);
        }

        public static string CheckMailRegistry(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LoginKey))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? "" : value.ToString();
            }
        }

        public static void SetEmailRegistry(string name, string value)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LoginKey))
                    key.SetValue(name, value);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        public static void SetDelayTime()
        {
            MessageSenderForClient.SetDelayTime();
        }
    }
}
