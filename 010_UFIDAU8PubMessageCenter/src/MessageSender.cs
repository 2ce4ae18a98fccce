using System;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// The standard sender behind MessageClient: hands a message to the message center service
    /// (MessageSenderForClient.PostMessage), which checks it and sends or saves it for the server.
    /// </summary>
    public class MessageSender
    {
        private readonly MessageSenderForClient service = new MessageSenderForClient();

        public void PostMessage(int typeId, string header, string content)
        {
            string result = service.PostMessage(typeId, header, content);
            if (result == "Header OR message is NULL" || result == "Netnotconnect_Client")
                throw new ApplicationException(result);
        }
    }
}
