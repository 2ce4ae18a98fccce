namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// The server's outgoing queue: messageTable of MsgCenter.db, which the message center server reads and sends.
    /// </summary>
    public class MessageQueue
    {
        private static readonly IMessageDAO msgDao = new SQLDAOFactory().GetMessageDAO();

        public void SendMessage(MsgEntity msg)
        {
            msgDao.SaveOrUpdate(msg);
        }
    }
}
