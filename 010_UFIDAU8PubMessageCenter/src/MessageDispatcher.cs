using System;
using System.IO;
using System.Reflection;
using log4net;
using Microsoft.Win32;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// Loads what the senders depend on before they are built: the .NET assemblies beside the message
    /// center and the native mail library (ufmailForClient), and finds the install folder.
    /// </summary>
    public static class MessageDispatcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageDispatcher));
        private static readonly string dllpathBase = Path.GetDirectoryName(typeof(MessageDispatcher).Assembly.Location);
        private static bool dotNetLoaded;
        private static bool vcLoaded;

        /// <summary>
        /// Lets assemblies that the host's folder lacks resolve from the message center's folder (once per AppDomain).
        /// </summary>
        public static void LoadDependentAssemblyDll_DotNet()
        {
            if (dotNetLoaded)
                return;
            dotNetLoaded = true;
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs args)
            {
                string file = Path.Combine(dllpathBase, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }

        /// <summary>
        /// Loads the native mail library from the message center's folder, so its calls find it (once).
        /// </summary>
        public static void LoaddependentAssemblyDll_VC()
        {
            if (vcLoaded)
                return;
            vcLoaded = true;
            try
            {
                MessageSenderForClient.LoadLibrary(Path.Combine(dllpathBase, "ufmailForClient.dll"));
            }
            catch (Exception ex)
            {
                // Without kernel32 (Mono) the runtime finds the library itself at the first call.
                log.Debug(ex.Message);
            }
        }

        /// <summary>
        /// The install folder (HKLM\SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath), or "" when it is not set.
        /// </summary>
        public static string GetU8SetupPath()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath"))
            {
                object path = key == null ? null : key.GetValue("");
                return path == null ? "" : path.ToString();
            }
        }
    }
}
