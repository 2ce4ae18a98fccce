/*
 * Declares a contract for connection settings held as separate properties: Parse fills them from
 * one connection string, the getters build ODBC and OleDb forms back from them, and LastError
 * keeps the latest failure message.
 */
using System.Data.OleDb;

namespace UFIDA.U8.Workflow.Admin.DataModel
{
    public interface IConStringHelper
    {
        string UID { set; get; }
        string PassWord { set; get; }
        string Catalog { set; get; }
        string Provider { set; get; } //数据源种类，一般不设置，通过解析连接字符串得到
        string DataSource { set; get; }
        string Timeout { set; get; }
        string CurrentLanguage { set; get; }

        string ODBCString { get; }          // 采用ODBC格式的连接串,
        string OleDBString { get; }         // 采用OleDb格式
        string OleDBString2 { get; }        // 深度连接字符串

        string LastError { get; }            // 最近一次的错误信息

        bool Parse(string strCon);          // 解析连接字符串
        void Reset();                       // 重置属性
    }
}
