/*
 * Plain holder for one account set's ID, name and year range, each stored and returned as a string
 * exactly as assigned.
 */
namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{
    /// <summary>
    /// 账套信息
    /// </summary>
    public class AccountInfo
    {
        private string cAcc_Id = "";
        private string cAcc_Name = "";
        /// <summary>
        /// Years are kept as strings that start empty; nothing here converts or checks them.
        /// </summary>
        private string iYear = "";
        private string iEndYear = "";

        public AccountInfo()
        {
        }

        public string Acc_Id
        {
            get { return cAcc_Id; }
            set { cAcc_Id = value; }
        }
        public string Acc_Name
        {
            get { return cAcc_Name; }
            set { cAcc_Name = value; }
        }
        public string Year
        {
            get { return iYear; }
            set { iYear = value; }
        }
        public string EndYear
        {
            get { return iEndYear; }
            set { iEndYear = value; }
        }
    }
}
