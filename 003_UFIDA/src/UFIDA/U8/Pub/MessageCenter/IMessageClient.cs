/*
 * Contract for posting a typed message with a header and content.
 */
namespace UFIDA.U8.Pub.MessageCenter
{
	public interface IMessageClient
	{
        void PostMessage(int typeId, string header, string content);
	}
}
