/*
 * CreditIdentity is a facade over LoginService: each public instance method gets one lazily
 * created LoginService from CallLoginBO and forwards its arguments, returning whatever that
 * service returns. Methods that take a language ID first set the thread culture from it, so the
 * service runs under that language. BFDispatch is the name-based entry point. It lowercases a
 * method name, picks the matching LoginService method, and passes userInfo and a CommonParameters
 * value by reference, so results travel back through paras. GetDomains is static and calls
 * LoginService statically, so it never creates the shared instance.
 */
using System;
using System.Collections.Generic;
using SelsaRo.U8.Framework.LoginContext;
using System.Runtime.InteropServices;
using System.Collections;
using selsaro.VariousTech.securityAndCreditIdentity;
using log4net;
using SelsaRo.U8.Framework.ServiceMarkable;
using SelsaRo.U8.Framework.CryptographyService.BF;

namespace SelsaRo.U8.Framework.Login.BO
{
    /// <summary>
    /// The fixed Guid attribute from System.Runtime.InteropServices gives the class a stable
    /// identity when it is exposed through COM interop.
    /// </summary>
    [ServiceVisible(true)]
    [Guid("0846b301-54c5-42c5-936c-4757c71b81a5")]
    public class CreditIdentity
    {
        /// <summary>
        /// This logger is written to at one place only: when Authenticate fails for the demo user
        /// inside BFDispatch.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CreditIdentity));
        /// <summary>
        /// This field stays null until the first call to CallLoginBO. After that, every forwarding
        /// method and BFDispatch on this object reuse the same LoginService.
        /// </summary>
        private LoginService InterLoginBO;
        public CreditIdentity() { }

        /// <summary>
        /// 获取登录的域
        /// </summary>
        public static System.Collections.SortedList GetDomains(AuthenticationMode authenMode)
        {
            // The call is static, so it needs no LoginService instance and leaves InterLoginBO
            // untouched.
            return LoginService.GetDomains(authenMode);
        }

        public System.Collections.SortedList GetAppserver()
        {
            return CallLoginBO().GetAppserver();
        }

        public List<object> GetDataSource()
        {
            return CallLoginBO().GetDataSource();
        }

        public string GetDefaultConnstring(string LanguageID)
        {
            // The culture is set on the current thread before forwarding, so any
            // language-dependent work in LoginService follows LanguageID rather than the thread's
            // previous culture.
            U8CultureInfoX.SetThreadCulture(LanguageID);
            return CallLoginBO().GetDefaultConnstring(LanguageID);
        }

        public string GetDataSourceConnstring(string DataSourceName, string LanguageID)
        {
            // This uses the same culture step as GetDefaultConnstring, applied before the named
            // data source's connection string is looked up.
            U8CultureInfoX.SetThreadCulture(LanguageID);
            return CallLoginBO().GetDataSourceConnstring(DataSourceName, LanguageID);
        }

        public List<object> GetDataSource(bool IsGetAccInfos)
        {
            return CallLoginBO().GetDataSource(IsGetAccInfos);
        }

        public List<object> GetDataSource(bool IsGetAccInfos, string UserId)
        {
            return CallLoginBO().GetDataSource(IsGetAccInfos, UserId);
        }

        public UserData GetConfigFromMem(String userToken)
        {
            // The user token is passed through unchanged, and the UserData object comes straight
            // from LoginService.
            return CallLoginBO().GetConfigFromMem( userToken);
        }

        public bool IsDemoToSubSystem(string userToken, string SubID)
        {
            return CallLoginBO().IsDemoToSubSystem(userToken, SubID);
        }

        /// <summary>
        /// 子系统授权中增加的方法，通过登陆站点上下文，获取子系统的连接字符串
        /// </summary>
        /// <param name="SubID">子系统ID</param>
        public string getAppConnstring(string userToken, string SubID)
        {
            // This forwards the token and subsystem ID. The connection string is resolved entirely
            // inside LoginService.
            return CallLoginBO().getAppConnstring( userToken, SubID);
        }

        /// <summary>
        /// 获取某个子系统下所有授权或者全部授权
        /// </summary>
        /// <param name="AuthId">某模块授权id 或'root'</param>
        /// <param name="IsAdmin">是否为管理员</param>
        /// <param name="SubId">子系统ID</param>
        public string GetEndSubAuthsWithAuthID(string userToken, string AuthId, bool IsAdmin, string SubId)
        {
            // AuthId can be a module authorization ID or 'root', per the parameter notes. IsAdmin
            // and SubId are forwarded as-is, and the result string is returned unchanged.
            return CallLoginBO().GetEndSubAuthsWithAuthID(userToken, AuthId, IsAdmin, SubId);
        }

        public void SubLogout(string TaskId, string AppServer, 
            string WorkStationSerial, string SubId, string uuid)
        {
            // This overload takes separate strings. BFDispatch's "sublogout" case instead reaches
            // a different LoginService overload that takes userInfo and paras.
            CallLoginBO().SubLogout( TaskId, AppServer, WorkStationSerial, 
                SubId, uuid);
        }

        private LoginService CallLoginBO()
        {
            // CompareExchange stores the new LoginService only if the field is still null. When
            // two threads race on the first call, one instance is kept and the other is discarded,
            // and both then read the stored one below.
            if (InterLoginBO == null) System.Threading.Interlocked.CompareExchange(
               ref InterLoginBO, new LoginService(), null);
            return InterLoginBO;
        }

