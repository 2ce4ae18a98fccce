namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 消息实体: one row of messageTable.
    /// </summary>
    public class MsgEntity
    {
        public MsgEntity()
        {
        }

        public MsgEntity(int typeId, string subject, string context, int styleId, string sender, string receiver,
                         byte senderType, string account, string year, string lang, string attached)
        {
            TypeId = typeId;
            Subject = subject;
            Context = context;
            StyleId = styleId;
            Sender = sender;
            Receiver = receiver;
            SenderType = senderType;
            Account = account;
            Year = year;
            Lang = lang;
            Attached = attached;
        }

        public int Id { get; set; }
        public int TypeId { get; set; }
        public string Subject { get; set; }
        public string Context { get; set; }
        public int StyleId { get; set; }
        public string Sender { get; set; }
        public string Receiver { get; set; }
        public byte SenderType { get; set; }
        public string Lang { get; set; }
        public string Account { get; set; }
        public string Year { get; set; }
        public string Attached { get; set; }
        public string UserToken { get; set; }
        public MsgTypeEntity MsgType { get; set; }
    }

    /// <summary>
    /// 消息类型: one row of msgTypeTable; Schema is the XSD the message body must match.
    /// </summary>
    public class MsgTypeEntity
    {
        public string Name { get; set; }
        public string Schema { get; set; }
        public byte SenderType { get; set; }
        public int ParentId { get; set; }
    }

    /// <summary>
    /// 消息样式: one row of msgStyleTable; Style is the XSLT that renders a message for one sender type.
    /// </summary>
    public class MsgStyleEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Style { get; set; }
        public int TypeId { get; set; }
        public byte SenderType { get; set; }
    }

    /// <summary>
    /// 日志记录 (the SQLite store keeps no log).
    /// </summary>
    public class LogEntity
    {
    }
}
