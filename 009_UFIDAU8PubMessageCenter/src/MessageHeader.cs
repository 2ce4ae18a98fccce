using System.Xml.Serialization;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 消息中心消息实体类
    /// </summary>
    [XmlType(Namespace = "UFIDA.U8.Pub.MessageCenter"), 
     XmlRoot(Namespace = "UFIDA.U8.Pub.MessageCenter", IsNullable = false)]
    public class MessageHeader
    {
        /// <summary>
        /// 消息的接收者，包括用户，客户，角色
        /// </summary>
        /// <value> 消息的接收者 </value>
        public ReceiverType Receiver;

        /// <summary>
        /// 消息的格式
        /// </summary>
        /// <value> 消息的格式 </value>
        public int StyleId;

        /// <summary>
        /// 表示消息的格式是显式定义的
        /// </summary>
        /// <value> 表示消息的格式是显式定义的 </value>
        [XmlIgnore]
        public bool StyleIdSpecified;

        /// <summary>
        /// 消息的发送者
        /// </summary>
        /// <value> 消息的发送者 </value>
        public string Sender;

        /// <summary>
        /// 发送者的类型：操作员或者客户
        /// </summary>
        /// <value> 发送者的类型：操作员或者客户 </value>
        public string SenderType;  

        /// <summary>
        /// 账套号
        /// </summary>
        public string Account;

        /// <summary>
        /// 年
        /// </summary>
        public string Year;

        /// <summary>
        /// 消息的主题
        /// </summary>
        /// <value> 消息的主题 </value>
        public string Subject;

        /// <summary>
        /// 消息的附件
        /// </summary>
        /// <value> 消息的附件 </value>
        public string Attached;

        /// <summary>
        /// 消息的用户登录token
        /// </summary>
        public string UserToken;
    }
}
