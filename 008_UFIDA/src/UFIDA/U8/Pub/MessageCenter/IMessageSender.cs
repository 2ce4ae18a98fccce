namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 消息发送者: takes one portable message and delivers it over its channel.
    /// </summary>
    public interface IMessageSender
    {
        IPortableMessage Message { get; set; }
        void SendMessage();
    }

    /// <summary>
    /// 可移植消息: marks the data a sender carries (mail, IM, mobile, portal).
    /// </summary>
    public interface IPortableMessage
    {
    }
}
