/*
 * Reads and writes the connection profiles file. Each public method loads the file afresh from the
 * path under the registry's install key, changes the DataSource elements or the root's Default
 * attribute, and saves, so no state is kept between calls. A missing file reads as an empty
 * DataSources root and is created by the first save, while a missing install path throws
 * CustomError. SynTaskServicePara turns a profile into a SqlClient connection string for the task
 * service.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.DataSourceConfig.BO
{
    /// <summary>
    /// The connection profiles of the application server, kept in CONFIG.XML in the AppServer folder of the install
    /// path: &lt;DataSources Default="code"&gt;&lt;DataSource Code=".." ServerName=".." UserName=".." Password=".."
    /// UseTrusted=".." ConnectTimeout=".." DataSourceProvider=".." DataBaseName=".." /&gt;...&lt;/DataSources&gt;
    /// </summary>
    public class ConfigFromXML
    {
        private const string InstallKey = @"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath";

        public ConfigFromXML()
        {
        }

        /// <summary>The path of CONFIG.XML under the install path the registry names.</summary>
        private static string ConfigPath
        {
            // The key's default value holds the install path; a missing key or empty value throws
            // before any file access. The registry is read again on every use of the property.
            get
            {
                string inst = null;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstallKey))
                    if (key != null) inst = key.GetValue("") as string;
                if (string.IsNullOrEmpty(inst))
                    throw new CustomError(U8ResService.GetResFormatStringEx("U8.AA.AppServerConfig.NoInstallPath", new object[] { InstallKey }), "U8.AA.AppServerConfig.NoInstallPath");
                return Path.Combine(Path.Combine(inst, "AppServer"), "CONFIG.XML");
            }
        }

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            // Without a file, a new document with an empty DataSources root is returned, so reads
            // and adds need no special case.
            if (File.Exists(ConfigPath)) doc.Load(ConfigPath);
            else doc.AppendChild(doc.CreateElement("DataSources"));
            return doc;
        }

        private static void Save(XmlDocument doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            doc.Save(ConfigPath);
        }

        private static XmlElement Find(XmlDocument doc, string code)
        {
            // The first element with a matching Code is returned; codes compare exactly, so "A1"
            // and "a1" are different profiles.
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("DataSource"))
                if (e.GetAttribute("Code") == code) return e;
            return null;
        }

        private static XmlElement FindOrFail(XmlDocument doc, string code)
        {
            XmlElement e = Find(doc, code);
            if (e == null)
                throw new CustomError(U8ResService.GetResFormatStringEx("U8.AA.AppServerConfig.NoDataSource", new object[] { code }), "U8.AA.AppServerConfig.NoDataSource");
            return e;
        }

        /// <summary>The code of the default profile, or "" when none is set.</summary>
        public static string GetDefaultDataSource()
        {
            return Load().DocumentElement.GetAttribute("Default");
        }

        /// <summary>All profiles: code to DataSourceInfo, in file order.</summary>
        public HybridDictionary GetConfigFromXML()
        {
            HybridDictionary result = new HybridDictionary();
            // Missing attributes read as "". int.Parse throws on an empty or non-numeric
            // ConnectTimeout. UseTrusted is true only for the exact text "True" that Write stores,
            // and a later element with the same code overwrites an earlier one in the result.
            foreach (XmlElement e in Load().DocumentElement.SelectNodes("DataSource"))
            {
                DataSourceInfo info = new DataSourceInfo();
                info.DataSourceCode = e.GetAttribute("Code");
                info.ServerName = e.GetAttribute("ServerName");
                info.UserName = e.GetAttribute("UserName");
                info.Password = e.GetAttribute("Password");
                info.UseTrusted = e.GetAttribute("UseTrusted") == bool.TrueString;
                info.ConnectTimeout = int.Parse(e.GetAttribute("ConnectTimeout"));
                info.DataSourceProvider = e.GetAttribute("DataSourceProvider");
                info.DataBaseName = e.GetAttribute("DataBaseName");
                result[info.DataSourceCode] = info;
            }
            return result;
        }

        /// <summary>Makes the profile the default.</summary>
        public void UpdateElement(string code)
        {
            XmlDocument doc = Load();
            // The lookup only checks that the code exists, so an unknown code throws before
            // Default changes.
            FindOrFail(doc, code);
            doc.DocumentElement.SetAttribute("Default", code);
            Save(doc);
        }

        /// <summary>Stores the edited profile; a null Password keeps the stored one.</summary>
        public void UpdateElement(string code, DataSourceInfo info)
        {
            XmlDocument doc = Load();
            Write(FindOrFail(doc, code), info);
            Save(doc);
        }

        /// <summary>Removes the profile; when it was the default, no default is left.</summary>
        public void DeleteElement(string code, bool isDefault)
        {
            XmlDocument doc = Load();
            XmlElement e = Find(doc, code);
            if (e != null) doc.DocumentElement.RemoveChild(e);
            // The caller says whether code was the default; the attribute is not compared with
            // code here. The file is saved even when no element matched.
            if (isDefault) doc.DocumentElement.SetAttribute("Default", "");
            Save(doc);
        }

        /// <summary>Adds a new profile; its code must be non-empty and not in use.</summary>
        public void SaveConfig2XML(DataSourceInfo info)
        {
            // A code of only spaces counts as empty, but an accepted code is stored untrimmed, so
            // " A" and "A" are different profiles.
            if (info.DataSourceCode == null || info.DataSourceCode.Trim().Length == 0)
                throw new CustomError(U8ResService.GetResStringEx("U8.AA.AppServerConfig.NullDsiName"), "U8.AA.AppServerConfig.NullDsiName");
            XmlDocument doc = Load();
            if (Find(doc, info.DataSourceCode) != null)
                throw new CustomError(U8ResService.GetResStringEx("U8.AA.AppServerConfig.CodeExisted1"), "U8.AA.AppServerConfig.CodeExisted1");
            XmlElement e = doc.CreateElement("DataSource");
            e.SetAttribute("Code", info.DataSourceCode);
            doc.DocumentElement.AppendChild(e);
            Write(e, info);
            Save(doc);
        }

        private static void Write(XmlElement e, DataSourceInfo info)
        {
            e.SetAttribute("ServerName", info.ServerName ?? "");
            e.SetAttribute("UserName", info.UserName ?? "");
            // A null Password leaves the attribute untouched, keeping the stored one on update; on
            // a new profile it stays absent and reads back as "".
            if (info.Password != null) e.SetAttribute("Password", info.Password);
            e.SetAttribute("UseTrusted", info.UseTrusted.ToString());
            e.SetAttribute("ConnectTimeout", info.ConnectTimeout.ToString());
            e.SetAttribute("DataSourceProvider", info.DataSourceProvider ?? "");
            e.SetAttribute("DataBaseName", info.DataBaseName ?? "");
        }

        /// <summary>Restarts the application server so that it reads the profiles again.</summary>
        public void RestartService()
        {
            AppServerHost.AppServer.Restart();
        }

        /// <summary>Hands the task service the profile it works on.</summary>
        public void SynTaskServicePara(string code)
        {
            // The indexer gives null for an unknown code, which the next check turns into
            // CustomError; NetworkServer.ConnectionString then uses master when DataBaseName is
            // empty.
            DataSourceInfo info = (DataSourceInfo)GetConfigFromXML()[code];
            if (info == null)
                throw new CustomError(U8ResService.GetResFormatStringEx("U8.AA.AppServerConfig.NoDataSource", new object[] { code }), "U8.AA.AppServerConfig.NoDataSource");
            AppServerHost.AppServer.SetDataSource("TaskService", code, NetworkServer.ConnectionString(info));
        }
    }
}
