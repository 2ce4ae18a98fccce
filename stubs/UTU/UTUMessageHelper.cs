// Stand-in for the IM (UTU) client API (UFIDA.U8.ECE.UTU.API.Common), whose server is not available here.
// SendMessage hands the notice to the IM server named in the login info (Server='host:port'), as an HTTP POST
// of the header and message to http://Server/utu/message (user and message type in the query); a failed delivery throws, as the real API would.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace UFIDA.U8.ECE.UTU.API.Common
{
    public class UTUMessageHelper
    {
        public void SendMessage(string loginInfo, string header, string message)
        {
            XmlDocument login = new XmlDocument();
            login.LoadXml(loginInfo);
            XmlElement info = login.DocumentElement;
            string body = header + "\n" + message;
            byte[] data = Encoding.UTF8.GetBytes(body);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + info.GetAttribute("Server") + "/utu/message?UserID=" + info.GetAttribute("UserID")
                + "&MessageType=" + info.GetAttribute("MessageType"));
            request.Method = "POST";
            request.ContentType = "application/xml";
            request.ContentLength = data.Length;
            using (Stream s = request.GetRequestStream())
                s.Write(data, 0, data.Length);
            using (request.GetResponse())
            {
            }
        }
    }
}
