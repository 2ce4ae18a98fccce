/*
 * Manages workflow scheduling engines and their settings. It registers them, lists and writes them
 * off, and stores engine parameters in SQL Server tables. Each constructor sets mConnectionString,
 * which every database call here uses. Most constructors also keep a login context, which is
 * passed to EngineProxy and EngineBroker to reach a running engine. RegisterEngine and
 * WriteOffEngine change wf_engine rows. SetAppServerName and SetDataSource check whether a
 * Table_EngineParam row exists, then hand off to UpdateEngineParam or InsertEngineParam, each of
 * which opens its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using SelsaRo.U8.Framework.Login.UI;
using UFIDA.U8.Workflow.Common;
using UFIDA.U8.Workflow.Admin.DataModel;
using peldavik.U8.SendMail.ProcessResourceManager;


namespace UFIDA.U8.WorkFlow.Admin.Engine
{
    /// <summary>
    ///调度引擎的管理类。
    ///负责发布服务、取消发布的服务、服务注册、服务注销
    /// </summary>
    public class EngineEnvironmentManager
    {
        #region ITD 引擎管理的地址 和 账套的地址,相同

        //连接字符串
        private string mConnectionString = "";

        //数据库服务器名
        private string mDBServerName = "";

        //数据库用户名  
        private string mDBuserID = "";

        //密码
        private string mDBPassword = "";

        //ADD 修正mipuser 等于空login.UI.Dll报错
        private SelsaRo.U8.Framework.Login.UI.clsLogin _u8Login =null;

        //ADD 引擎站点设置，"账套数据库站点" "应用服务器站点" 连接字符串 "数据库站点"
        private string _DataSource = "";
        /// <summary>
        /// Application server name; GetRegisterEngineList uses it as both the engine name and the
        /// server name of the single engine it returns.
        /// </summary>
        private string _AppServer = "";
        private string _AccConnString = "";
        /// <summary>
        /// Workflow database string with any PROVIDER segment removed in the login-based
        /// constructors. It becomes mConnectionString in every constructor except the five-argument
        /// one.
        /// </summary>
        private string _WFConnString = "";

        #endregion

        /// <summary>
        /// Private, so callers must pick one of the public constructors that set the connection
        /// data.
        /// </summary>
        private EngineEnvironmentManager()
        {}

        /// <summary>
        /// ADD Administrator.exe(后台运行) 引擎管理使用，无登陆UI信息
        /// EngineEnvironmentManager（）
        /// </summary>
        public EngineEnvironmentManager(string DataSource, string  AppServer, string  AccConnString, string WFConnString)
        {
            //ADD 用于引擎参数设置，自身引擎不进行记录 没有登陆上下文时无引擎参数设置功能
            _DataSource = DataSource;
            _AppServer = AppServer;
            _AccConnString = AccConnString;
            _WFConnString = WFConnString;
            // Database calls read only mConnectionString, so here they use the workflow string
            // given by the caller. _u8Login stays null, so GetEngineBroker, RegisterEngine and
            // WriteOffEngine pass null to EngineProxy and EngineBroker.
            mConnectionString = _WFConnString;
        }

        /// <summary>
        /// 构造函数EngineEnvironmentManager
        /// </summary>
        /// <param name="U8Login">Uc登录返回实例</param>
        /// <param name="ConnectionString">数据库连接字符串</param>
        /// <param name="DBServerName">和连接字符串保持一致，不知道用了哪儿</param>
        /// <param name="DBuserID">和连接字符串保持一致，但类里面没有用</param>
        /// <param name="DBPassword">和连接字符串保持一致，但类里面没有用</param>
        public EngineEnvironmentManager(clsLogin u8Login,string ConnectionString,string DBServerName,string DBuserID,string DBPassword)
        {
            _u8Login = u8Login;
            //连接字符串拼装
            _DataSource = u8Login.GetLoginInfo().DataSource;
            _AppServer = _u8Login.GetLoginInfo().AppServer;
            // The "as" cast yields null when the "DAC" entry is missing or not a string, and
            // GetSQLConnctionStr then throws on IndexOf.
            _AccConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().SecondConnString["DAC"] as string);
            _WFConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().ConnString);
            // Unlike the other login-based constructors, the database string here comes from the
            // caller, not from the login's ConnString.
            mConnectionString = ConnectionString;
            mDBServerName = DBServerName;
            mDBuserID = DBuserID;
            mDBPassword = DBPassword;
        }

		/// <summary>
		/// 构造函数EngineEnvironmentManager
		/// </summary>
		/// <param name="U8Login">Uc登录返回实例</param>
		/// <param name="DBServerName">和连接字符串保持一致，不知道用了哪儿</param>
		/// <param name="DBuserID">和连接字符串保持一致，但类里面没有用</param>
		/// <param name="DBPassword">和连接字符串保持一致，但类里面没有用</param>
		public EngineEnvironmentManager(clsLogin u8Login, string DBServerName, string DBuserID, string DBPassword)
		{
			_u8Login = u8Login;
			//连接字符串拼装
			_DataSource = u8Login.GetLoginInfo().DataSource;
			_AppServer = _u8Login.GetLoginInfo().AppServer;
			_AccConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().SecondConnString["DAC"] as string);
			_WFConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().ConnString);
			// The server, user and password fields come from the arguments and are not checked
			// against the workflow string.
			mConnectionString = _WFConnString;
			mDBServerName = DBServerName;
			mDBuserID = DBuserID;
			mDBPassword = DBPassword;
		}

		/// <summary>
		/// 构造函数EngineEnvironmentManager
		/// </summary>
		/// <param name="U8Login">Uc登录返回实例</param>
		public EngineEnvironmentManager(clsLogin u8Login)
		{
			_u8Login = u8Login;
			//连接字符串拼装
			_DataSource = u8Login.GetLoginInfo().DataSource;
			_AppServer = _u8Login.GetLoginInfo().AppServer;
			_AccConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().SecondConnString["DAC"] as string);
			_WFConnString = GetSQLConnctionStr(_u8Login.GetLoginInfo().ConnString);
			mConnectionString = _WFConnString;
            // The server, user and password fields come from parsing the stripped workflow string,
            // so they match the connection that is actually used.
            ConStringHelper cstring=new ConStringHelper();
            cstring.Parse(_WFConnString);
            mDBServerName = cstring.DataSource;
            mDBuserID = cstring.UID;
            mDBPassword = cstring.PassWord;

		}

        #region 获取可注册的引擎列表
        
		/// <summary>
		/// 获取默认引擎SERVERNAME 用于管理台单引擎模式进行默认引擎设置
		/// </summary>
		/// <returns></returns>
		public string GetDefaultEngineServerName()
        {
            // An empty string is returned when the list is null or empty.
            string DefaultEngineServerName="";
            ArrayList EngineList = GetRegisterEngineList();
            if (EngineList != null && EngineList.Count > 0)
            {
                // Takes the last entry. GetRegisterEngineList returns one broker named after
                // _AppServer, so the result is the application server name.
                EngineBroker TempEngine = (EngineBroker)EngineList[EngineList.Count-1];
                DefaultEngineServerName = TempEngine.EngineServerName;
            }
            return DefaultEngineServerName;
        }
        #endregion

        /// <summary>
        /// ADD 引擎连接字符串解析解亦
        /// </summary>
        /// <param name="OleDBConnectionString"></param>
        /// <returns></returns>
        private string GetSQLConnctionStr(string OleDBConnectionString)
        {
            // Removes the first "PROVIDER=...;" segment so an OLE DB login string can be used by
            // SqlConnection. For example, "PROVIDER=SQLOLEDB;Data Source=s;User ID=u" becomes
            // "Data Source=s;User ID=u". The match ignores case. A null argument throws here.
            string strlog = OleDBConnectionString;
            //适配SQLServer
            int index = strlog.IndexOf("PROVIDER", StringComparison.OrdinalIgnoreCase);  //SQL老登录环境
            // No provider keyword, so the string is returned unchanged.
            if (index < 0 )
                return OleDBConnectionString;
            // The search starts after the keyword's first character, so it finds the semicolon
            // that ends the PROVIDER segment.
            int index1 = strlog.IndexOf(";", index+1);
            if (index1 < 0)
                return OleDBConnectionString.Substring(0, index);

            // The segment length includes the semicolon. For "PROVIDER=SQLOLEDB;Data Source=s",
            // index is 0 and index1 is 17, so 18 characters are removed. Replace removes every
            // copy of that text, not only the first one.
            return OleDBConnectionString.Replace(OleDBConnectionString.Substring(index, (index1 - index)+1), "");
        }

        #region 获取指定引擎实例
        /// <summary>
        /// 获取指定的EngineObjectBroker
        /// </summary>
        /// <param name="EngineName">调度引擎名</param>
        /// <param name="ErrorMessage">函数执行的状态参数</param>
        /// <returns>EngineObjectBroker实例</returns>
        public EngineBroker GetEngineBroker(string EngineName, ref ResultInfo ErrorMessage)
        {
            // On a failed login, LoginIn writes its error text into this ref value, which is then
            // returned as the message.
            string ListenSiteServerName = "";
            ErrorMessage = new ResultInfo();
            ErrorMessage.Result = true;
            //登录调度引擎，查看MOMServer的名称
            EngineProxy engineProxy = (EngineProxy)EngineProxy.LoginIn(_u8Login, EngineName, ref ListenSiteServerName);
            if (engineProxy == null)
            {
                ErrorMessage.Result = false;
                ErrorMessage.Message = ListenSiteServerName;
                return null;
            }
            EngineBroker ResultBroker = new EngineBroker(_u8Login, EngineName);
            // The message server name is read from the live engine, so the broker is only built
            // after LoginIn succeeds.
            ResultBroker.MOMServerName = engineProxy.GetMOMServer();
            // The engine's database is left blank on the broker.
            ResultBroker.DBServerName = "";//引擎使用的数据库
            return ResultBroker;
        }
        #endregion

        #region 获取已经注册的引擎
        /// <summary>
        /// 获取已经注册的引擎
        /// </summary>
        /// <returns>EngineObjectBroker列表</returns>
        public ArrayList GetRegisterEngineList()
        {
            string Sql = "select * from wf_engine where  (inuse is  null) or (inuse = 1)";
            ArrayList EngineObjectBrokerList = new ArrayList();

            //ADD 工作流任务独立执行器，AppServerName == ServerName
            EngineBroker Eng = new EngineBroker(_AppServer, _AppServer);
            Eng.EngineServerDescrption = _AppServer;
            EngineObjectBrokerList.Add(Eng);

            return EngineObjectBrokerList;
        }
        #endregion

        #region 注册引擎
        /// <summary>
        /// 注册调度引擎，返回调度引擎Broker
        /// </summary>
        /// <param name="EngineServerName">调度引擎名称</param>
        /// <param name="Des">调度引擎描述</param>
        /// <param name="ErrorMessage">函数执行的状态参数</param>
        /// <returns>调度引擎实例</returns>
        public EngineBroker RegisterEngine(string EngineServerName,string Des,ref ResultInfo ErrorMessage)
        {
            string EngineServerDescrption = "";
            ErrorMessage = new ResultInfo();
            ErrorMessage.Result = true;
			
            //判断是否已经登记
            string Sql = "select * from wf_engine where servername=@servername and ((inuse is  null) or (inuse = 1))";
            //查找引擎数据库
            SqlConnection con = new SqlConnection(mConnectionString);
            // Opened before the try, so a failure to connect reaches the caller as an exception
            // rather than through ErrorMessage.
            con.Open();
            try
            {
                SqlCommand Sqlcom = new SqlCommand(Sql, con);
                Sqlcom.Parameters.AddWithValue("@servername", EngineServerName ?? "");
                SqlDataReader reader = Sqlcom.ExecuteReader();
                // Any row that matches an active (inuse null or 1) registration counts as a
                // duplicate. The method stops at the first row.
                while (reader.Read())
                {
                    ErrorMessage.Result = false;
                    ErrorMessage.Message = ProcessResourceManager.GetString("U8.WF.AdminBO.engineenvironmentmanager.00003");//"此引擎已经注册！"
                    return null;
                }
                reader.Close();
            }
            catch (Exception Exc)
            {
                // Errors from the lookup query come back in ErrorMessage with a null broker.
                ErrorMessage.Result = false;
                ErrorMessage.Message = Exc.Message;
                return null;
            }
            //注册引擎
            Sql = "delete wf_engine where servername=@servername"
                        + ";insert wf_engine (engineid,servername,enginedes) values (newid(),@servername,@enginedes"
                        + ")"
                        ;
            // The delete runs before the insert in the same batch, so an inactive row (inuse 0)
            // with this name is replaced by a fresh row with a new engineid. A name appears at
            // most once after this call.
            SqlCommand command = new SqlCommand(Sql, con);
            command.Parameters.AddWithValue("@servername", EngineServerName ?? "");
            command.Parameters.AddWithValue("@enginedes", Des ?? "");
            // Runs outside the try, so an insert failure goes to the caller as an exception.
            command.ExecuteNonQuery();    
            // The broker gets the login context, so later engine calls made through it carry the
            // same session.
            EngineBroker ResultBroker = new EngineBroker(_u8Login, EngineServerName);
            con.Close();
            return ResultBroker;
        }

        #endregion

        #region 注销调度引擎
        /// <summary>
        /// 取消注册的调度引擎
        /// 注销时一般是取消前一个该引擎上发布的所有服务。
        /// </summary>
        /// <param name="EngineServerName">调度引擎名称</param>
        /// <returns>注销调度引擎是否成功</returns>
        public ResultInfo WriteOffEngine(string EngineServerName)
        {
            ResultInfo Result = new ResultInfo();
            Result.Result = true;
            string ErrorMessage="";
            //向ping引擎
            string Sql = "";
            // Pinging through LoginIn decides how the row is removed.
            EngineProxy engineProxy = (EngineProxy)EngineProxy.LoginIn(_u8Login, EngineServerName, ref ErrorMessage);
            if (engineProxy == null)
            {
                // An unreachable engine is only marked inuse 0, so its row stays. RegisterEngine's
                // delete-then-insert can later reuse the name.
                Sql = "update wf_engine set inuse='0' where servername=@servername";
            }
            else
            {
                // A reachable engine gets blank server, password and user values sent through
                // SetEngineeLinkWFServer before its row is deleted.
                DBServerInfo dbInfo = new DBServerInfo();
                dbInfo.ServerName = "";
                dbInfo.Password = "";
                dbInfo.LoginInUserID = "";
                bool ret = engineProxy.SetEngineeLinkWFServer(dbInfo);

            }
            // An empty Sql here means the engine answered, so its row is deleted outright.
            if (Sql == "")
                Sql = " delete wf_engine where servername=@servername";
            //查找引擎数据库
            SqlConnection con = new SqlConnection(mConnectionString);
            // Opened outside the try, so a connection failure goes to the caller instead of into
            // Result.
            con.Open();

            try
            {
                SqlCommand engCommand = new SqlCommand(Sql, con);
                engCommand.Parameters.AddWithValue("@servername", EngineServerName ?? "");
                engCommand.ExecuteNonQuery();
            }
            catch (Exception Exc)
            {
                // Only failures of the update or delete statement are reported in Result.
                Result.Result = false;
                Result.Message = Exc.Message;
                return Result;
            }
           
            con.Close();
            return Result;
        }
        #endregion

		/// <summary>
		/// 设置引擎参数 AppServer_ID
		/// RecStepDefBO 中使用
		/// </summary>
		/// <param name="AppServerName"></param>
		/// <returns></returns>
		public bool SetAppServerName(string AppServerName)
		{
			// Upserts the AppServer_ID parameter with name AppServerName and type 2. A lookup
			// chooses between UpdateEngineParam and InsertEngineParam.
			using (SqlConnection cn = new SqlConnection(mConnectionString))
			{
				try
				{
					string stringSql = "SELECT  cParamID FROM Table_EngineParam WHERE cParamID = @cParamID";
					SqlCommand Cmd = new SqlCommand(stringSql, cn);
					Cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
					Cmd.Parameters["@cParamID"].Value = "AppServer_ID";

					cn.Open();

					// The reader stays open during the call below. That works because
					// Update/InsertEngineParam open a separate connection of their own.
					SqlDataReader objReader = Cmd.ExecuteReader();
					if (objReader.HasRows)
					{
						return UpdateEngineParam(AppServerName, "AppServer_ID", "AppServerName", 2);
					}
					else
					{
						return InsertEngineParam(AppServerName, "AppServer_ID", "AppServerName", 2);
					}

				}
				catch (SqlException ex)
				{
					// Only SqlException is caught here. Other exceptions, including those escaping
					// the helpers, go to the caller.
					EngineLogBook.OutputDebugStringSendMailAdmin("SendMailAdmin::" + ex.Message.ToString());
					return false;
				}
				finally
				{
					cn.Close();
				}
			}
		}
        
		/// <summary>
		/// 设置引擎参数 DataSource_ID 用于多外部数据库
		/// </summary>
		/// <param name="DataSourceName"></param>
		/// <returns></returns>
		public bool SetDataSource(string DataSourceName)
		{
			// Same upsert as SetAppServerName, but for the DataSource_ID parameter with name
			// DataSourceName and type 2.
			using (SqlConnection cn = new SqlConnection(mConnectionString))
			{
				try
				{
					string stringSql = "SELECT  cParamID FROM Table_EngineParam WHERE cParamID = @cParamID";
					SqlCommand Cmd = new SqlCommand(stringSql, cn);
					Cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
					Cmd.Parameters["@cParamID"].Value = "DataSource_ID";

					cn.Open();

					SqlDataReader objReader = Cmd.ExecuteReader();
					// HasRows only shows that the key exists, so an existing row is overwritten
					// rather than duplicated.
					if (objReader.HasRows)
					{
						return UpdateEngineParam(DataSourceName, "DataSource_ID", "DataSourceName", 2);
					}
					else
					{
						return InsertEngineParam(DataSourceName, "DataSource_ID", "DataSourceName", 2);
					}

				}
				catch (SqlException ex)
				{
					EngineLogBook.OutputDebugStringSendMailAdmin("SendMailAdmin::" + ex.Message.ToString());
					return false;
				}
				finally
				{
					cn.Close();
				}
			}
		}

        /// <summary>
        /// Overwrites name, type and value of the row keyed by ParamID. It returns true even when
        /// no row matched, since the affected-row count is not checked.
        /// </summary>
        private bool UpdateEngineParam(string ParamValue, string ParamID, string ParamName, int ParamType)
        {
            //set a connection
            using (SqlConnection cn = new SqlConnection(mConnectionString))
            {
                try
                {
                    string stringSql = "UPDATE  Table_EngineParam set cParamName=@cParamName,cParamType=@cParamType,cParamValue=@cParamValue WHERE  cParamID=@cParamID";
                    SqlCommand Cmd = new SqlCommand(stringSql, cn);
                    Cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                    Cmd.Parameters["@cParamID"].Value = ParamID;
                    Cmd.Parameters.Add(new SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                    Cmd.Parameters["@cParamName"].Value = ParamName;
                    // ParamType goes in as TinyInt, so values above 255 fail on the server and
                    // come back as false.
                    Cmd.Parameters.Add(new SqlParameter("@cParamType", SqlDbType.TinyInt));
                    Cmd.Parameters["@cParamType"].Value = ParamType;
                    // The value is sent as NText with no length limit, while the ID is limited to
                    // 60 characters and the name to 100.
                    Cmd.Parameters.Add(new SqlParameter("@cParamValue", SqlDbType.NText));
                    Cmd.Parameters["@cParamValue"].Value = ParamValue;
                    cn.Open();
                    Cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    EngineLogBook.OutputDebugStringSendMailAdmin("SendMailAdmin::" + ex.Message.ToString());
                    return false;
                }
                finally
                {
                    cn.Close();
                }
                return true;
            }
        }

        /// <summary>
        /// Adds a new Table_EngineParam row. It returns false on a SqlException, for example a
        /// failed insert.
        /// </summary>
        private bool InsertEngineParam(string ParamValue, string ParamID, string ParamName, int ParamType)
        {
            //set a connection
            using (SqlConnection cn = new SqlConnection(mConnectionString))
            {
                try
                {
                  
                    string stringSql = "Insert into  Table_EngineParam (cParamID,cParamName,cParamType,cParamValue) " +
                                " Values(@cParamID,@cParamName,@cParamType,@cParamValue )";
                    SqlCommand Cmd = new SqlCommand(stringSql, cn);
                    Cmd.Parameters.Add(new SqlParameter("@cParamID", SqlDbType.NVarChar, 60));
                    Cmd.Parameters["@cParamID"].Value = ParamID;
                    Cmd.Parameters.Add(new SqlParameter("@cParamName", SqlDbType.NVarChar, 100));
                    Cmd.Parameters["@cParamName"].Value = ParamName;
                    Cmd.Parameters.Add(new SqlParameter("@cParamType", SqlDbType.TinyInt));
                    Cmd.Parameters["@cParamType"].Value = ParamType;
                    Cmd.Parameters.Add(new SqlParameter("@cParamValue", SqlDbType.NText));
                    Cmd.Parameters["@cParamValue"].Value = ParamValue;
                    cn.Open();
                    Cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    EngineLogBook.OutputDebugStringSendMailAdmin("SendMailAdmin::" + ex.Message.ToString());
                    return false;
                }
                finally
                {
                    cn.Close();
                }
                return true;
            }
        }
    }

    /// <summary>
    /// 调度引擎中内的，引擎发布服务中定义的向导Button按钮操作事件
    /// </summary>
    public class ButtonAction
    {   //调整为向导模式，增加移动步骤参数
        /// <summary>
        /// Each constant's text is the same as its name.
        /// </summary>
        public const string Back ="Back";    //移动0个步骤--原地不动"
        public const string Next = "Next";     //移动1个步骤
        public const string Frist = "Frist";     //回到最初步骤
        public const string Jump = "Jump";      //跳步
        public const string End = "End";      //结束操作
    }

}
