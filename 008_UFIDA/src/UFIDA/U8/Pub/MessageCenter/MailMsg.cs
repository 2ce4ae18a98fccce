/*
 * Holds a mail message's sender, subject, content, Attached string and receivers; the receivers
 * list starts as an empty ArrayList.
 */
using System.Web;
using System.Collections;


namespace UFIDA.U8.Pub.MessageCenter
{
	/// <summary>
	/// 用于存储可移植消息的数据结构
	/// </summary>
	public class MailMsg : IPortableMessage
	{
        public string Sender;
        public string Subject;
        public string Content;
        public string Attached;
        private IList receiver = new System.Collections.ArrayList();
        public IList Receivers
        {
            get { return receiver; }
            set { receiver = value; }
        }
	}
}
