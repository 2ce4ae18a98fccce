namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// The message types a COM caller posts with. The numbers are the type ids the senders act on:
    /// 1 is sent by the client's mail (PostMessageForClient); 4 (public account), 5 (enterprise account)
    /// and 7 (push) go to the internet server (PostMessageForWeiChat).
    /// </summary>
    public abstract class BaseMessage
    {
        public enum MessageTypes
        {
            MessageRefreshService = 1,
            WxNewOrderInfoMember = 4,
            WXNewOrderInfoMerchant = 5,
            WXZSR_NewOrderInfo = 5,
            WXSOADD = 5,
            CXMinShang = 7,
        }
    }
}
