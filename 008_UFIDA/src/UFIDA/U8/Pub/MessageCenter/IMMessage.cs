/*
 * Holds one instant message's sender, subject, content, user token and receivers, which IMSender
 * reads when the message is sent.
 */
using System.Web;
using System.Collections;


namespace UFIDA.U8.Pub.MessageCenter
{
	/// <summary>
	/// 用于存储可移植消息的数据结构
	/// </summary>
	public class IMMessage : IPortableMessage
	{
        public string Sender;
        public string Content;
        public string Subject;
        public string UserToken;
        /// <summary>
        /// Starts as an empty ArrayList so Receivers is not null unless a caller assigns null.
        /// </summary>
        private IList receiver = new System.Collections.ArrayList();
        public IList Receivers
        {
            get { return receiver; }
            set { receiver = value; }
        }
        		
	}
}
