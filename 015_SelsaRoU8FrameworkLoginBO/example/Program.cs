using System;
using System.Data.SqlClient;
using SelsaRo.U8.Framework.Login.BO;
using SelsaRo.U8.Framework.LoginContext;
using SelsaRo.U8.Framework.ServiceMarkable;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace LoginBOExample
{
    // The service host's part: lists the login BO's [ServiceVisible] services, then calls them as a client's requests
    // would: data sources and the default connection, authenticate, the session's data, the heartbeat, a dongle
    // question (refused) and the logout. Usage: LoginBOExample.exe [user password]
    static class Program
    {
        static void Main(string[] args)
        {
            foreach (Type t in typeof(CreditIdentity).Assembly.GetTypes())
                if (t.IsDefined(typeof(ServiceVisibleAttribute), false)) Console.WriteLine("service: " + t.FullName);

            var credit = new CreditIdentity();
            Console.WriteLine("data sources: " + string.Join(", ", credit.GetDataSource()));
            string conn = credit.GetDefaultConnstring("en-US");
            using (var c = new SqlConnection(conn))
            {
                c.Open();
                Console.WriteLine("default data source answers: " + new SqlCommand("SELECT count(*) FROM ua_account", c).ExecuteScalar() + " account(s)");
            }

            var user = new UserData { UserId = args.Length > 1 ? args[0] : "admin", Password = args.Length > 1 ? args[1] : "admin-pass", LanguageID = "en-US" };
            var paras = new CommonParameters();
            credit.BFDispatch("Authenticate", user, ref paras);
            string token = paras.Para1;
            Console.WriteLine("signed in: token " + token + ", uuid " + user.uuid);

            new PersistConnection().Connecting(user.uuid);
            Console.WriteLine("heartbeat sent; session user: " + credit.GetConfigFromMem(token).UserId);

            try { credit.BFDispatch("GetRightDogInfo", user, ref paras); }
            catch (Exception e) { Console.WriteLine("dongle: " + e.Message); }

            credit.SubLogout(null, null, null, null, user.uuid);
            try { credit.GetConfigFromMem(token); }
            catch (Exception e) { Console.WriteLine("after logout: " + e.Message); }
        }
    }
}
