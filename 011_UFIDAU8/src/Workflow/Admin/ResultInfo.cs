/*
 * Carries an operation outcome as a success flag and a message. A new instance reports false with
 * a null message until both are assigned.
 */
namespace UFIDA.U8.WorkFlow.Admin
{
    /// <summary>
    /// 操作结果对象,包含是否成功及返回的消息。
    /// </summary>
    public class ResultInfo
    {
        private string mMessage;
        private bool mResult;

        public string Message
        {
            get { return this.mMessage; }
            set { this.mMessage = value; }
        }

        public bool Result
        {
            get { return this.mResult; }
            set { this.mResult = value; }
        }
    }
}
