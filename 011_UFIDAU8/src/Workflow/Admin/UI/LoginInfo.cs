/*
 * Keeps one process-wide record of the current session: connection strings, server names, account
 * and year, database credentials parsed from the workflow connection string, and the login and
 * context objects. Either setLoginInfo overload fills it, one from a login object and its user
 * data, the other from plain strings. The static getters create an empty instance on demand, so
 * before login they return empty strings or null. ApplyFunctionAuth asks module authorisation for
 * a function ID and records each granted ID, which LogOut later revokes. getCalledContext builds
 * the called context lazily from the stored login object.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI;

using SelsaRo.U8.Framework.Login.UI;
using SelsaRo.U8.Framework.SecurityCommon;
using UFIDA.U8.Workflow.Admin.DataModel;
using System.Data.OleDb;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public partial class LoginInfo
    {
        string _loginId;
        string _appConstring;
        string _wfConstring;
        string _billConstring;
        string _LocalMOMConstring;
        /// <summary>
        /// Database server, user and password, filled by parsing the workflow connection string
        /// with ConStringHelper in both setLoginInfo overloads.
        /// </summary>
        string DBServerName ;
        string DBuserID  ;
        string DBPassword  ;
        string _appServer;

        string _engineHost;

        /// <summary>
        /// The constructor stores a short date here, while the login-object overload overwrites it
        /// with a long time string, so the format depends on which path ran last.
        /// </summary>
        string _loginTime;

        string _MOMServer;

        string _accID;

        string _year;

        /// <summary>
        /// Set by the login-object setLoginInfo and by ApplyFunctionAuth; the string overload
        /// leaves it untouched. getLanguageID, and getCalledContext when it has to build a context,
        /// need one of those two to have run.
        /// </summary>
        SelsaRo.U8.Framework.Login.UI.clsLogin u8Login;

        SelsaRo.U8.Framework.SecurityCommon.ModuleAuth moduleAuth;

        SelsaRo.U8.Framework.LoginContext.ProductContext oLoginContext;

        SelsaRo.U8.Framework.LoginContext.CalledContext cCalledContext;
        /// <summary>
        /// User data from the login object; null until the login-object overload runs, and read
        /// back through UserData.
        /// </summary>
        SelsaRo.U8.Framework.LoginContext.UserData ud;

        /// <summary>
        /// Function IDs passed to ApplyFunctionAuth. LogOut revokes the ones that were granted.
        /// </summary>
        public const string DesignerAuthId = "AS1701";
        public const string AdminAuthId = "AS1702";

        string _datasource;
        public SelsaRo.U8.Framework.SecurityCommon.ModuleAuth ModuleAuth
        {
            get
            {
                return moduleAuth;
            }

            set
            {
                moduleAuth = value;
            }
        }

        public SelsaRo.U8.Framework.LoginContext.ProductContext OLoginContext
        {
            get
            {
                return oLoginContext;
            }

            set
            {
                oLoginContext = value;
            }
        }

        public SelsaRo.U8.Framework.LoginContext.CalledContext CalledContext
        {
            get
            {
                return cCalledContext;
            }

            set
            {
                cCalledContext = value;
            }
        }
        
        /// <summary>
        /// Shared instance; the static members create it on first use, without locking.
        /// </summary>
        private static LoginInfo _instance; 

        public static LoginInfo Instance()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance;
        }

        /// <summary>
        /// Starts every string field empty so the property getters return empty text before login.
        /// _LocalMOMConstring is not set here and stays null until a setLoginInfo overload assigns
        /// it.
        /// </summary>
        protected LoginInfo()
        {

            
            _appServer = "";
            _loginId = "";
            string localMOMConstring="";
            try
            {
                _appConstring = "";
                _billConstring = "";
                _wfConstring = "";
                _MOMServer = "";

                DBServerName = "";
                 DBuserID =   "";
                 DBPassword =  "";

                _datasource = "";
                _askForAuth = false;

            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }

            _engineHost = string.Empty;
            _loginTime = DateTime.Now.Date.ToShortDateString();
            _accID = "";
            _year = "";
        }


        /// <summary>
        /// Fills the instance from a login object. It returns false when the login object gives no
        /// user data, but only after the login object, LoginId and thread culture have already been
        /// set. Otherwise it returns true, even if the sub-login for the called context fails.
        /// </summary>
        public static bool setLoginInfo(SelsaRo.U8.Framework.Login.UI.clsLogin u8LoginObject)
        {
            if (_instance == null)
                _instance = new LoginInfo();
            _instance.u8Login = u8LoginObject;
            

            _instance.ud = u8LoginObject.GetLoginInfo();
            _instance.LoginId = u8LoginObject.GetLoginInfo().EmployeeId;
            System.Console.WriteLine("CurrentUICulture is {0}.", System.Globalization.CultureInfo.CurrentUICulture.Name);
            System.Console.WriteLine("LoginInfo is {0}.", _instance.u8Login.GetLoginInfo().LanguageID);
            // Switches only the current thread's UI culture to the login's language ID; false
            // ignores user overrides of that culture's settings. An unknown ID makes the
            // CultureInfo constructor throw to the caller.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_instance.u8Login.GetLoginInfo().LanguageID, false);
            if (_instance.ud != null)
            {
                string date;

                // The workflow and account strings both come from the main connection string with
                // the provider segment removed, and the application string from the DAC entry of
                // the second connection strings. MOMServer and AppServer get the same AppServer
                // value.
                _instance.WFConString = GetSQLConnctionStr( _instance.ud.ConnString);
                _instance.MOMServer = _instance.ud.AppServer;
                _instance.LoginTime = System.DateTime.Now.ToLongTimeString();
                _instance.AppServer = _instance.ud.AppServer;
                // UserId replaces the EmployeeId stored above.
                _instance.LoginId = _instance.ud.UserId;
                _instance.AppConString = GetSQLConnctionStr(_instance.ud.SecondConnString["DAC"] as String);

                _instance.AccountConstring = GetSQLConnctionStr(_instance.ud.ConnString);
                _instance._accID = _instance.ud.AccID;
                _instance._year = _instance.ud.iYear;

                ConStringHelper csHelper = new ConStringHelper();
                 csHelper.Parse(_instance.WFConString);
                 _instance.DBServerName =csHelper .DataSource ;
                 _instance.DBuserID =csHelper .UID ;
                 _instance.DBPassword = csHelper.PassWord;
                 // LocalMOMConstring is the workflow string itself.
                 _instance.LocalMOMConstring = _instance.WFConString;
                 
                // Keeps the text before the first '@', so 'srv@x' gives 'srv'. A name without '@',
                // or one starting with it (index 0), is stored whole.
                if (u8LoginObject.dataSource.IndexOf("@") > 0)
                {
                    _instance.DataSource = u8LoginObject.dataSource.Substring(0, u8LoginObject.dataSource.IndexOf("@"));
                }
                else
                {
                    _instance.DataSource = u8LoginObject.dataSource;
                }
            }

            else
            {
            //登录无权限，返回
                return false;
            }


            try
            {

                if (_instance.OLoginContext == null)
                {
                    _instance.OLoginContext = new SelsaRo.U8.Framework.LoginContext.ProductContext();
                }
                // The context from the AS sub-login replaces any existing one. A failure here only
                // reaches debug output; the method still returns true, and CalledContext may stay
                // null until getCalledContext retries.
                _instance.OLoginContext = u8LoginObject.SubLogin("AS");
                _instance.CalledContext = _instance.OLoginContext.calledContext;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }

            return true;

        }

        /// <summary>
        /// Expects the instance to exist. When a function ID was granted, each recorded ID is
        /// revoked and the list is cleared, so a second call revokes nothing.
        /// </summary>
        public static void LogOut()
        {
            if (_instance.AskForAuth)
            {
                foreach (string grantedId in _instance._grantedAuthIds)
                    RevokeFunctionAuth(grantedId, _instance.u8Login);
                _instance._grantedAuthIds.Clear();
            }
            try
            {
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the cached called context and builds it through an AS sub-login on the stored
        /// login object when it is missing. Once it is cached, later calls do not touch the login
        /// object. With no login object stored, building it throws NullReferenceException.
        /// </summary>
        public static SelsaRo.U8.Framework.LoginContext.CalledContext getCalledContext()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            if (_instance.OLoginContext == null)
            {
                _instance.OLoginContext = new SelsaRo.U8.Framework.LoginContext.ProductContext();
                _instance.OLoginContext = _instance.u8Login.SubLogin("AS");
            }
            if (_instance.CalledContext == null)
            {
                _instance.OLoginContext = _instance.u8Login.SubLogin("AS");
                _instance.CalledContext = _instance.OLoginContext.calledContext;

            }
            return _instance.CalledContext;
        }

        /// <summary>
        /// Becomes true after the first granted function ID and tells LogOut to revoke. No code in
        /// this class sets it back to false.
        /// </summary>
        private bool _askForAuth = false;

        /// <summary>
        /// Distinct IDs granted in this session, in grant order.
        /// </summary>
        private List<string> _grantedAuthIds = new List<string>();

        public bool AskForAuth
        {
            get
            {
                if (_instance == null)
                    _instance = new LoginInfo();
                if (!object.ReferenceEquals(_askForAuth, null))
                {
                    return _askForAuth;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (_instance == null)
                    _instance = new LoginInfo();
                _askForAuth = value;
            }
        }


        /// <summary>
        /// Stores the login object, opens an AS sub-login and asks ModuleAuth.TaskExec about
        /// authId. If SubLogin returns no context, ErrStr gets the login's error description and
        /// false is returned; on every other path ErrStr is left as passed. An exception is logged
        /// and RET is returned as it stood, so an exception after a granted TaskExec still yields
        /// true.
        /// </summary>
        public static bool ApplyFunctionAuth(string authId, SelsaRo.U8.Framework.Login.UI.clsLogin u8login, ref string ErrStr)
        {
            bool RET = false;
            try
            {
                if (_instance == null)
                    _instance = new LoginInfo();

                _instance.u8Login = u8login;

                if (_instance.OLoginContext == null)
                {
                    _instance.OLoginContext = new SelsaRo.U8.Framework.LoginContext.ProductContext();
                }
                _instance.OLoginContext = u8login.SubLogin("AS");

                if (_instance.OLoginContext == null)
                {
                    ErrStr = u8login.ErrDescript;
                    return RET;
                }

                _instance.ModuleAuth = new SelsaRo.U8.Framework.SecurityCommon.ModuleAuth(_instance.OLoginContext.calledContext);

                if (_instance.ModuleAuth != null)
                {
                    RET = _instance.ModuleAuth.TaskExec(authId, 1);
                }

                // On success the ID is recorded once and only the sub-login is closed, keeping the
                // main login open. On refusal the ID is revoked and the login object is shut down
                // as well.
                if (RET)
                {
                    LoginInfo._instance.AskForAuth = true;
                    if (!_instance._grantedAuthIds.Contains(authId))
                        _instance._grantedAuthIds.Add(authId);
                    u8login.SubLogout("AS");
                }
                else
                {
                    RevokeFunctionAuth(authId, u8login);
                    u8login.SubLogout("AS");
                    u8login.ShutDown();
                }
            }
            catch (Exception exp)
            {
                FlowAdminException.LogException(exp);
            }
            return RET;
        }

        public static bool ApplyAdminAuth(SelsaRo.U8.Framework.Login.UI.clsLogin u8login,ref string ErrStr)
        {
            string authId = AdminAuthId;
            return ApplyFunctionAuth(authId, u8login,ref ErrStr);
        }

        public static bool ApplyDesignAuth(SelsaRo.U8.Framework.Login.UI.clsLogin u8login, ref string ErrStr)
        {
            string authId = DesignerAuthId;
            return ApplyFunctionAuth(authId, u8login, ref ErrStr);
        }

        /// <summary>
        /// Only reads the admin flag of the login info: no sub-login is opened, and nothing is
        /// recorded for LogOut to revoke.
        /// </summary>
        public static bool ApplyDataManagerAuth(SelsaRo.U8.Framework.Login.UI.clsLogin u8login)
        {
            return u8login.GetLoginInfo().IsAdmin;
        }

        /// <summary>
        /// Fills the instance from plain values. Unlike the login-object overload it sets
        /// EngineHost, and it leaves the login object, user data, DataSource, contexts and thread
        /// culture as they were.
        /// </summary>
        public static void setLoginInfo(string appServer,
            string loginid, 
            string appConstring, 
            string wfConstring, 
            string accountConstring, 
            string engineHost, 
            string loginTime, 
            string momServer, 
            string accid,
            string year )
        {
            if (_instance == null)
                _instance = new LoginInfo();

            _instance.AppServer = appServer;
            _instance.LoginId = loginid;
            _instance.AppConString = appConstring;
            _instance.WFConString = wfConstring;
            _instance.AccountConstring = accountConstring;
            _instance.EngineHost = engineHost;
            _instance.LoginTime = loginTime;
            _instance.MOMServer = momServer;
            _instance._accID = accid;
            _instance._year = year;

            ConStringHelper csHelper = new ConStringHelper();
            csHelper.Parse(wfConstring);
            _instance.DBServerName = csHelper.DataSource;
            _instance.DBuserID = csHelper.UID;
            _instance.DBPassword = csHelper.PassWord;
            _instance.LocalMOMConstring = wfConstring;
        }



        /// <summary>
        /// Null is read back as empty text; most string properties below follow the same pattern.
        /// </summary>
        public string DataSource
        {
            get
            {
                if (!object.ReferenceEquals(_datasource, null))
                {
                    return _datasource;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _datasource = value;
            }
        }

        /// <summary>
        /// Unlike the other getters, this one writes the empty string back into the field when it
        /// finds null.
        /// </summary>
        public string AppServer
        {
            get
            {
                if (object.ReferenceEquals(_appServer, null))
                {
                    _appServer = string.Empty;
                }

                return _appServer;
            }
            set
            {
                _appServer = value;
            }
        }
        public string LoginId
        {
            get
            {
                if (!object.ReferenceEquals(_loginId, null))
                {
                    return _loginId;
                }
                else
                {
                    return string.Empty;
                }

            }
            set
            {
                _loginId = value;
            }
        }

        public string LocalMOMConstring
        {
            get
            {
                if (!object.ReferenceEquals(_loginId, null))
                {
                    return _LocalMOMConstring;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _LocalMOMConstring = value;
            }
        }

        /// <summary>
        /// Reads the field directly, so it returns null until a setLoginInfo overload has run.
        /// </summary>
        public static string getLocalMOMConstring()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance._LocalMOMConstring;
        }

        /// <summary>
        /// 语言ID
        /// </summary>
        /// <returns></returns>
        public static string getLanguageID()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            // Reads the language from the login object on each call rather than from a stored
            // copy.
            return _instance.u8Login.GetLoginInfo().LanguageID;
        }

        /// <summary>
        /// Reads the field, bypassing the property's null handling.
        /// </summary>
        public static string getAppServer()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance._appServer;
        }
        public static string getAppConstring()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.AppConString;
        }
        /// <summary>
        /// Passes the provider-less application string to FlowModel.GetOLEConnctionStr;
        /// getWFOleConString does the same with the workflow string.
        /// </summary>
        public static string getAppOleConString()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return Contraller.FlowModel.GetOLEConnctionStr(_instance.AppConString);
        }

        public static string getAccountConstring()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.AccountConstring;
        }
        public static string getWFConString()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.WFConString;
        }


        public static SelsaRo.U8.Framework.Login.UI.clsLogin getU8Login()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.u8Login;
        }

        public static string getWFOleConString()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return Contraller.FlowModel.GetOLEConnctionStr(_instance.WFConString);
        }

        public static string getDBServerName()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.DBServerName;
        }

        public static string getDBuserID()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.DBuserID;
        }
        public static string getDBPassword()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.DBPassword;
        }
        
        public static string getMOMServer()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance._MOMServer;
        }

        public static void setMOMServer(string MomName)
        {
            if (_instance == null)
                _instance = new LoginInfo();
            _instance.MOMServer = MomName;
        }

        public static string getAccID()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance._accID;
        }

        public static string getYear()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance._year;
        }

        public static string getDataSource()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.DataSource ;
        }

        public static string getLoginTime()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.LoginTime;
        }

        public static string getLoginId()
        {
            if (_instance == null)
                _instance = new LoginInfo();
            return _instance.LoginId;
        }



        /// <summary>
        /// Backed by the _billConstring field; the login-object overload gives it the same value as
        /// WFConString.
        /// </summary>
        public string AccountConstring
        {
            get
            {
                if (!object.ReferenceEquals(_billConstring, null))
                {
                    return _billConstring;
                }
                else
                {
                    return string.Empty;
                }


            }
            set
            {
                _billConstring = value;
            }
        }

        public string AppConString
        {
            get
            {
                if (!object.ReferenceEquals(_appConstring, null))
                {
                    return _appConstring;
                }
                else
                {
                    return string.Empty;
                }


            }
            set
            {
                _appConstring = value;
            }
        }

        /// <summary>
        /// Reads the shared instance's user data, which is null until the login-object overload has
        /// run.
        /// </summary>
        public SelsaRo.U8.Framework.LoginContext.UserData UserData
        {
            get
            {
                return _instance.ud;
            }
        }

        public string WFConString
        {
            get
            {
                if (!object.ReferenceEquals(_wfConstring, null))
                {
                    return _wfConstring;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _wfConstring = value;
            }
        }

        public string EngineHost
        {
            get
            {
                if (!object.ReferenceEquals(_engineHost, null))
                {
                    return _engineHost;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _engineHost = value;
            }
        }
        public string LoginTime
        {
            get
            {
                if (!object.ReferenceEquals(_loginTime, null))
                {
                    return _loginTime;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _loginTime = value;
            }
        }

        public string MOMServer
        {
            get
            {
                if (!object.ReferenceEquals(_MOMServer, null))
                {
                    return _MOMServer;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _MOMServer = value;
            }
        }

        public string AccID
        {
            get
            {
                if (!object.ReferenceEquals(_MOMServer, null))
                {
                    return _accID;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _accID = value;
            }
        }
        public string Year
        {
            get
            {
                if (!object.ReferenceEquals(_MOMServer, null))
                {
                    return _year;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                _year = value;
            }
        }
        
        /// <summary>
        /// The login-object overload uses this to turn the OLE DB strings from user data into
        /// provider-less strings.
        /// </summary>
        private static string GetSQLConnctionStr( String OleDBConnectionString )
        {
            string result = OleDBConnectionString;
            // IndexOf ignores case, so PROVIDER is found in any case. The segment from
            // PROVIDER through the next ';' is removed, so "PROVIDER=SQLOLEDB;Data Source=s;"
            // becomes "Data Source=s;". Replace drops every copy of that segment. With no ';'
            // after it, everything from PROVIDER on is cut off.
            int i = result.IndexOf("PROVIDER", StringComparison.OrdinalIgnoreCase);
            // Without a provider keyword, the input comes back unchanged.
            if (i < 0)
                return OleDBConnectionString;
            else
            {
                int j = result.IndexOf(";", i + 1);
                if (j < 0)
                    return OleDBConnectionString.Substring(0, i);
                else
                    return OleDBConnectionString.Replace(OleDBConnectionString.Substring(i, j - i + 1), "");
            }
        }
    }
}