        /// <summary>
        /// 身份中心方法集中派发
        /// </summary>
        public void BFDispatch(string MethodName, UserData userInfo, ref CommonParameters paras)
        {
            // Culture is set only when userInfo is supplied. With a null userInfo, the thread
            // keeps whatever culture it already had.
            if (userInfo != null)
                U8CultureInfoX.SetThreadCulture(userInfo.LanguageID);
            // One LoginService is fetched up front, and whichever case matches calls it.
            LoginService bo = CallLoginBO();
            //调用时默认的都不区分大小写所以改造成小写判断
            switch (MethodName.ToLower())
            {
                // Names are matched after lowercasing, so "Authenticate", "AUTHENTICATE" and
                // "authenticate" all reach this case.
                case "authenticate":
                    try
                    {
                        bo.Authenticate(userInfo, ref paras);
                    }
                    catch (Exception e)
                    {
                        // The user ID is compared ordinally and ignoring case, so "Demo" and
                        // "DEMO" both count. Only those failures are logged at debug level.
                        if (StringComparer.OrdinalIgnoreCase.Equals(userInfo.UserId, "demo"))
                        {
                            log.Debug(e.Message, e); //记录日志, 对服务端应用不影响
                        }
                        // The exception is rethrown whether or not it was logged, so the caller
                        // always sees an Authenticate failure.
                        throw e;
                    }
                    break;
                case "subauthenticate":
                    bo.SubAuthenticate(userInfo, ref paras);
                    break;
                case "modifyuserpassword":
                    bo.ModifyUserPassword(userInfo, ref paras);
                    break;
                case "getdatasource":
                    bo.GetDataSource(userInfo, ref paras);
                    break;
                case "getsecuritypolicy":
                    bo.GetSecurityPolicy(userInfo, ref paras);
                    break;
                case "extractsymmetrickey":
                    bo.extractSymmetricKey(userInfo, ref paras);
                    break;
                // "createkey" is accepted as a name but does nothing, so paras comes back exactly
                // as it went in.
                case "createkey":
                    break;
                case "deletesymmprovider":
                    bo.DeleteSymmProvider(userInfo, ref paras);
                    break;
                case "getsymmprovider":
                    bo.GetSymmProvider(userInfo, ref paras);
                    break;
                case "getfileserverinfo":
                    bo.GetFileServerInfo(userInfo, ref paras);
                    break;
                case "connectingrightserver":
                    bo.ConnectingRightServer(userInfo, ref paras);
                    break;
                case "getconfigfrommem":
                    bo.GetConfigFromMem(userInfo, ref paras);
                    break;
                case "clearservercache":
                    bo.ClearServerCache(userInfo, ref paras);
                    break;
                case "connectingappserver":
                    bo.ConnectingAppServer(userInfo, ref paras);
                    break;
                case "validatesigneddata":
                    bo.ValidateSignedData(userInfo, ref paras);
                    break;
                case "kickoutworkstation":
                    bo.KickOutWorkStation(userInfo, ref paras);
                    break;
                case "getkeymanagestate":
                    bo.GetKeymanageState(userInfo, ref paras);
                    break;
                case "sublogout":
                    bo.SubLogout(userInfo, ref paras);
                    break;
                case "isindemoperiod":
                    bo.IsInDemoPeriod(userInfo, ref paras);
                    break;
                case "taskexec":
                    bo.TaskExec(userInfo, ref paras);
                    break;
                case "getaddomain":
                    bo.GetADDomain(userInfo, ref paras);
                    break;
                case "serverversion":
                    bo.ServerVersion(userInfo, ref paras);
                    break;
                case "validateuserpassword":
                    bo.ValidateUserPassword(userInfo, ref paras);
                    break;
                case "getrightdoginfo":
                    bo.GetRightDogInfo(userInfo, ref paras);
                    break;
                case "getserverexinfo":
                    bo.GetServerExInfo(userInfo, ref paras);
                    break;
                case "setrightdoginfo":
                    bo.SetRightDogInfo(userInfo, ref paras);
                    break;
                case "getactivatecode":
                    bo.GetActivateCode(userInfo, ref paras);
                    break;
                case "getcomputerid":
                    bo.GetComputerID(userInfo, ref paras);
                    break;
                case "transfercall":
                    bo.TransferCall(userInfo, ref paras);
                    break;
                case "logoutrightdoginfo":
                    bo.LogoutRightDogInfo(userInfo, ref paras);
                    break;
                case "ufbankcasign":
                    bo.UFBankCASign(userInfo, ref paras);
                    break;
                case "getalllicenses":
                    bo.GetAllLicenses(userInfo, ref paras);
                    break;
                case "commandrightdog":
                    bo.CommandRightDog(userInfo, ref paras);
                    break;
                case "getqrcode":
                    bo.getQrcode(userInfo, ref paras);
                    break;
                case "gettokenbyuuid":
                    bo.getTokenByUuid(userInfo, ref paras);
                    break;
                case "settokenbyuuid":
                    bo.setTokenByUuid(userInfo, ref paras);
                    break;
                case "setspsservicedate":
                    bo.SetSPSServiceDate(userInfo, ref paras);
                    break;
                // Any name not listed falls through here without calling LoginService or throwing,
                // and paras is left unchanged.
                default:
                    break;
            }
        }

        public string GetAuditorFromMem(string userToken)
        {
            // The token is forwarded, and LoginService's string result is returned with no culture
            // change first.
            return CallLoginBO().GetAuditorFromMem(userToken);
        }
    }
}
