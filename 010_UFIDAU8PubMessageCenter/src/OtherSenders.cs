using System.Collections;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 手机短信发送者 (its sending is the server's; the client only builds it).
    /// </summary>
    public class MobileSender
    {
        private MobileMessage msg;

        public IPortableMessage Message
        {
            get { return msg; }
            set { msg = value as MobileMessage; }
        }
    }

    public class MobileMessage : IPortableMessage
    {
        public string Sender;
        public string Content;
        private IList receiver = new ArrayList();
        public IList Receivers
        {
            get { return receiver; }
            set { receiver = value; }
        }
    }

    /// <summary>
    /// 门户消息发送者 (its sending is the server's; the client only builds it).
    /// </summary>
    public class PortalMsgSender
    {
        private PortalContent msg;

        public IPortableMessage Message
        {
            get { return msg; }
            set { msg = value as PortalContent; }
        }
    }

    public class PortalContent : IPortableMessage
    {
        public string Sender;
        public string Account;
        public string Year;
        public string Content;
        private IList receiver = new ArrayList();
        public IList Receivers
        {
            get { return receiver; }
            set { receiver = value; }
        }
    }
}
