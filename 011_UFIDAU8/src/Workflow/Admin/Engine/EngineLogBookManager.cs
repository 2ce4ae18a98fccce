/*
 * Reads and archives engine log books held in SQL Server. The index table wf_hisLogIndex lists
 * archived books, and WF_CurrentLog holds the live log. KeepInArchives moves the live rows into
 * wf_hislog under a new index entry. Each method opens its own SqlConnection from the
 * constructor's connection string, and every EngineLogBook built here carries that string and the
 * engine name. Errors are caught and reported through ResultInfo: the lookup methods replace the
 * ref argument and set Result and Message, while the archive method returns a new ResultInfo.
 */
using System;
using System.Collections;

namespace UFIDA.U8.WorkFlow.Admin.Engine
{
	/// <summary>
	/// 用于获得引擎日志对象的管理器
	/// </summary>
	public class EngineLogBookManager
	{
		#region 私有属性
		
		//引擎数据库连接字符串
		private string mConnectionString  ="";
		//引擎名
		private string mEngineName="";
		#endregion

		#region 构造函数
		/// <summary>
		/// 引擎日志对象的构造函数
		/// </summary>
		/// <param name="ConnectionString">引擎数据库连接字符串</param>
		/// <param name="EngineName">引擎名</param>
		public EngineLogBookManager(string ConnectionString,string EngineName)
		{
			// Both values are stored as given, with no check; every later query and every
			// EngineLogBook built here reuses them.
			mConnectionString = ConnectionString ;
			mEngineName = EngineName;
		}
		#endregion


		#region 公共方法
		/// <summary>
		/// 获取归档日志ID列表
		/// </summary>
		/// <param name="ErrorMessage">获取成功获失败，失败时给出的额外相关信息</param>
		/// <returns>错误信息列表</returns>
		public ArrayList GetHistoryLogBooksIDList(ref ResultInfo ErrorMessage)
		{
			// The caller's ResultInfo is replaced at once, so any earlier Result or Message it
			// held is discarded before the query runs.
			ErrorMessage = new ResultInfo();
			ArrayList oArrayList = new ArrayList();
			try
			{
				System.Data.SqlClient.SqlConnection oSqlConnection = new System.Data.SqlClient.SqlConnection(mConnectionString);
				
				oSqlConnection.Open();

				string mSQL = "select * from wf_hisLogIndex  ";
				

			System.Data.SqlClient.SqlCommand oSqlCommand = new System.Data.SqlClient.SqlCommand(mSQL,oSqlConnection);
				System.Data.SqlClient.SqlDataReader oSqlDataReader  = oSqlCommand.ExecuteReader();

				// Each index row becomes one HistoryLogBook, with its three columns read as
				// trimmed strings.
				while(oSqlDataReader.Read())
				{
					EngineLogBook  oEngineLogBook = new EngineLogBook(mConnectionString ,mEngineName);
					oEngineLogBook.BookType = LogBookType.HistoryLogBook ;
					oEngineLogBook.KeepUser = oSqlDataReader["KeepInUser"].ToString().Trim();
					oEngineLogBook.LogBookID = oSqlDataReader["HisLogsID"].ToString().Trim();
					oEngineLogBook.SaveTime = oSqlDataReader["KeepInTime"].ToString().Trim();
					oArrayList.Add(oEngineLogBook);

				}

				ErrorMessage.Result =true;
				oSqlConnection.Close();
			}
			catch(Exception exp)
			{
				ErrorMessage.Result = false;
				ErrorMessage.Message = exp.Message;
			}
			// When an exception is caught, the list still holds the books added before the
			// failure, so it may be partly filled or empty.
			return oArrayList;
		}

		/// <summary>
		/// 获取归档日志
		/// </summary>
		/// <param name="BookID">归档日志ID</param>
		/// <param name="ErrorMessage">获取成功获失败，失败时给出的额外相关信息</param>
		/// <returns>归档日志</returns>
		public EngineLogBook GetHistoryLogBook(string BookID,ref ResultInfo ErrorMessage)
		{
			ErrorMessage = new ResultInfo();
			EngineLogBook oEngineLogBook =null;
			try
			{
				

				System.Data.SqlClient.SqlConnection oSqlConnection = new System.Data.SqlClient.SqlConnection(mConnectionString);
				
				oSqlConnection.Open();
				string mSQL = "select * from wf_hisLogIndex where hislogsid=@BookID";
				System.Data.SqlClient.SqlCommand oSqlCommand = new System.Data.SqlClient.SqlCommand(mSQL,oSqlConnection);
				// A null BookID is sent as an empty string, so the parameter always has a value.
				oSqlCommand.Parameters.AddWithValue("@BookID", BookID ?? "");
				System.Data.SqlClient.SqlDataReader oSqlDataReader  = oSqlCommand.ExecuteReader();
				while(oSqlDataReader.Read())
				{
					oEngineLogBook  = new EngineLogBook(mConnectionString ,mEngineName);
					oEngineLogBook.BookType = LogBookType.HistoryLogBook ;
					oEngineLogBook.KeepUser = oSqlDataReader["KeepInUser"].ToString().Trim();
					oEngineLogBook.LogBookID = oSqlDataReader["HisLogsID"].ToString().Trim();
					oEngineLogBook.SaveTime = oSqlDataReader["KeepInTime"].ToString().Trim();
					// Only the first matching row is used; any further rows with the same id are
					// ignored.
					break ;
				}
				// When no row matched, the book stays null and Result is false with a localized
				// message, without an exception.
				if(oEngineLogBook != null)
				{
					ErrorMessage.Result =true;
				}
				else
				{
					ErrorMessage.Result =false;
					ErrorMessage.Message = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.enginelogbookmanager.00010");
				}
				oSqlConnection.Close();
			}
			catch(Exception exp)
			{
				ErrorMessage.Result = false;
				ErrorMessage.Message = exp.Message;
			}
			return oEngineLogBook;
		}
		
