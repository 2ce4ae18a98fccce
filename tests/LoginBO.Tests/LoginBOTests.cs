/*
 * Tests the sign-in business objects against an SQL Server whose address and login come from
 * environment variables. Each test writes its own settings file: a random user with password
 * secret, data sources main (UFSystem) and second (master), and a session timeout of 1.
 * U8LOGIN_SETTINGS then points at the file, and LoginSettings.Reload makes it take effect. Most
 * calls go through CreditIdentity and its BFDispatch, plus PersistConnection's heartbeat. The
 * private U8AccountDB.ValidateAccount is reached by reflection. Dispose deletes the settings file
 * and the user's UA_HoldAuth rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Threading;
using SelsaRo.U8.Framework.Login.BO;
using SelsaRo.U8.Framework.Login.UI;
using SelsaRo.U8.Framework.LoginContext;
using selsaro.VariousTech.securityAndCreditIdentity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoginBO.Tests
{
    // The sign-in stand-in's settings for these tests, with the SQL Server stand-in that .ci/test started
    // (SQLSERVER_STANDIN, SQLSERVER_STANDIN_USER, SQLSERVER_STANDIN_PASSWORD).
    public class LoginBOTests : IDisposable
    {
        /// <summary>
        /// Null when the variable is not set; the constructor fails the test in that case.
        /// </summary>
        static readonly string Server = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN");
        static readonly string SqlLogin = "User ID=" + Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER")
            + ";Password=" + Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
        readonly string settings = Path.GetTempFileName();
        /// <summary>
        /// A random 8-character user id, so the test rows and sessions of different runs never
        /// share a user.
        /// </summary>
        readonly string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public LoginBOTests()
        {
            Assert.False(string.IsNullOrEmpty(Server), "run through .ci/test: the SQL Server stand-in is not started");
            File.WriteAllText(settings, "<settings>" +
                "<add key='Password." + user + "' value='secret' />" +
                "<add key='DataSources' value='main,second' />" +
                "<add key='DataSourceConnString.main' value='Data Source=" + Server + ";Initial Catalog=UFSystem;" + SqlLogin + "' />" +
                "<add key='DataSourceConnString.second' value='Data Source=" + Server + ";Initial Catalog=master;" + SqlLogin + "' />" +
                "<add key='SessionTimeout' value='1' /></settings>");
            Environment.SetEnvironmentVariable("U8LOGIN_SETTINGS", settings);
            // Reload is called after the environment variable is set, so the new file is the one
            // read.
            LoginSettings.Reload();
        }

        public void Dispose()
        {
            File.Delete(settings);
            // Removes the Admin row the ValidateAccount test inserts. It runs after every test and
            // touches only this user's rows.
            Sql("UFSystem", "DELETE FROM UA_HoldAuth WHERE cUser_Id = @u");
        }

        UserData User(string password = "secret")
        {
            // The default password matches the settings file; the failure test passes "wrong"
            // instead.
            return new UserData { UserId = user, Password = password, LanguageID = "en-US", DataSource = "main" };
        }

        object Sql(string db, string text)
        {
            using (var c = new SqlConnection("Data Source=" + Server + ";Initial Catalog=" + db + ";" + SqlLogin))
            using (var cmd = new SqlCommand(text, c))
            {
                // Every command binds @u to the test user, whether or not its text uses it.
                // ExecuteScalar returns the first column of the first row.
                cmd.Parameters.AddWithValue("@u", user);
                c.Open();
                return cmd.ExecuteScalar();
            }
        }

        // The host's calls through CreditIdentity: data sources and connection strings of the settings, sign-in
        // by BFDispatch, the session's data; then PersistConnection's heartbeat for the session.
        [Fact]
        public void ServiceCallsListDataSourcesSignInAndKeepTheSession()
        {
            var credit = new CreditIdentity();
            Assert.Equal(new object[] { "main", "second" }, credit.GetDataSource().ToArray());
            // The default connection string is the one of main, the first listed data source.
            string conn = credit.GetDefaultConnstring("en-US");
            Assert.Contains("Initial Catalog=UFSystem", conn);
            Assert.Contains("master", credit.GetDataSourceConnstring("second", "en-US"));
            // Opening a connection proves the returned string works.
            using (var c = new SqlConnection(conn)) { c.Open(); }

            UserData data = User();
            var paras = new CommonParameters();
            // Authenticate returns the session token in Para1.
            credit.BFDispatch("Authenticate", data, ref paras);
            string token = paras.Para1;
            Assert.Equal(user, credit.GetConfigFromMem(token).UserId);
            // For subsystem AA, getAppConnstring gives the same string as the default data source.
            Assert.Equal(conn, credit.getAppConnstring(token, "AA"));
            // Signing in sets the thread's UI culture from LanguageID.
            Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);

            // A heartbeat, then a logout by the session's uuid; after that the token no longer
            // resolves.
            new PersistConnection().Connecting(data.uuid);
            credit.SubLogout(null, null, null, null, data.uuid);
            Assert.Throws<CustomError>(() => credit.GetConfigFromMem(token));
        }

        // The heartbeat keeps a session alive past its timeout (1 second here); without it the session ends.
        [Fact]
        public void TheHeartbeatRefreshesTheSessionTimestamp()
        {
            var credit = new CreditIdentity();
            UserData data = User();
            var paras = new CommonParameters();
            credit.BFDispatch("authenticate", data, ref paras);
            // Three heartbeats 600 ms apart add up to 1.8 s, past the 1-second timeout, yet the
            // session stays alive.
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(600);
                new PersistConnection().Connecting(data.uuid);
            }
            Assert.Equal(user, credit.GetConfigFromMem(paras.Para1).UserId);
            // 1300 ms with no heartbeat is longer than the timeout.
            Thread.Sleep(1300);
            Assert.Throws<CustomError>(() => credit.GetConfigFromMem(paras.Para1));
        }

        // Method names are matched regardless of case; an unknown name does nothing.
        [Fact]
        public void BFDispatchRoutesByNameRegardlessOfCase()
        {
            var credit = new CreditIdentity();
            // Both spellings reach GetDataSource, which puts the list into Para3.
            foreach (string name in new[] { "GETDATASOURCE", "getDataSource" })
            {
                var paras = new CommonParameters();
                credit.BFDispatch(name, User(), ref paras);
                Assert.Equal(new object[] { "main", "second" }, ((List<object>)paras.Para3).ToArray());
            }
            var untouched = new CommonParameters { Para1 = "x" };
            credit.BFDispatch("NoSuchMethod", User(), ref untouched);
            // CreateKey also leaves the parameters as they were, the same as an unknown name.
            credit.BFDispatch("CreateKey", User(), ref untouched);
            Assert.Equal("x", untouched.Para1);
            Assert.Null(untouched.Para3);
        }

        // A failed sign-in reaches the caller, for the demo user (whose failure is also logged) as for any other.
        [Fact]
        public void AnAuthenticateFailureIsRethrown()
        {
            var credit = new CreditIdentity();
            // Both the demo user and the random user get PasswordError, and Para1 stays null.
            foreach (string id in new[] { "demo", user })
            {
                UserData data = User("wrong");
                data.UserId = id;
                var paras = new CommonParameters();
                var e = Assert.Throws<CustomError>(() => credit.BFDispatch("Authenticate", data, ref paras));
                Assert.Equal("U8.AA.LoginBO.PasswordError", e.Message);
                Assert.Null(paras.Para1);
            }
        }

        void ValidateAccount(string language, int userType)
        {
            Type t = typeof(CreditIdentity).Assembly.GetType("SelsaRo.U8.Framework.Login.BO.U8AccountDB");
            // U8AccountDB is built through its constructor with an OLE DB string for account 001,
            // year 2024, a server name and the user.
            object db = Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { "Provider=SQLOLEDB;Data Source=" + Server + ";Initial Catalog=UFDATA_001_2024;" + SqlLogin, "srv", "001", "2024", user }, null);
            var data = new UserData { UserId = user, cSubID = "AA", LanguageID = language, iBeginYear = "2024" };
            // The TargetInvocationException is unwrapped so callers see the CustomError itself;
            // Dispose runs in finally in every case.
            try { t.GetMethod("ValidateAccount", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(db, new object[] { data, new UserInfoHead { UserType = userType } }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { t.GetMethod("Dispose", Type.EmptyTypes).Invoke(db, null); }
        }

        // The account console ("AA") is for the account's administrators, and the user's language must be one of the
        // account's languages.
        [Fact]
        public void ValidateAccountRefusesANonAdminForAAAndAnUnknownLanguage()
        {
            // Adds the en-US row to the account's language table only when it is missing, so
            // reruns do not duplicate it.
            if (Sql("UFDATA_001_2024", "SELECT count(*) FROM U8LangDefine WHERE LocaleID = 'en-US'").ToString() == "0")
                Sql("UFDATA_001_2024", "INSERT INTO U8LangDefine (LocaleID, Name) VALUES ('en-US', 'English')");
            var e = Assert.Throws<CustomError>(() => ValidateAccount("en-US", 0));
            Assert.Equal("U8.AA.LoginBO.NotAdmin", e.Message);
            ValidateAccount("en-US", 1); // user type 1 may open it without being an administrator

            // An Admin row in UA_HoldAuth makes the user an administrator of account 001, year
            // 2024.
            Sql("UFSystem", "INSERT INTO UA_HoldAuth (cAcc_Id, iYear, cUser_Id, cAuth_Id) VALUES ('001', 2024, @u, 'Admin')");
            // "EN-us" passes, so the language is matched regardless of case.
            ValidateAccount("EN-us", 0);
            e = Assert.Throws<CustomError>(() => ValidateAccount("xx-XX", 0));
            // The message starts with the error code and the account, followed by more text.
            Assert.StartsWith("U8.AA.LoginBO.NotExistLanguageID: 001, ", e.Message);
        }
    }
}
