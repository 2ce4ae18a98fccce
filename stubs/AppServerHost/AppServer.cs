// Stand-in for the application server's host services (the app server's Windows service, and the task and backup
// services it runs), which are not rebuilt here. A plain stand-in: a restart and the data source handed to a hosted
// service are written to the console, so the configuration dialogs' calls can run and be seen.
using System;

namespace AppServerHost
{
    public static class AppServer
    {
        /// <summary>Restarts the app server, so it reads the data-source profiles again.</summary>
        public static void Restart()
        {
            Console.WriteLine("app server: restarted");
        }

        /// <summary>Hands a hosted service (e.g. "TaskService", "Backup") the data source it works on.</summary>
        public static void SetDataSource(string service, string code, string connectionString)
        {
            Console.WriteLine("app server: " + service + " uses data source " + code);
        }
    }
}
