/*
 * Holds one login session's context behind ILoginInfo: the login object, year, account, model and
 * PD identifiers, and an app-server value. The constructor sets all six, and each property reads
 * or replaces one field with no checks.
 */
using System.Windows.Forms;


using peldavik.U8.SendMail.ProcessResourceManager;

using SelsaRo.U8.Framework.Login.UI;







using System.Xml.Serialization;



using System.ServiceProcess;



using UFIDA.U8.WorkFlow.Admin.MOM;

using SelsaRo.AIF.MOM.ServiceDirectoryReferences;

using UFIDA.U8.Workflow.Designtime.ExcuterExtend;

namespace UFIDA.U8.Workflow.Admin.UI
{
    class LgInfor : ILoginInfo
    {
        private string _year = string.Empty;

        private string _appServer = string.Empty;

        private string _accid = string.Empty;

        private string _pdid = string.Empty;

        private string _modelid = string.Empty;

        private clsLogin u8Login = null;

     

        /// <summary>
        /// Stores the arguments as given, so a null argument replaces the string.Empty default with
        /// null.
        /// </summary>
        public LgInfor(clsLogin u8LoginObject, string year, string appServer, string accid, string modelid, string pdid)
        {
            u8Login = u8LoginObject;
            _year = year;
            _appServer = appServer;
            _accid = accid;
            _modelid = modelid;
            _pdid = pdid;
        }
        

        public clsLogin U8LoginObject
        {
            get { return u8Login; }
            set { u8Login = value; }
        }

        public string ModelID
        {
            get { return _modelid; }
            set { _modelid = value; }

        }

        public string PDID
        {
            get { return _pdid; }
            set { _pdid = value; }
        }

        public string Year
        {
            get { return _year; }
            set { _year = value; }
        }

        /// <summary>
        /// Backed by the appServer constructor argument, so ConnectionString returns whatever was
        /// passed as appServer.
        /// </summary>
        public string ConnectionString
        {
            get { return _appServer; }
            set { _appServer = value; }
        }

        public string AccID
        {
            get { return _accid; }
            set { _accid = value; }
        }

       
    }
}
