// Stand-in for the mobile-app message center plug-in (PeldaVik.U8.MA.MessageCenterPlugin), which the message
// center loads by name for type 8 messages; the mobile-app server is not available here. SendMessage posts the
// header and content to the mobile-app push address of its settings: the environment variable MA_PUSH_URL, else
// the value of <add key="PushUrl" value="..."/> in MessageCenterPlugin.settings.xml beside this assembly.
// A failure is handed back in message, as the caller expects.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace PeldaVik.U8.MA.MessageCenterPlugin
{
    public class MAMessageCenter
    {
        public void SendMessage(string header, string content, ref string message)
        {
            try
            {
                string url = PushUrl();
                if (string.IsNullOrEmpty(url))
                {
                    message = "no mobile-app push address is set";
                    return;
                }
                byte[] data = Encoding.UTF8.GetBytes(header + "\n" + content);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/xml";
                request.ContentLength = data.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
                using (request.GetResponse())
                {
                }
                message = "";
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
        }

        static string PushUrl()
        {
            string url = Environment.GetEnvironmentVariable("MA_PUSH_URL");
            if (!string.IsNullOrEmpty(url))
                return url;
            string file = Path.Combine(Path.GetDirectoryName(typeof(MAMessageCenter).Assembly.Location), "MessageCenterPlugin.settings.xml");
            if (!File.Exists(file))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement add = (XmlElement)doc.SelectSingleNode("/settings/add[@key='PushUrl']");
            return add == null ? null : add.GetAttribute("value");
        }
    }
}
