// Stand-in for the sign-in framework's clsLogin (SelsaRo.U8.Framework.Login.UI), which is not available here.
// A plain settings-driven stand-in (see LoginSettings): it signs in against the users and data sources of its
// settings and hands out tokens; licence, dongle and demo answers always refuse.
using System;
using SelsaRo.U8.Framework.LoginContext;

namespace SelsaRo.U8.Framework.Login.UI
{
    public partial class clsLogin
    {
        // Settings read here (see LoginSettings): UserId (the user the sign-in dialog is filled with),
        // Password.<user> (each user's password), DataSource ("server@account"), Year, OperDate, AppServer,
        // LanguageID, Admins (comma list), ConnString and DACConnString (OLE DB strings; {AccID} and {Year}
        // are replaced by the sign-in's account and year).
        UserData userData;
        string m_dataSource = "";
        string m_errDescript = "";
        static readonly System.Collections.Generic.Dictionary<string, UserData> signedIn = new System.Collections.Generic.Dictionary<string, UserData>();

        /// <summary>The text of the last failure.</summary>
        public string ErrDescript { get { return m_errDescript; } }

        /// <summary>The data source ("server@account") of the sign-in.</summary>
        public string dataSource { get { return m_dataSource; } }

        /// <summary>Signs in as the sign-in dialog would, with the user and data source of the settings.</summary>
        public bool login(string subId)
        {
            string user = LoginSettings.Get("UserId");
            return login(subId, user, LoginSettings.Get("Password." + user), LoginSettings.Get("AppServer", "localhost"),
                LoginSettings.Get("OperDate", DateTime.Today.ToString("yyyy-MM-dd")), LoginSettings.Get("DataSource"), "");
        }

        /// <summary>Signs in: the user must have this password in the settings and the data source must name an account.</summary>
        public bool login(string subId, string userId, string password, string server, string date, string dataSource, string serial)
        {
            m_errDescript = "";
            userData = null;
            string known = LoginSettings.Get("Password." + userId, null);
            if (string.IsNullOrEmpty(userId) || known == null || known != (password ?? ""))
            {
                m_errDescript = "User or password is wrong: " + userId;
                return false;
            }
            int at = (dataSource ?? "").IndexOf('@');
            if (at < 0 || at == dataSource.Length - 1)
            {
                m_errDescript = "No account in the data source: " + dataSource;
                return false;
            }
            string acc = dataSource.Substring(at + 1);
            string year = LoginSettings.Get("Year", DateTime.Today.Year.ToString());
            var ud = new UserData();
            ud.UserId = userId;
            ud.UserName = userId;
            ud.EmployeeId = userId;
            ud.Password = password;
            ud.AccID = acc;
            ud.iYear = year;
            ud.iBeginYear = year;
            ud.cSubID = subId;
            ud.AppServer = server;
            ud.DataSource = dataSource;
            ud.operDate = date;
            ud.WorkStationSerial = serial;
            ud.LanguageID = LoginSettings.Get("LanguageID", "zh-CN");
            ud.IsAdmin = Array.IndexOf(LoginSettings.Get("Admins").Split(','), userId) >= 0;
            ud.ConnString = ConnectionString("ConnString", acc, year);
            ud.SecondConnString = new System.Collections.Hashtable();
            ud.SecondConnString["DAC"] = ConnectionString("DACConnString", acc, year);
            ud.uuid = Guid.NewGuid().ToString("N");
            lock (signedIn) signedIn[ud.uuid] = ud;
            userData = ud;
            m_dataSource = dataSource;
            return true;
        }

        static string ConnectionString(string key, string acc, string year)
        {
            return LoginSettings.Get(key).Replace("{AccID}", acc).Replace("{Year}", year);
        }

        /// <summary>The signed-in user's data, or null before a sign-in.</summary>
        public UserData GetLoginInfo()
        {
            return userData;
        }

        /// <summary>The user data of the sign-in that handed out this token, or null for an unknown token.</summary>
        public UserData GetLoginInfo(string token)
        {
            UserData ud;
            lock (signedIn) return signedIn.TryGetValue(token ?? "", out ud) ? ud : null;
        }

        /// <summary>The address of a server of this type beside the application server: setting ServerEx.&lt;type&gt;, else "".</summary>
        public string GetServerExInfo(string appServer, ServerType type)
        {
            return LoginSettings.Get("ServerEx." + type);
        }

        /// <summary>Signs in to a sub-system: a context carrying the sign-in's token; null (with ErrDescript) when not signed in.</summary>
        public ProductContext SubLogin(string subId)
        {
            if (userData == null)
            {
                m_errDescript = "Not signed in.";
                return null;
            }
            var pc = new ProductContext();
            pc.calledContext = new CalledContext { subId = subId, token = userData.uuid, TaskID = Guid.NewGuid().ToString("N") };
            return pc;
        }

        /// <summary>Leaves a sub-system.</summary>
        public bool SubLogout(string subId)
        {
            return userData != null;
        }

        /// <summary>Ends the sign-in and forgets its token.</summary>
        public void ShutDown()
        {
            if (userData != null)
                lock (signedIn) signedIn.Remove(userData.uuid);
            userData = null;
        }

        /// <summary>The token of the sign-in, or "" before a sign-in.</summary>
        public string userToken { get { return userData == null ? "" : userData.uuid; } }

        /// <summary>The file server ("host:port", setting FileServer) for a signed-in token; "" (with ErrDescript) for an unknown one. The flag is not used here.</summary>
        public string GetFileServerInfo(string token, bool flag)
        {
            if (GetLoginInfo(token) == null)
            {
                m_errDescript = "Not signed in.";
                return "";
            }
            return LoginSettings.Get("FileServer");
        }

    }

    /// <summary>The kinds of server the sign-in knows beside the application server.</summary>
    public enum ServerType
    {
        ServerType_MobileWeb,
    }

    /// <summary>The sign-in's COM class (the callers only create it).</summary>
    public class clsLoginClass
    {
    }
}
