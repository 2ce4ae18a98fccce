namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 单件模式工厂: hands out the one SQLite message DAO (SQLDAOImp is internal, so callers reach it here).
    /// </summary>
    public class SQLDAOFactory : IDAOFactory
    {
        private static readonly IMessageDAO dao = new SQLDAOImp();

        public IMessageDAO GetMessageDAO()
        {
            return dao;
        }
    }
}
