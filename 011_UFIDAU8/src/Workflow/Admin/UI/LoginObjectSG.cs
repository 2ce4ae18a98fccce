/*
 * Keeps one shared login session for the workflow admin UI. GetLoginObjectSG lazily creates the
 * single instance. The parameterless Login runs the interactive login, sets the thread's UI
 * culture, checks admin rights and then passes the resulting clsLogin to the other overload. That
 * overload reads the user data, strips the provider part from the connection strings, stores the
 * accounting connection string, logs into the workflow database proxy and asks it for the MOM and
 * engine server names. The u8LoginObject and LoginUserData properties return null until a Login
 * call has assigned their fields.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Globalization;
using System.Threading;
using UFIDA.U8.WorkFlow.Admin;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;
using peldavik.U8.SendMail.ProcessResourceManager;
using SelsaRo.U8.Framework.Login.UI;
using SelsaRo.U8.Framework.LoginContext;
using UFIDA.U8.Workflow.Common;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// 登录对象
    /// </summary>
    public class LoginObjectSG
    {
        private static LoginObjectSG _GetLoginObjectSG = null;

        private clsLogin u8Login;
        private UserData ud;

        private LoginObjectSG()
        {
        }

        #region
        /// <summary>
        /// 去掉连接串中的PROVIDER部分
        /// </summary>
        /// <param name="OleDBConnectionString"></param>
        /// <returns></returns>
        private string GetSQLConnctionStr(string OleDBConnectionString)
        {
            // Example: "Provider=SQLOLEDB;Data Source=x;" has the key at 0 and the next ';' at 17,
            // so the 18 characters up to and including that ';' are removed, leaving "Data
            // Source=x;". Replace drops every copy of that exact text, not only the first.
            string sConnStr = OleDBConnectionString;
            // The first "PROVIDER" key is found in any case.
            int idx = sConnStr.IndexOf("PROVIDER", StringComparison.OrdinalIgnoreCase);
            if (idx < 0)
                return OleDBConnectionString;
            else
            {
                int idx2 = sConnStr.IndexOf(";", idx + 1);
                // With no ';' after the key, everything from the key to the end is cut off.
                if (idx2 < 0)
                    return OleDBConnectionString.Substring(0, idx);
                else
                    return OleDBConnectionString.Replace(OleDBConnectionString.Substring(idx, idx2 - idx + 1), "");
            }
        }
        #endregion

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="u8LoginObject"></param>
        /// <param name="ErrMes"></param>
        /// <param name="Retry"></param>
        /// <returns></returns>
        public bool Login(clsLogin u8LoginObject, ref string ErrMes, ref bool Retry)
        {
            string remoteConnstring;
            string AppServerName;
            string UserName;
            string authStr;
            string operDate;

            string DACConstring;
            string accountingConstring;

            u8Login = u8LoginObject;
            ud = u8LoginObject.GetLoginInfo();

            // A null user data means the login object failed, so its own error text becomes the
            // message.
            if (ud != null)
            {
                ErrMes = "";

                AppServerName = ud.AppServer;
                UserName = ud.UserId;
                operDate = ud.operDate;

                //用于记日志的DAC链接
                DACConstring = GetSQLConnctionStr(ud.SecondConnString["DAC"] as string);

                //用于WorkflowDBServerProxy的链接
                accountingConstring = GetSQLConnctionStr(ud.ConnString);

                //用于WorkflowDBServerProxy登录的链接
                remoteConnstring = GetSQLConnctionStr(ud.ConnString);

                // The accounting connection string is stored before the proxy login, so it stays
                // set even when a later step returns false.
                LoginInfo.setAppConstring(accountingConstring);

                WorkflowDBServerProxy proxy = WorkflowDBServerProxy.Login(remoteConnstring, ref ErrMes);
                if (proxy == null)
                {
                    return false;
                }
                string DefMOMServerName = proxy.GetDefaultMOMServerName(ref ErrMes);
                // Each proxy query reports failure only through ErrMes, so any non-empty text
                // stops the login.
                if (ErrMes != "")
                    return false;
                string DefEngineServerName = proxy.GetEngineServerName(ref ErrMes);
                if (ErrMes != "")
                    return false;

                // The overall result comes from LoginInfo.setLoginInfo once every server query has
                // passed.
                return LoginInfo.setLoginInfo(u8LoginObject);
            }
            else
            {
                ErrMes = u8Login.ErrDescript;
                return false;
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="ErrMes"></param>
        /// <param name="Retry"></param>
        /// <returns></returns>

        public bool Login(ref string ErrMes, ref bool Retry)
        {
            // This overload never asks for a retry.
            Retry = false;
            u8Login = new clsLogin();
            ProductContext m = new ProductContext();

            try
            {
                if (u8Login.login("AS"))
                {
                    //设置语言环境
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(u8Login.GetLoginInfo().LanguageID, false);

                    if (LoginInfo.ApplyAdminAuth(u8Login, ref ErrMes))
                    {
                        // The culture is already set and admin rights are granted, so the
                        // remaining work runs in the overload that takes the login object.
                        return Login(u8Login, ref ErrMes, ref Retry);
                    }
                    else
					{
						//处理ApplyAdminAuth返回错误信息为空的情况
                        if (ErrMes == "")
                        {
                            // When the rights check fails without a message, the login is shut
                            // down and a resource message is supplied so the caller never gets an
                            // empty error.
                            u8Login.ShutDown();
                            ErrMes = ProcessResourceManager.GetString("U8.WF.Admin.ApplyFunctionAuth.SecurityError");
                        }
                        return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public clsLogin u8LoginObject
        {
            get
            {
                return u8Login;
            }
        }

        public UserData LoginUserData
        {
            get
            {
                return ud;
            }
        }

        public static LoginObjectSG GetLoginObjectSG()
        {
            // The instance is built on first request and reused afterwards.
            if (_GetLoginObjectSG == null)
                _GetLoginObjectSG = new LoginObjectSG();

            return _GetLoginObjectSG;
        }
    }
}
