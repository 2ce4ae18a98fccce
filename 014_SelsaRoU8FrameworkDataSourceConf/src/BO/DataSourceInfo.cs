using System;
using SelsaRo.U8.Framework.LoginContext;

namespace SelsaRo.U8.Framework.DataSourceConfig.BO
{
    /// <summary>
    /// One connection profile: the database server sign-in of DBServerInfo under its profile code.
    /// </summary>
    [Serializable]
    public class DataSourceInfo : DBServerInfo
    {
        private string dataSourceCode;

        public string DataSourceCode
        {
            get { return this.dataSourceCode; }
            set { this.dataSourceCode = value; }
        }
    }
}
