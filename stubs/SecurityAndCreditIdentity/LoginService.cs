// Stand-in for the sign-in service (LoginService and its parameter and head types in
// selsaro.VariousTech.securityAndCreditIdentity, AuthenticationMode in SelsaRo.U8.Framework.CryptographyService.BF),
// which is not available here and is not rebuilt. A plain settings-driven stand-in (LoginSettings of the sign-in
// stand-in): users and passwords (Password.<user>), data sources (DataSources: comma list of names;
// DataSourceConnString.<name>: SqlClient connection string), app servers (AppServers), domains (Domains),
// SessionTimeout (seconds, 1200 when unset) and ServerVersion. Sessions are kept in memory, by token and uuid, and
// time out unless the heartbeat refreshes them. Licence, dongle, activation and demo answers always refuse; keys are
// never made; calls it does not serve throw NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using SelsaRo.U8.Framework.LoginContext;
using SelsaRo.U8.Framework.Login.UI;

namespace SelsaRo.U8.Framework.CryptographyService.BF
{
    public enum AuthenticationMode { Password = 0, Domain = 1 }
}

namespace selsaro.VariousTech.securityAndCreditIdentity
{
    using SelsaRo.U8.Framework.CryptographyService.BF;

    /// <summary>Parameters handed to and back from a dispatched call.</summary>
    [Serializable]
    public class CommonParameters
    {
        public string Para1;
        public bool Para2;
        public object Para3;
    }

    [Serializable]
    public class UserInfoHead
    {
        public int UserType;
    }

    /// <summary>What the account checks keep about one account and year.</summary>
    [Serializable]
    public class AccountInfoHead
    {
        public string CompanyVer;
        public bool IsUpgradedDB;
        public string LangDefine;
        public string PreVersion;
        public string SPS;
        public string SysUpgradeDate;
    }

    /// <summary>A client's request for the dongle and web checks; two are equal when their workstation is.</summary>
    public class ClientRequestHead
    {
        public ClientRequestHead(string rightServer, string workStationSerial, string dbServer)
        {
            RightServer = rightServer; WorkStationSerial = workStationSerial; DBServer = dbServer;
        }

        public ClientRequestHead(string workStationSerial, int connectState)
        {
            WorkStationSerial = workStationSerial; ConnectState = connectState;
        }

        public string RightServer { get; private set; }
        public string WorkStationSerial { get; private set; }
        public string DBServer { get; private set; }
        public int ConnectState { get; private set; }

        public override bool Equals(object obj)
        {
            var o = obj as ClientRequestHead;
            return o != null && o.WorkStationSerial == WorkStationSerial;
        }

        public override int GetHashCode() { return (WorkStationSerial ?? "").GetHashCode(); }
    }

    /// <summary>The sessions' timestamps, refreshed by the clients' heartbeat.</summary>
    public class KeyStorage
    {
        public void RefreshTimestamp(string uuid)
        {
            lock (LoginService.Sessions)
                foreach (LoginService.Session s in LoginService.Sessions.Values)
                    if (s.Data.uuid == uuid) s.Touched = DateTime.Now;
        }
    }

    public class LoginService
    {
        internal class Session { public UserData Data; public DateTime Touched; }

        /// <summary>Signed-in sessions by token.</summary>
        internal static readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        bool opened;

        public void OpenContext() { opened = true; }

        public void CloseContext() { opened = false; }

        public KeyStorage CallKeyStorage()
        {
            if (!opened) throw new InvalidOperationException("OpenContext was not called");
            return new KeyStorage();
        }

