using UFIDA.U8.Pub.MessageCenter;
using System.Data.SQLite;

namespace UFIDA.U8.Pub.MessageCenter {
    /// <summary>
    /// 单件模式工厂
    /// </summary>
    public interface IDAOFactory {
        
        /// <summary>
        /// 获得消息数据访问层对象
        /// </summary>
        /// <returns>消息数据访问层对象</returns>
        IMessageDAO GetMessageDAO();
    }
}
