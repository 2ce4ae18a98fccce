// Stand-in for the sign-in framework's configuration (the real one reads the sign-in server's setup).
// Settings come from an XML file <settings><add key="..." value="..."/></settings>: the path in the
// environment variable U8LOGIN_SETTINGS, else Login.settings.xml beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelsaRo.U8.Framework.Login.UI
{
    public static class LoginSettings
    {
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("U8LOGIN_SETTINGS");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(Path.GetDirectoryName(typeof(LoginSettings).Assembly.Location), "Login.settings.xml");
            }
        }

        /// <summary>The value of a setting, or the default when the file or the key is missing.</summary>
        public static string Get(string key, string defaultValue = "")
        {
            if (values == null)
            {
                var read = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (File.Exists(FilePath))
                {
                    var doc = new XmlDocument();
                    doc.Load(FilePath);
                    foreach (XmlElement e in doc.SelectNodes("/settings/add"))
                        read[e.GetAttribute("key")] = e.GetAttribute("value");
                }
                values = read;
            }
            string v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>Forgets what was read, so the next Get reads the file again.</summary>
        public static void Reload()
        {
            values = null;
        }
    }
}