        static string[] List(string key)
        {
            return LoginSettings.Get(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static SortedList Sorted(string key)
        {
            var list = new SortedList();
            foreach (string s in List(key)) list[s.Trim()] = s.Trim();
            return list;
        }

        static Exception Refused(string what)
        {
            return new CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.LicenceRefused") + ": " + what, "U8.AA.LoginBO.LicenceRefused");
        }

        static Exception NotServed(string what)
        {
            return new NotSupportedException(what + " is not served by the sign-in stand-in");
        }

        public static SortedList GetDomains(AuthenticationMode authenMode)
        {
            return authenMode == AuthenticationMode.Domain ? Sorted("Domains") : new SortedList();
        }

        public SortedList GetAppserver() { return Sorted("AppServers"); }

        public List<object> GetDataSource() { return GetDataSource(false); }

        /// <summary>The data source names of the settings (no account details are served).</summary>
        public List<object> GetDataSource(bool IsGetAccInfos)
        {
            var names = new List<object>();
            foreach (string s in List("DataSources")) names.Add(s.Trim());
            return names;
        }

        public List<object> GetDataSource(bool IsGetAccInfos, string UserId) { return GetDataSource(IsGetAccInfos); }

        public string GetDefaultConnstring(string LanguageID)
        {
            string[] names = List("DataSources");
            if (names.Length == 0) throw new CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.NoDataSource"), "U8.AA.LoginBO.NoDataSource");
            return GetDataSourceConnstring(names[0].Trim(), LanguageID);
        }

        public string GetDataSourceConnstring(string DataSourceName, string LanguageID)
        {
            string cs = LoginSettings.Get("DataSourceConnString." + DataSourceName, null);
            if (cs == null)
                throw new CustomError(U8ResService.GetResFormatStringEx("U8.AA.LoginBO.NoDataSource", new object[] { DataSourceName }), "U8.AA.LoginBO.NoDataSource");
            return cs;
        }

        static Session Find(string token)
        {
            lock (Sessions)
            {
                Session s;
                int timeout = int.Parse(LoginSettings.Get("SessionTimeout", "1200"));
                if (token != null && Sessions.TryGetValue(token, out s))
                {
                    if ((DateTime.Now - s.Touched).TotalSeconds <= timeout) return s;
                    Sessions.Remove(token);
                }
            }
            throw new CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.TokenInvalid"), "U8.AA.LoginBO.TokenInvalid");
        }

        public UserData GetConfigFromMem(string userToken) { return Find(userToken).Data; }

        /// <summary>Demo answer: always a demo (refused).</summary>
        public bool IsDemoToSubSystem(string userToken, string SubID) { return true; }

        public string getAppConnstring(string userToken, string SubID) { return Find(userToken).Data.ConnString; }

        /// <summary>No authorisations are granted by the stand-in.</summary>
        public string GetEndSubAuthsWithAuthID(string userToken, string AuthId, bool IsAdmin, string SubId)
        {
            Find(userToken);
            return string.Empty;
        }

        public void SubLogout(string TaskId, string AppServer, string WorkStationSerial, string SubId, string uuid)
        {
            lock (Sessions)
                foreach (var e in new List<KeyValuePair<string, Session>>(Sessions))
                    if (e.Value.Data.uuid == uuid) Sessions.Remove(e.Key);
        }

        public string GetAuditorFromMem(string userToken) { return Find(userToken).Data.UserId; }

        /// <summary>Checks the user's password and data source, opens a session and hands its token back in Para1.</summary>
        public void Authenticate(UserData userInfo, ref CommonParameters paras)
        {
            string known = LoginSettings.Get("Password." + userInfo.UserId, null);
            if (string.IsNullOrEmpty(userInfo.UserId) || known == null || known != (userInfo.Password ?? ""))
                throw new CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.PasswordError"), "U8.AA.LoginBO.PasswordError");
            userInfo.ConnString = string.IsNullOrEmpty(userInfo.DataSource) ? GetDefaultConnstring(userInfo.LanguageID)
                : GetDataSourceConnstring(userInfo.DataSource, userInfo.LanguageID);
            if (string.IsNullOrEmpty(userInfo.uuid)) userInfo.uuid = Guid.NewGuid().ToString("N");
            string token = Guid.NewGuid().ToString("N");
            lock (Sessions) Sessions[token] = new Session { Data = userInfo, Touched = DateTime.Now };
            if (paras == null) paras = new CommonParameters();
            paras.Para1 = token;
        }

        public void SubAuthenticate(UserData userInfo, ref CommonParameters paras) { Authenticate(userInfo, ref paras); }

        public void ValidateUserPassword(UserData userInfo, ref CommonParameters paras)
        {
            string known = LoginSettings.Get("Password." + userInfo.UserId, null);
            paras.Para2 = known != null && known == (userInfo.Password ?? "");
        }

        /// <summary>Para3: the data source names.</summary>
        public void GetDataSource(UserData userInfo, ref CommonParameters paras) { paras.Para3 = GetDataSource(false); }

        /// <summary>Para1: a token; Para3: its session's user data.</summary>
        public void GetConfigFromMem(UserData userInfo, ref CommonParameters paras) { paras.Para3 = GetConfigFromMem(paras.Para1); }

        public void SubLogout(UserData userInfo, ref CommonParameters paras) { SubLogout(null, null, null, null, userInfo.uuid); }

        public void KickOutWorkStation(UserData userInfo, ref CommonParameters paras)
        {
            lock (Sessions)
                foreach (var e in new List<KeyValuePair<string, Session>>(Sessions))
                    if (e.Value.Data.WorkStationSerial == paras.Para1) Sessions.Remove(e.Key);
        }

        public void ClearServerCache(UserData userInfo, ref CommonParameters paras) { LoginSettings.Reload(); }

        public void ServerVersion(UserData userInfo, ref CommonParameters paras) { paras.Para1 = LoginSettings.Get("ServerVersion"); }

        public void ConnectingAppServer(UserData userInfo, ref CommonParameters paras) { paras.Para2 = true; }

        public void GetComputerID(UserData userInfo, ref CommonParameters paras) { paras.Para1 = Environment.MachineName; }

        /// <summary>Para1: the token of the session with the user's uuid.</summary>
        public void getTokenByUuid(UserData userInfo, ref CommonParameters paras)
        {
            paras.Para1 = null;
            lock (Sessions)
                foreach (var e in Sessions)
                    if (e.Value.Data.uuid == userInfo.uuid) paras.Para1 = e.Key;
        }

        // Licence, dongle, activation and demo answers: always refused.
        public void IsInDemoPeriod(UserData userInfo, ref CommonParameters paras) { paras.Para2 = false; }
        public void ConnectingRightServer(UserData userInfo, ref CommonParameters paras) { throw Refused("licence server"); }
        public void GetRightDogInfo(UserData userInfo, ref CommonParameters paras) { throw Refused("dongle"); }
        public void SetRightDogInfo(UserData userInfo, ref CommonParameters paras) { throw Refused("dongle"); }
        public void LogoutRightDogInfo(UserData userInfo, ref CommonParameters paras) { throw Refused("dongle"); }
        public void CommandRightDog(UserData userInfo, ref CommonParameters paras) { throw Refused("dongle"); }
        public void GetKeymanageState(UserData userInfo, ref CommonParameters paras) { throw Refused("dongle"); }
        public void GetActivateCode(UserData userInfo, ref CommonParameters paras) { throw Refused("activation"); }
        public void GetAllLicenses(UserData userInfo, ref CommonParameters paras) { throw Refused("licences"); }
        public void SetSPSServiceDate(UserData userInfo, ref CommonParameters paras) { throw Refused("service date"); }
        public void ValidateSignedData(UserData userInfo, ref CommonParameters paras) { paras.Para2 = false; }

        // Keys are never made; the rest is not served here.
        public void ModifyUserPassword(UserData userInfo, ref CommonParameters paras) { throw NotServed("ModifyUserPassword"); }
        public void extractSymmetricKey(UserData userInfo, ref CommonParameters paras) { throw NotServed("extractSymmetricKey"); }
        public void DeleteSymmProvider(UserData userInfo, ref CommonParameters paras) { throw NotServed("DeleteSymmProvider"); }
        public void GetSymmProvider(UserData userInfo, ref CommonParameters paras) { throw NotServed("GetSymmProvider"); }
        public void GetSecurityPolicy(UserData userInfo, ref CommonParameters paras) { throw NotServed("GetSecurityPolicy"); }
        public void GetFileServerInfo(UserData userInfo, ref CommonParameters paras) { throw NotServed("GetFileServerInfo"); }
        public void TaskExec(UserData userInfo, ref CommonParameters paras) { throw NotServed("TaskExec"); }
        public void GetADDomain(UserData userInfo, ref CommonParameters paras) { throw NotServed("GetADDomain"); }
        public void GetServerExInfo(UserData userInfo, ref CommonParameters paras) { throw NotServed("GetServerExInfo"); }
        public void TransferCall(UserData userInfo, ref CommonParameters paras) { throw NotServed("TransferCall"); }
        public void UFBankCASign(UserData userInfo, ref CommonParameters paras) { throw NotServed("UFBankCASign"); }
        public void getQrcode(UserData userInfo, ref CommonParameters paras) { throw NotServed("getQrcode"); }
        public void setTokenByUuid(UserData userInfo, ref CommonParameters paras) { throw NotServed("setTokenByUuid"); }
    }
}
