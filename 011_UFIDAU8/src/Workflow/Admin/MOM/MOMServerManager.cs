/*
 * Manages which message integration platform the workflow engine uses. It reads and writes the
 * default platform name through a WorkflowDBServerProxy that logs in to the workflow database, and
 * it creates MOMBroker objects for a given name or for the default. Registering runs the broker's
 * catalog registration and then records that platform as the default. Writing off clears the
 * default first and restores it if the broker reports failure. Each read or write of the default
 * logs in again.
 */
using System;
using SelsaRo.AIF.MOM.MOMIntegrationPortal;
using SelsaRo.AIF.MOM.MOMIntegrationPortal.API;

using System.Data.SqlClient;
using UFIDA.U8.Workflow.Common;

namespace UFIDA.U8.WorkFlow.Admin.MOM
{
    /// <summary>
    /// 工作流引擎的MOM服务器管理类
    /// </summary>
    public class MOMServerManager
    {
        /// <summary>
        /// Workflow database connection string, used both for the proxy login and as the catalog
        /// connection passed to brokers.
        /// </summary>
        private string mWorkflowDBCS = "";

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="WorkflowDBConnectionString">工作流数据库的连接</param>
        public MOMServerManager(string WorkflowDBConnectionString)
        {
            string errMsg = "";
            mWorkflowDBCS = WorkflowDBConnectionString;
        }


        /// <summary>
        ///  取默认的消息交互平台名
        /// </summary>
        public string GetDefaultMOMServerName()
        {
            string errMsg = "";
            // A failed login (null proxy) yields "", which callers cannot tell apart from an unset
            // default.
            WorkflowDBServerProxy proxy = (WorkflowDBServerProxy)WorkflowDBServerProxy.Login(mWorkflowDBCS, ref errMsg);
            if (proxy == null)
            {
                return "";
            }

            return proxy.GetDefaultMOMServerName(ref errMsg);
        }

        /// <summary>
        ///  设置默认的消息交互平台名
        /// </summary>
        public bool SetDefaultMOMServerName(string MOMServerName)
        {
            string errMsg = "";
            WorkflowDBServerProxy proxy = (WorkflowDBServerProxy)WorkflowDBServerProxy.Login(mWorkflowDBCS, ref errMsg);
            if (proxy == null)
            {
                return false;
            }
            return proxy.SetDefaultMOMServerName(MOMServerName);
        }


        /// <summary>
        /// 根据设定的默认数据交互平台名获取当前的数据交互平台操作对象
        /// </summary>
        public MOMBroker GetCurrentMOMServerBroker()
        {

            // With no default, or a failed login, this still returns a broker with an empty name;
            // that broker's write-off then does nothing.
            // 建立一个数据交互平台对象
            return new MOMBroker(GetDefaultMOMServerName());
        }


        /// <summary>
        /// 传入一个数据交互平台名，返回一个数据交互平台对象
        /// </summary>
        public MOMBroker GetMOMServerBroker(string Name, out ResultInfo Result)
        {
            // No lookup or check happens here: Result is set to true, and any name, including an
            // empty one, gives a broker.
            Result = new ResultInfo();
            Result.Result = true;
            return new MOMBroker(Name);
        }


        /// <summary>
        /// 向数据交互平台注册工作流引擎
        /// </summary>
        /// <param name="MOMServerName"></param>
        /// <returns></returns>
        public ResultInfo RegisterMOMServer(string MOMServerName, string EngineName)
        {
            ResultInfo result = new ResultInfo();
            result.Result = true;

            // The out argument replaces the result created above.
            MOMBroker mMomBroker = GetMOMServerBroker(MOMServerName, out result);
            if (!result.Result)
            {
                return result;
            }

            // If registration fails, the default name is left as it was.
            result = mMomBroker.RegWorkflowInfoInMOM(mWorkflowDBCS, EngineName);
            if (!result.Result)
                return result;

            // 上面成功后，设置默认的数据交互平台
            try
            {
                // The bool returned by SetDefaultMOMServerName does not change the result; only an
                // exception marks it failed, and by then the catalog registration has already
                // succeeded.
                this.SetDefaultMOMServerName(MOMServerName);
            }
            catch (Exception e)
            {
                result.Result = false;
                result.Message = e.Message;
            }
            return result;

        }

        /// <summary>
        /// 在默认的数据交互平台上注销工作流引擎，表示工作流引擎被特定的MOM Server注册
        /// </summary>
        public ResultInfo WriteOffCurrentMOMServer()
        {
            ResultInfo result = new ResultInfo();
            // The broker is built from the default name before the default is cleared below, so it
            // targets the old platform.
            MOMBroker mBroker = this.GetCurrentMOMServerBroker();
            result.Result = true;
            try
            {
                string oldMOMServerName = this.GetDefaultMOMServerName();
                // The default is cleared before the catalog write-off, and the old name is written
                // back only when the broker returns a failed result.
                this.SetDefaultMOMServerName("");
                if (mBroker != null)
                {
                    result = mBroker.WriteoffWorkflowInfo(mWorkflowDBCS);
                    if (!result.Result)
                    {
                        this.SetDefaultMOMServerName(oldMOMServerName);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception raised after the clear leaves the default empty, because the
                // restore runs only on a returned failure.
                result.Result = false;
                result.Message = e.Message;
            }

            return result;
        }

    }
}