		/// <summary>
		/// 获取活动日志
		/// </summary>
		/// <returns>活动日志</returns>
		public EngineLogBook GetLivingLogBook()
		{
			// No database call is made here; only the book type is set, and the id, user and save
			// time stay unset.
			EngineLogBook oEngineLogBook  = new EngineLogBook(mConnectionString ,mEngineName);
			oEngineLogBook.BookType = LogBookType.LivingLogBook ;
			
			return oEngineLogBook ;
		}
		#endregion


		#region 私有方法
		/// <summary>
		/// 获取时间字符串
		/// </summary>
		/// <returns>时间字符串</returns>
		private string GetDateTimeString()
		{
			// Month and day are padded to two digits, so month 3 becomes "03" while month 11 stays
			// "11"; the time part comes from ToLongTimeString and so follows the current culture.
			string mMonth = System.DateTime .Now .Month >  9? Convert.ToString( System.DateTime .Now .Month ) :"0"+ Convert.ToString(System.DateTime .Now .Month );
			string mDay = System.DateTime .Now .Day >  9? Convert.ToString( System.DateTime .Now .Day ) :"0"+Convert.ToString(System.DateTime .Now .Day );
			return Convert.ToString(System.DateTime .Now .Year)+"-" + mMonth +"-"+ mDay +" " +System.DateTime .Now .ToLongTimeString() ;
		}
		#endregion

		#region 归档功能
		/// <summary>
		/// 归档归档
		/// </summary>
		/// <returns>归档情况</returns>
		public ResultInfo KeepInArchives()
		{
			ResultInfo mResultInfo = new ResultInfo();
			try
			{
				System.Data.SqlClient.SqlConnection oSqlConnection = new System.Data.SqlClient.SqlConnection(mConnectionString);
				
				oSqlConnection.Open();
				
				//WF_CurrentLog
				string mSQL = "select count(id) as logcount from WF_CurrentLog  ";
				System.Data.SqlClient.SqlCommand oSqlCommand;
				//先查当前日志是否为空
				oSqlCommand = new System.Data.SqlClient.SqlCommand(mSQL,oSqlConnection);
				System.Data.SqlClient.SqlDataReader oSqlDataReader  = oSqlCommand.ExecuteReader();
				oSqlDataReader.Read();
				// The count query always returns exactly one row, so a single Read is enough
				// before reading logcount.
				int logCount = Convert.ToInt32( oSqlDataReader["logcount"].ToString());
				// When the live log is empty, the method returns false with a localized message
				// and does no archiving.
				if (logCount<1)
				{
					mResultInfo.Result = false;
					mResultInfo.Message = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.enginelogbookmanager.00011");
					oSqlConnection.Close();
					return mResultInfo;
				}
				oSqlDataReader.Close();
				//插入归档日志并执行插入和删除动作
				oSqlCommand = new System.Data.SqlClient.SqlCommand(mSQL,oSqlConnection);
				// One new GUID names this archive; the index row and every copied log row share it
				// through @HisLogsID.
				string thislogid = System.Guid.NewGuid().ToString();
				string dateTimeN = GetDateTimeString();
				
				//归档插入统一为系统名称
				mSQL = "set xact_abort on;begin tran;insert wf_hisLogIndex( hislogsid,keepintime,keepinuser,EngineServerName) values(@HisLogsID,@KeepInTime,'System',@EngineName)";
				mSQL +=  ";insert wf_hislog (ID,HisLogsID,PIID,LogApp,MesType,MesInfo,ErrType,ErrMsg,StackTrace,LogFromPC,ThreadID,CreateTime) select id,@HisLogsID as HisLogsID ,PIID,LogApp,MesType,MesInfo,ErrType,ErrMsg,StackTrace,LogFromPC,ThreadID,CreateTime from WF_CurrentLog ";
				// Only live rows whose id now appears in wf_hislog under this archive id are
				// deleted, so the delete matches exactly what the copy inserted.
				mSQL += ";delete WF_CurrentLog where id in (select ID from wf_hislog where HisLogsID=@HisLogsID);commit tran";
				oSqlCommand.CommandText = mSQL;
				oSqlCommand.Parameters.AddWithValue("@HisLogsID", thislogid);
				oSqlCommand.Parameters.AddWithValue("@KeepInTime", dateTimeN);
				oSqlCommand.Parameters.AddWithValue("@EngineName", mEngineName ?? "");
				oSqlCommand.ExecuteNonQuery();
				oSqlConnection.Close();
				mResultInfo.Result = true;
			}
			catch (Exception e) 
			{
				mResultInfo.Result = false;
				mResultInfo.Message = e.Message;
			}
			return mResultInfo;
		}
		#endregion
	}
}
