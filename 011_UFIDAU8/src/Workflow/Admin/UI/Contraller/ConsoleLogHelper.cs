/*
 * Appends timestamped lines to one text log. The static constructor fixes the path once. It uses
 * the registry install folder plus WorkFlow\Logs, creating that folder if absent, or on any
 * failure the executing assembly's folder, with wf_Console_Process.txt added either way. Each
 * public method formats "time-text" and calls WriteFile, whose lock keeps concurrent callers in
 * this process from interleaving.
 */
namespace UFIDA.U8.Workflow.Admin.UI.Contraller
{
    using System;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;

    public static class ConsoleLogHelper
    {
        private static readonly string FILE_PATH;
        
        private static readonly object SyncCookie;

        private static readonly bool DEBUG_FLAG;

        static ConsoleLogHelper()
        {
            FILE_PATH = "wf_audit_err.txt";
            SyncCookie = new object();
            DEBUG_FLAG = false;
            try
            {
                // GetValue returns null when the key is missing, so ToString throws and the catch
                // chooses the assembly folder.
                string installDir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SelsaRo\WF\V8.700\Install\" +
                                                      @"CurrentInstPath",
                    null, "").ToString();
                FILE_PATH = Path.Combine(installDir, @"WorkFlow\Logs");
                if (!Directory.Exists(FILE_PATH))
                    Directory.CreateDirectory(FILE_PATH);
                FILE_PATH = Path.Combine(FILE_PATH, @"wf_Console_Process.txt");
            }
            catch
            {
                FILE_PATH = Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location));
                FILE_PATH = Path.Combine(FILE_PATH, @"wf_Console_Process.txt");
            }
            try
            {
                // This assignment leaves DEBUG_FLAG true, so LogInfo writes.
                DEBUG_FLAG = true;
            }
            catch
            {
                DEBUG_FLAG = false;
            }
        }

        private static void WriteFile(string text)
        {
            lock (SyncCookie)
            {
                // AppendText creates the file if it is absent, and IO errors are not caught, so
                // they reach the caller.
                using (StreamWriter sw = File.AppendText(FILE_PATH))
                {
                    sw.WriteLine(text);
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        public static void LogInfo(string message)
        {
            // Only LogInfo checks DEBUG_FLAG, and the LogError overloads always write.
            if (DEBUG_FLAG)
            {
                WriteFile(string.Format("{0}-{1}", DateTime.Now, message));
            }
        }

        public static void LogError(string message, Exception ex)
        {
            // A null ex throws at ex.ToString() before anything is written.
            WriteFile(string.Format("{0}-{1}\nException:{2}", DateTime.Now, message, ex.ToString()));
        }

        public static void LogError(Exception ex)
        {
            WriteFile(string.Format("{0}-{1}", DateTime.Now, ex.ToString()));
        }

        public static void LogError(string message)
        {
            WriteFile(string.Format("{0}-{1}", DateTime.Now, message));
        }
    }
}
