namespace SelsaRo.U8.Framework.LoginContext
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Contract for an object that holds a CalledContext. ProductContext declares the same property
    /// but implements _ProductContext, not this interface.
    /// </summary>
    public interface ICalledContext
    {
        SelsaRo.U8.Framework.LoginContext.CalledContext calledContext { get; set; }
    }

    /// <summary>
    /// Connection settings for a database server. DBServerInfo implements it.
    /// </summary>
    public interface IDBServerInfo
    {
        string DataBaseName { get; set; }
        string DataSourceProvider { get; set; }
        int ConnectTimeout { get; set; }
        string Password { get; set; }
        string ServerName { get; set; }
        bool UseTrusted { get; set; }
        string UserName { get; set; }
    }

    /// <summary>
    /// The backing fields start as empty strings, so the getters return "" rather than null until a
    /// value is assigned.
    /// </summary>
    [Serializable, System.Runtime.InteropServices.Guid("2B873DEB-5883-36BD-BE80-77F10B6902C0"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class CalledContext : _CalledContext
    {
        private string m_TaskID = "";
        private string m_token = "";
        private string m_subId = "";

        public string subId
        {
            get {
                return this.m_subId;
            }
            set {
                this.m_subId = value;
            }
        }

        public string TaskID
        {
            get {
                return this.m_TaskID;
            }
            set {
                this.m_TaskID = value;
            }
        }

        public string token
        {
            get {
                return this.m_token;
            }
            set {
                this.m_token = value;
            }
        }
    }


    [Serializable, System.Runtime.InteropServices.Guid("CEE366F5-EFE4-309A-9A2D-5D03223E606E"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ProductContext : _ProductContext
    {
        /// <summary>
        /// This field is internal, so code in the same assembly can assign it without going through
        /// the property. It stays null until something sets it.
        /// </summary>
        internal SelsaRo.U8.Framework.LoginContext.CalledContext m_cc = null;
        /// <summary>
        /// The dictionary is keyed by object, but the indexer only ever passes string keys. Lookups
        /// therefore use the string's value equality.
        /// </summary>
        private Dictionary<object, object> m_context = new Dictionary<object, object>();

        public SelsaRo.U8.Framework.LoginContext.CalledContext calledContext
        {
            get {
                return this.m_cc;
            }
            set {
                this.m_cc = value;
            }
        }

        /// <summary>
        /// Reading a key that was never set throws KeyNotFoundException; writing adds the key or
        /// overwrites its value. _ProductContext does not declare this indexer, so COM clients
        /// using that interface cannot reach it.
        /// </summary>
        public object this[string key]
        {
            get {
                return this.m_context[key];
            }
            set {
                this.m_context[key] = value;
            }
        }
    }

    [Serializable, System.Runtime.InteropServices.Guid("97E37101-9381-4298-90FD-DBA2F9B12F68"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AuditorContext : _AuditorContext
    {
        /// <summary>
        /// Unlike CalledContext, these fields have no initializer, so both properties return null
        /// until assigned.
        /// </summary>
        private string m_AuditorId;
        private string m_AuditorName;

        public string AuditorId
        {
            get {
                return this.m_AuditorId;
            }
            set {
                this.m_AuditorId = value;
            }
        }

        public string AuditorName
        {
            get {
                return this.m_AuditorName;
            }
            set {
                this.m_AuditorName = value;
            }
        }
    }

    /// <summary>
    /// AutoDual builds the COM class interface from the public fields in declaration order.
    /// Reordering, inserting or removing fields changes that layout for early-bound COM clients.
    /// </summary>
    [Serializable, System.Runtime.InteropServices.Guid("8EC7C867-0ABD-3406-ADD3-313B94EF0FC1"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class UserData
    {
        public string UserId;
        public string Password;
        public string AccID;
        public string iYear;
        public string cSubID;
        public string AppServer;
        public string uuid;
        public string DataSource;
        public string ConnString;
        public string operDate;
        public string WorkStationSerial;
        public string RightServer;
        public string LanguageID;
        public bool IsCompanyVer;
        /// <summary>
        /// An untyped Hashtable that is null until assigned. Readers must cast its keys and values
        /// themselves.
        /// </summary>
        public Hashtable SecondConnString;
        public string EmployeeId;
        public string EntTypeID;
        public bool IsAdmin;
        public string UserName;
        public string AccName;
        public int iMonth;
        public string AppServerSerial;
        public string Roles;
        /// <summary>
        /// Typed as the interface, so any _AuditorContext implementation can be stored here,
        /// AuditorContext being one.
        /// </summary>
        public _AuditorContext Auditor;
        /// <summary>
        /// Like SecondConnString, this is an untyped Hashtable that is null until assigned.
        /// </summary>
        public Hashtable ProtocolPort;
        public string BarCode;
        public string Customer;
        public int AuthenMode;
        public string AuthenExtraInfo;
        public string IndustryType;
        public bool isSendIM;
        public string iBeginYear;
        public string AIOServer;
    }

    /// <summary>
    /// Serializable but carries no COM attributes, unlike the context classes above.
    /// </summary>
    [Serializable]
    public class DBServerInfo : IDBServerInfo
    {
        /// <summary>
        /// The provider defaults to SQLOLEDB, the OLE DB provider for SQL Server. The other fields
        /// keep their type defaults (null, 0, false) until set.
        /// </summary>
        private string _provider = "SQLOLEDB";
        private string dataBaseName;
        private int connectTimeout;
        private string password;
        private string serverName;
        private bool useTrusted;
        private string userName;

        public string DataBaseName
        {
            get {
                return this.dataBaseName;
            }
            set {
                this.dataBaseName = value;
            }
        }

        public int ConnectTimeout
        {
            get {
                return this.connectTimeout;
            }
            set {
                this.connectTimeout = value;
            }
        }

        public string DataSourceProvider
        {
            get {
                return this._provider;
            }
            set {
                this._provider = value;
            }
        }

        public string Password
        {
            get {
                return this.password;
            }
            set {
                this.password = value;
            }
        }

        public string ServerName
        {
            get {
                return this.serverName;
            }
            set {
                this.serverName = value;
            }
        }

        public bool UseTrusted
        {
            get {
                return this.useTrusted;
            }
            set {
                this.useTrusted = value;
            }
        }

        public string UserName
        {
            get {
                return this.userName;
            }
            set {
                this.userName = value;
            }
        }
    }

    /// <summary>
    /// The GUID fixes this interface's COM identity. Changing it, or the order of its members,
    /// breaks COM clients built against it.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1EB82D80-C233-373B-A323-79AD055818E2")]
    public interface _CalledContext
    {
        string subId { get; set; }

        string TaskID { get; set; }

        string token { get; set; }
    }

    /// <summary>
    /// Declares only calledContext, so the dictionary-backed indexer on ProductContext stays
    /// outside the COM-visible surface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1D7B9998-FEAC-3473-9526-B80EF61474FE")]
    public interface _ProductContext
    {
        SelsaRo.U8.Framework.LoginContext.CalledContext calledContext { get; set; }
    }

    /// <summary>
    /// COM-visible surface of AuditorContext, also used as the type of UserData.Auditor.
    /// </summary>
    [System.Runtime.InteropServices.Guid("11FFD639-B90E-4955-8AB1-A9BD6A5F0294")]
    public interface _AuditorContext
    {
        string AuditorId { get; set; }

        string AuditorName { get; set; }
    }
}
