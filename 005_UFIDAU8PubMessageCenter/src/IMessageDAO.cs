/*
 * Declares the storage contract for messages, their types and display styles, and log records. It
 * covers id lookups, a full message listing, deletion and saves that return the entity, with
 * SaveOrUpdate overloaded on entity type.
 */
using System.Collections;
namespace UFIDA.U8.Pub.MessageCenter
{
    public interface IMessageDAO
    {
        MsgEntity GetMessageById(int id);
        IList GetAllMessages();
        void Delete(MsgEntity msg);
        MsgEntity SaveOrUpdate(MsgEntity msg);

        //消息类别信息
        MsgTypeEntity GetMsgTypeById(int id);
        MsgStyleEntity GetMsgStyleById(int id);
        /// <summary>
        /// Finds the one style bound to a message type id together with a sender type value.
        /// </summary>
        MsgStyleEntity GetMsgStyleBySenderType(int typeid, byte sendType);
        MsgStyleEntity SaveOrUpdate(MsgStyleEntity msgStyle);

        /// <summary>
        /// 保存日志记录
        /// </summary>
        /// <param name="logEntity"></param>
        void Save(LogEntity logEntity);

        /// <summary>
        /// 获取所有的日志记录
        /// </summary>
        /// <returns></returns>
        IList GetAllLog();

        /// <summary>
        /// 删除日志记录
        /// </summary>
        void DeleteLog();
    }
}
