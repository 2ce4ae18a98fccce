/*
 * Gives workflow administration screens a handle on one named workflow engine, so they can start
 * it, check whether it is running, stop it and get a log-book manager for it. Each engine call
 * logs in afresh through EngineProxy.LoginIn with the stored clsLogin and engine name, then acts
 * on the returned proxy. The database server, management server, description and ID properties are
 * only stored here for callers, since none of the engine calls reads them. An instance made with
 * the name-and-ID constructor has no login object, so its engine calls pass null to LoginIn.
 */
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using SelsaRo.U8.Framework.Login.UI;

using UFIDA.U8.WorkFlow.Admin.ProcessInstance;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager;


namespace UFIDA.U8.WorkFlow.Admin.Engine
{
    /// <summary>
    /// 类名： EngineBroker
    /// 功能：工作流 异步
    ///       读写引擎的基本信息 和操作
    /// </summary>
    public class EngineBroker
    {
        private string mEngineServerDescrption;
        private string mEngineServerID;
        private string mDBServerName;
        private string mEngineServerName;
        private string mMOMServerName;
        /// <summary>
        /// Login object handed to EngineProxy.LoginIn by every engine call; it stays null unless
        /// the login-taking constructor is used.
        /// </summary>
        private clsLogin _u8Login = null;

        /// <summary>
        /// 引擎broker类构造
        /// </summary>
        /// <param name="WorkFlowEngineName">引擎名</param>
        /// <param name="ID">引擎id</param>
        public EngineBroker(string WorkFlowEngineName, string ID)
        {
            // This constructor leaves _u8Login null, so engine calls made through this instance
            // log in with a null login object.
            mEngineServerName = WorkFlowEngineName;
            mEngineServerID = ID;
        }

        /// <summary>
        /// 引擎broker类构造
        /// </summary>
        /// <param name="u8Login">U8登陆组件</param>
        /// <param name="WorkFlowEngineName">引擎名</param>
        public EngineBroker(SelsaRo.U8.Framework.Login.UI.clsLogin u8Login, string WorkFlowEngineName)
        {
            // The engine ID is not set here and stays null until EngineServerID is assigned.
            _u8Login = u8Login;
            mEngineServerName = WorkFlowEngineName;
        }

        /// <summary>
        /// 取得or设置服务器上的数据库服务器名
        /// </summary>
        public string DBServerName
        {
            get
            {
                return mDBServerName;
            }
            set
            {
                mDBServerName = value;
            }
        }

        /// <summary>
        /// 获取或设置工作流引擎名
        /// </summary>
        public string EngineServerName
        {
            get
            {
                return mEngineServerName;
            }
            set
            {
                mEngineServerName = value;
            }
        }
        
        /// <summary>
        /// 获取或设置工作流引擎的id
        /// </summary>
        public string EngineServerID
        {
            get
            {
                return mEngineServerID;
            }
            set
            {
                mEngineServerID = value;
            }
        }
        /// <summary>
        /// 获取或设置引擎上的描述
        /// </summary>
        public string EngineServerDescrption
        {
            get
            {
                return mEngineServerDescrption;
            }
            set
            {
                mEngineServerDescrption = value;
            }
        }

        

        /// <summary>
        /// 远程启动工作流引擎
        /// </summary>
        /// <param name="errMessage">返回的错误信息</param>
        /// <returns>true成功 or false 错误原因在errMessage返回</returns>
        public bool EngineStart(ref string errMessage)
        {
            UFIDA.U8.Workflow.Common.EngineProxy model = (UFIDA.U8.Workflow.Common.EngineProxy)UFIDA.U8.Workflow.Common.EngineProxy.LoginIn(_u8Login, mEngineServerName, ref errMessage);
            // A null proxy means the login failed, and the resource message then replaces any text
            // LoginIn wrote into errMessage.
            if(model == null)
            {
                errMessage = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.enginebroker.00001");//引擎名称不正确！
                return false;
            }
            //先判断是否引擎已启动
            if (model.GetStatus() == UFIDA.U8.Workflow.Common.ServiceStatus.Started)
                return true;

            //如果没有，就启动
            if (model.EngineStart(ref errMessage))
            {
                // The start counts as successful only when the proxy's EngineStart returns true;
                // on false, errMessage holds what the proxy wrote.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 远程获取工作流引擎状态
        /// </summary>
        /// <param name="errMessage">返回的错误信息</param>
        /// <returns>true成功 or false 错误原因在errMessage返回</returns>
        public bool GetEngineStatus(ref string errMessage)
        {
            // Returns true only when the engine reports Started; any other status returns false
            // and leaves errMessage as LoginIn left it.
            UFIDA.U8.Workflow.Common.EngineProxy model = (UFIDA.U8.Workflow.Common.EngineProxy)UFIDA.U8.Workflow.Common.EngineProxy.LoginIn(_u8Login, mEngineServerName, ref errMessage);
            if (model == null)
            {
                errMessage = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.enginebroker.00001");//引擎名称不正确！
                return false;
            }
            //先判断是否引擎已启动
            if (model.GetStatus() == UFIDA.U8.Workflow.Common.ServiceStatus.Started)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 远程关闭工作流引擎
        /// </summary>
        /// <param name="errMessage">返回的错误信息</param>
        /// <returns>true成功 or false 错误原因在errMessage返回</returns>
        public bool EngineStop(ref string errMessage)
        {
            // Unlike EngineStart there is no status check first, so the stop request is always
            // forwarded to the proxy and its result is returned as is.
            UFIDA.U8.Workflow.Common.EngineProxy model = (UFIDA.U8.Workflow.Common.EngineProxy)UFIDA.U8.Workflow.Common.EngineProxy.LoginIn(_u8Login, mEngineServerName, ref errMessage);
            if (model == null)
            {
                errMessage = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.enginebroker.00001");//引擎名称不正确！
                return false;
            }

            //关闭引擎
            return model.EngineStop(ref errMessage);

        }

        /// <summary>
        /// 取得引擎日志管理对像
        /// </summary>
        /// <param name="ConnectionString">连接字符串</param>
        /// <returns>引擎日志管理类</returns>
        public EngineLogBookManager GetLogBookManager(string ConnectionString)
        {
            // Reads the EngineServerName property at call time, so a name assigned after
            // construction is the one the manager gets.
            return new EngineLogBookManager(ConnectionString, EngineServerName);
        }

        /// <summary>
        /// 取得or设置服务器名称
        /// </summary>
        public string MOMServerName
        {
            get
            {
                return mMOMServerName;
            }
            set
            {
                mMOMServerName = value;
            }
        }

        /// <summary>
        /// 同步更新引擎连接的表结构
        /// </summary>
        /// <returns>返回调用结果类</returns>
        public ResultInfo UpdateEngine()
        {
            return null;
        }
    }

}
