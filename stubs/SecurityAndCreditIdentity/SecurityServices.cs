// Stand-in for the security framework's helpers in selsaro.VariousTech.securityAndCreditIdentity (not available
// here): resource strings, message box, error type, system registry key, thread culture, log, and the static Common
// that the login BO calls. Resource strings are not shipped: a string is its key. The dongle answers always refuse
// (a dongle is reported, so the verification runs, and the verification fails); OldDecode decodes nothing and hands
// the text on as it is (the run's data holds plain values). Settings come from the sign-in stand-in's file (LoginSettings).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SelsaRo.U8.Framework.Login.UI;

namespace selsaro.VariousTech.securityAndCreditIdentity
{
    public static class CommonAPI
    {
        /// <summary>The shared resource service, created by its first user.</summary>
        public static object u8ResService;
    }

    public class U8ResService
    {
        public string GetResString(string key) { return key; }

        public static string GetResStringEx(string key) { return key; }

        public static string GetResFormatStringEx(string key, object[] args)
        {
            return args == null || args.Length == 0 ? key : key + ": " + string.Join(", ", args);
        }
    }

    public static class CustomMsgBox
    {
        public static void ShowMsg(string message)
        {
            MessageBox.Show(message, Application.ProductName);
        }
    }

    [Serializable]
    public class CustomError : Exception
    {
        public CustomError(string message, string resKey) : base(message) { }

        public CustomError(string message, string resKey, object[] args) : base(message) { }
    }

    public class U8SystemInfo
    {
        public string SystemRegKey { get { return @"SOFTWARE\SelsaRo\WF\"; } }

        public string VERSION { get { return "V8.700"; } }
    }

    public static class RegistryService
    {
        /// <summary>A value under HKEY_LOCAL_MACHINE, or null when the key or the value is missing.</summary>
        public static string ReadKey(string key, string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k == null ? null : k.GetValue(name) as string;
        }
    }

    public static class U8CultureInfoX
    {
        public static void SetThreadCulture(string languageId)
        {
            if (string.IsNullOrEmpty(languageId)) return;
            CultureInfo c = CultureInfo.GetCultureInfo(languageId);
            Thread.CurrentThread.CurrentCulture = c;
            Thread.CurrentThread.CurrentUICulture = c;
        }
    }

    public static class LogService
    {
        public static void WriteDebug(string text) { Trace.WriteLine(text, "DEBUG"); }
        public static void WriteInfo(string text) { Trace.WriteLine(text, "INFO"); }
        public static void WriteError(string text) { Trace.WriteLine(text, "ERROR"); }
    }

    public static class Common
    {
        /// <summary>Always reports a dongle with sub-keys, so the caller runs the verification.</summary>
        public static int GetSubKeysEx(string rightServer, string workStationSerial, string subId, string date) { return 1; }

        /// <summary>The dongle verification: always refuses.</summary>
        public static bool Ve0r2i9f5y1E1x(string rightServer, string workStationSerial, string dbServer) { return false; }

        /// <summary>Decodes nothing: the text is handed on as it is.</summary>
        public static void OldDecode(char[] source, ref string result) { result = new string(source); }

        /// <summary>The product version of the settings (ProductVersion, "13.000" when unset).</summary>
        public static string GetU8Version() { return LoginSettings.Get("ProductVersion", "13.000"); }
    }
}
