// Stand-in for the application server's host services (the app server's Windows service, and the task and backup
// services it runs), which are not rebuilt here. A plain stand-in: a restart and the data source handed to a hosted
// service are recorded (and written to the console), so the configuration dialogs' calls can run and be seen.
using System;
using System.Collections.Generic;

namespace AppServerHost
{
    public static class AppServer
    {
        static readonly Dictionary<string, string> dataSources = new Dictionary<string, string>();

        /// <summary>How many times the app server was restarted in this process.</summary>
        public static int Restarts { get; private set; }

        /// <summary>Restarts the app server, so it reads the data-source profiles again.</summary>
        public static void Restart()
        {
            lock (dataSources) Restarts++;
            Console.WriteLine("app server: restarted");
        }

        /// <summary>Hands a hosted service (e.g. "TaskService", "Backup") the data source it works on.</summary>
        public static void SetDataSource(string service, string code, string connectionString)
        {
            lock (dataSources) dataSources[service] = code + "|" + connectionString;
            Console.WriteLine("app server: " + service + " uses data source " + code);
        }

        /// <summary>"code|connection string" last handed to a hosted service, or null.</summary>
        public static string DataSourceOf(string service)
        {
            string v;
            lock (dataSources) return dataSources.TryGetValue(service, out v) ? v : null;
        }
    }
}
