/*
 * Defines the message center's exception types. Each one derives, directly or through
 * MessageCenterException, from ApplicationException and only passes a message string to its base.
 * The subclasses group into mobile, mail (not set up, no SMTP host, receiver) and portal (send,
 * database, format) failures. All of them are internal, so code outside the assembly can only
 * catch them as ApplicationException or Exception.
 */
using System;

namespace UFIDA.U8.Pub.MessageCenter
{
    #region MessageCenter 定义的异常类
    /// <summary>
    /// 消息中心异常的基础类
    /// </summary>
    internal class MessageCenterException : System.ApplicationException  
    {
        public MessageCenterException(string message):base(message) {
        }
    }

    /// <summary>
    /// 手机端消息异常
    /// </summary>
    internal class MobileSendException : MessageCenterException
    {
        public MobileSendException(string message) : base(message) { 
        
        }
    }

    /// <summary>
    /// 邮件异常类
    /// </summary>
    internal class MailNoSetupException : MessageCenterException
    {
        public MailNoSetupException(string message)
            : base(message)
        {
        
        }
    }

    /// <summary>
    /// This mail-related type derives from MessageCenterException, not from MailNoSetupException,
    /// so a handler for MailNoSetupException does not catch it.
    /// </summary>
    internal class NoSmtpHostException : MessageCenterException
    {
        public NoSmtpHostException(string message)
            : base(message)
        {

        }
    }


    internal class MailReceiverException : MessageCenterException
    {
        public MailReceiverException(string message)
            : base(message)
        {
        
        }
    }


    /// <summary>
    /// 门户端消息异常
    /// </summary>
    internal class PortalSendException : MessageCenterException
    {
        public PortalSendException(string message)
            : base(message)
        { 
        
        }

    }

    /// <summary>
    /// This type derives from MessageCenterException rather than PortalSendException, so a
    /// PortalSendException handler misses database and format failures.
    /// </summary>
    internal class PortalDatabaseException : MessageCenterException
    {
        public PortalDatabaseException(string message)
            : base(message)
        {
        
        }
    }

    internal class PortalFormatException : MessageCenterException
    {
        public PortalFormatException(string message)
            : base(message)
        {
        
        }
    }
    #endregion
}
