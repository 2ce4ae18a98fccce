/*
 * Keeps the parts of a SQL Server connection string in fields that Parse fills and three string
 * properties rebuild in ODBC or OLE DB form. Reset sets every field to an empty string. Parse
 * calls it first, so a part missing from the new string does not keep a value left over from the
 * last one. Parse splits on semicolons and matches keys case-insensitively, with several synonyms
 * for each part.
 */
using System;

namespace UFIDA.U8.Workflow.Admin.DataModel
{
    /// <summary>
    /// Splits a SQL Server connection string into its parts and builds it again in ODBC or OLE DB
    /// form.
    /// </summary>
    public class ConStringHelper : IConStringHelper
    {
        /// <summary>
        /// Reset starts all eight as empty strings; lastError has no setter and changes only in
        /// Parse and Reset.
        /// </summary>
        private string uid, passWord, catalog, provider, dataSource, timeout, currentLanguage, lastError;

        public ConStringHelper()
        {
            Reset();
        }

        public string UID { get { return uid; } set { uid = value; } }
        public string PassWord { get { return passWord; } set { passWord = value; } }
        public string Catalog { get { return catalog; } set { catalog = value; } }
        public string Provider { get { return provider; } set { provider = value; } }
        public string DataSource { get { return dataSource; } set { dataSource = value; } }
        public string Timeout { get { return timeout; } set { timeout = value; } }
        public string CurrentLanguage { get { return currentLanguage; } set { currentLanguage = value; } }
        public string LastError { get { return lastError; } }

        public string ODBCString
        {
            get { return "DRIVER={SQL Server};SERVER=" + dataSource + ";UID=" + uid + ";PWD=" + passWord + ";DATABASE=" + catalog; }
        }

        public string OleDBString
        {
            // An empty provider becomes SQLOLEDB: after parsing "Server=a;Database=b" the string
            // begins "Provider=SQLOLEDB;Data Source=a".
            get { return "Provider=" + (provider == "" ? "SQLOLEDB" : provider) + ";Data Source=" + dataSource + ";User ID=" + uid + ";Password=" + passWord + ";Initial Catalog=" + catalog; }
        }

        public string OleDBString2
        {
            get
            {
                string s = OleDBString + ";Persist Security Info=True";
                // Timeout and language are added only when they are non-empty, so without them
                // this is OleDBString plus ";Persist Security Info=True".
                if (timeout != "") s += ";Connect Timeout=" + timeout;
                if (currentLanguage != "") s += ";Current Language=" + currentLanguage;
                return s;
            }
        }

        public bool Parse(string strCon)
        {
            Reset();
            if (string.IsNullOrEmpty(strCon))
            {
                lastError = "empty connection string";
                return false;
            }
            foreach (string part in strCon.Split(';'))
            {
                // Parts with no '=' are skipped, such as the empty part after a trailing
                // semicolon. The value is everything after the first '=', so "pwd=a=b" keeps
                // "a=b".
                int i = part.IndexOf('=');
                if (i < 0) continue;
                string key = part.Substring(0, i).Trim().ToLowerInvariant();
                string value = part.Substring(i + 1).Trim();
                // Unknown keys such as "Integrated Security" are ignored, and a key that appears
                // again overwrites the earlier value.
                switch (key)
                {
                    case "uid": case "user id": case "user": uid = value; break;
                    case "pwd": case "password": passWord = value; break;
                    case "database": case "initial catalog": catalog = value; break;
                    case "provider": provider = value; break;
                    case "server": case "data source": case "address": dataSource = value; break;
                    case "timeout": case "connect timeout": case "connection timeout": timeout = value; break;
                    case "current language": currentLanguage = value; break;
                }
            }
            // Any non-empty input returns true, even one that holds no recognised key.
            return true;
        }

        public void Reset()
        {
            uid = passWord = catalog = provider = dataSource = timeout = currentLanguage = lastError = "";
        }
    }
}
