namespace UFIDA.U8.WorkFlow.Admin.Engine
{
	/// <summary>
	/// 引擎数据库连接字符串帮助器
	/// </summary>
	public interface IConStringHelper
	{
		/// <summary>
		/// 用户名
		/// </summary>
		string UID
		{
			// Implementations supply the connection parts through these settable properties.
			get;
			set;
		}
		
		/// <summary>
		/// 密码
		/// </summary>
		string PassWord
		{
			get;
			set;
		}
		
		/// <summary>
		/// 数据库名称
		/// </summary>
		string Catalog
		{
			get;
			set;
		}
		
		/// <summary>
		/// 数据供应提供商
		/// </summary>
		string Provider
		{
			get;
			set;
		}
		
		/// <summary>
		/// 数据源
		/// </summary>
		string DataSource
		{
			get;
			set;
		}
		
		/// <summary>
		/// 超时时间
		/// </summary>
		string Timeout
		{
			get;
			set;
		}
		
		/// <summary>
		/// 当前语言
		/// </summary>
		string CurrentLanguage
		{
			get;
			set;
		}

		/// <summary>
		/// 设置连接字符串，ODBC格式
		/// </summary>
		string ODBCString
		{
			// This is read-only, so it is derived from the parts set above.
			get;
		}

		/// <summary>
		/// 设置连接字符串，OleDB格式
		/// </summary>
		string OleDBString
		{
			get;
		}

		/// <summary>
		/// 设置连接字符串，OleDB格式
		/// </summary>
		string OleDBString2
		{
			get;
		}

		/// <summary>
		/// 获取上次操作发生的错误
		/// </summary>
		string LastError
		{
			// This is read-only; it reports the error from the most recent operation.
			get;
		}

		/// <summary>
		/// 处理连接字符串
		/// </summary>
		bool Parse(string strCon);

		/// <summary>
		/// 重置连接字符串属性
		/// </summary>
		void Reset();
	}
}
