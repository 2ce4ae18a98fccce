/*
 * Runs account-level login checks over one SqlConnection, which the constructor opens and Dispose
 * closes. Results that are costly to read are kept in a static Hashtable keyed
 * "server@account@year" and shared by every instance. GetAccIsCompanyVer, EqualVersion,
 * ExistedLanguageID and PreVersion each fill a different field of that entry. ValidateAccount sets
 * admin and role data on the user, then checks the version and the language in that order.
 * Database errors are rethrown as CustomError or ApplicationException, and ClearCache empties
 * every entry.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using SelsaRo.U8.Framework.LoginContext;
using log4net;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.Login.BO
{
    class U8AccountDB
    {
        private String source;
        private static readonly ILog log = LogManager.GetLogger(typeof(U8AccountDB));
        /// <summary>
        /// Keyed by server name, account id and year joined with "@", for example "srv@001@2015".
        /// Each value is an AccountInfoHead whose fields are filled lazily by different methods.
        /// </summary>
        internal static Hashtable m_AccountInfoCollection = new Hashtable();
        private SqlConnection m_Conn;
        private String m_AccId;
        private String m_AccYear;
        private String m_UserId;
        private String m_DBServerName;
        
        /// <summary>
        /// Everything up to and including the first ';' is dropped: "X;Data Source=srv" becomes
        /// "Data Source=srv", and a string with no ';' is kept whole because IndexOf gives -1 and
        /// the start index becomes 0. A failure to open is rethrown as CustomError naming
        /// DBServerName.
        /// </summary>
        public U8AccountDB(String dataSource, String DBServerName,String AccId, String AccYear, String UserID)
		{
			source = dataSource;
			source = source.Substring(source.IndexOf(";") + 1);
			m_AccId = AccId;
			m_AccYear = AccYear;
            m_UserId = UserID;
            m_DBServerName = DBServerName;
            m_Conn = new SqlConnection(source);
			try
			{
				m_Conn.Open();
			}
			catch (SqlException r)
			{
                Object [] rparam ={DBServerName};
                throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError(U8ResService.GetResFormatStringEx("U8.AA.LoginBO.NotConnectDBServer", rparam) + r.Message,
                    "U8.AA.LoginBO.NotConnectDBServer",rparam);
			}
		}

        public void Dispose()
        {
            Dispose(true);
        }
 //这里是对Dispose()方法的实现

        protected void Dispose(bool disposing)
        {
            // Only an open connection is closed and disposed here; errors while closing are
            // swallowed.
            if (disposing)
            {
                //扫描并释放托管代码
                if (m_Conn != null)
                {
                    if (m_Conn.State == ConnectionState.Open){
                        try
                        {
                            m_Conn.Close();
                            m_Conn.Dispose();
                        }
                        catch { }
                    }
                }

            }
        }
        /// <summary>
        /// 判断账套是企业版还是标准版
        /// </summary>
        /// <returns>账套是企业版则返回true</returns>
        internal Boolean GetAccIsCompanyVer()
        {
            Boolean flag = false;
            try
            {
                SqlCommand Cmd = new SqlCommand();
                Cmd.Connection = m_Conn;

                AccountInfoHead accountinfo=new AccountInfoHead();
                // A cached entry is used only when CompanyVer is non-empty. A stored "" therefore
                // causes a new query on each call.
                if (m_AccountInfoCollection.ContainsKey(m_DBServerName + "@" + m_AccId + "@" + m_AccYear))
                {
                    accountinfo = (AccountInfoHead)m_AccountInfoCollection[m_DBServerName+"@" + m_AccId + "@" + m_AccYear];
                }
                if (accountinfo == null || accountinfo.CompanyVer==null || accountinfo.CompanyVer.Length==0)
                {
                    Cmd.CommandText = "SELECT top 1 cIsCompanyVer " +
                                      " FROM UFSYSTEM..UA_Account WHERE cAcc_Id = @cAcc_Id";
                    Cmd.Parameters.Add("@cAcc_Id", SqlDbType.NVarChar).Value = m_AccId ?? String.Empty;

                    Object obj = Cmd.ExecuteScalar();
                    if (obj is DBNull || obj==null)
                    {
                        // A missing account row or a NULL value is cached as "", so the result
                        // falls through to the company-table check.
                        accountinfo.CompanyVer = "";
                    }
                    else
                    {
                        accountinfo.CompanyVer = (String)obj;
                    }
                    m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear] = accountinfo;
                }
                // "1" means true straight away. Otherwise, any row in the company table of the
                // current database also gives true, because ExecuteScalar returns null only when
                // there are no rows.
                if (accountinfo.CompanyVer == "1")
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                    Cmd.CommandText = "select top 1 ccomcode from company ";
                    if (Cmd.ExecuteScalar() != null)
                    {
                        flag = true;
                    }
                }
            }
            catch (SqlException r)
            {
                log.Error(r.Message,r);
                Object [] rparam={m_AccId};
                throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError(U8ResService.GetResFormatStringEx("U8.AA.LoginBO.ExceptionCompany",rparam),
                    "U8.AA.LoginBO.ExceptionCompany",rparam);

            }
            return flag;
        }

        /// <summary>
        /// 是否启用多控制账
        /// </summary>
        /// <returns>多控制账</returns>
        internal Boolean BG_JudgeMultiCtrlAccount()
        {
            Boolean bResult = false;
            SqlCommand myCommand = new SqlCommand();
            myCommand.Connection = m_Conn;

            myCommand.CommandText = "select count(*) from BG_CtrlAccount";
            Object obj = myCommand.ExecuteScalar();

            if (obj is DBNull || obj == null)
            {
                bResult = false;
            }
            else
            {
                // More than one row in BG_CtrlAccount means true: a count of 1 gives false, and a
                // count of 2 gives true. SqlException is not caught here.
                bResult = (Int32)obj > 1 ? true : false;
            }
            return bResult;
        }
        /// <summary>
        /// 获取操作员对应的职员编号
        /// </summary>
        /// <returns>职员编号</returns>
        internal String GetEmployeeId()
        {
            SqlCommand myCommand = new SqlCommand();
            String sEmployeeId = String.Empty;
            myCommand.Connection = m_Conn;
            try
            {
                myCommand.CommandText = "select  cPsn_num from UserHrPersonContro where cUser_id=@cUser_id";
                myCommand.Parameters.Add("@cUser_id", SqlDbType.NVarChar).Value = m_UserId ?? String.Empty;
                Object EmployeeId = myCommand.ExecuteScalar();
                // ExecuteScalar gives null when the user has no row, which leaves the result
                // empty; only the first row's value is used.
                if (EmployeeId != null)
                {
                    sEmployeeId = (String)EmployeeId;
                }
            }
            catch (SqlException e)
            {
                throw new ApplicationException(e.Message);
            }

            return sEmployeeId;
        }

        /// <summary>
        /// 帐套中是否有管理员用户
        /// </summary>
        /// <param name="data">用户数据</param>
        /// <returns>管理员标志</returns>
        private Boolean IsAdministrator(UserData data,ref String roles)
        {
            SqlCommand myCommand = new SqlCommand();
            Boolean bResult = false;
            myCommand.Connection = m_Conn;
            
            try
            {
                // A user counts as admin when the 'Admin' authority is held directly or through
                // any group listed for the user in UA_Role. The year comes from data.iBeginYear,
                // not m_AccYear.
                myCommand.CommandText = "SELECT top 1 1 FROM ufsystem..UA_HoldAuth " +
                                        "WHERE cAcc_Id =@cAcc_Id AND iYear=@iYear " +
                                        "AND cauth_id='Admin' AND (" +
                                        "cUser_Id =@cUser_Id "+
                                        "or cuser_id in (select distinct cGroup_id from ufsystem..ua_role where cuser_id=@cUser_Id))";
                myCommand.Parameters.Add("@cAcc_Id", SqlDbType.NVarChar).Value = m_AccId ?? String.Empty;
                myCommand.Parameters.AddWithValue("@iYear", data.iBeginYear);
                myCommand.Parameters.Add("@cUser_Id", SqlDbType.NVarChar).Value = m_UserId ?? String.Empty;
                Object adminRow = myCommand.ExecuteScalar();
                if (adminRow != null)
                {
                    bResult = true;
                }
                if (!bResult)
                {

                    // Reuses the command and its still-bound @cUser_Id. Each group id is appended
                    // quoted, so groups G1 and G2 turn "" into "'G1','G2'" once the leading comma
                    // is trimmed.
                    myCommand.CommandText = "Select distinct cGroup_id from ufsystem..UA_Role where cuser_id=@cUser_Id";
                    SqlDataReader dr = myCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        roles += ",'" + (String)dr["cGroup_id"] + "'";
                    }
                    roles = roles.TrimStart(",".ToCharArray());
                    dr.Close();
                }
            }
            catch (SqlException e)
            {
                throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.ExceptionUaHoldAuth") + e.Message,"U8.AA.LoginBO.ExceptionUaHoldAuth");
            }
            return bResult;
        }

        /// <summary>
        /// 帐套登录验证（自开发增加）
        /// </summary>
        /// <param name="userInfo">用户信息</param>
        /// <param name="userInfoEx">自定义用户信息类</param>
        /// <returns>账套验证结果</returns>
        internal void ValidateAccount(ref UserData userInfo, UserInfoHead userInfoEx)
        {
            try
            {
                String roles = String.Empty;
                // roles stays empty for an admin, because groups are read only when the user is
                // not one.
                userInfo.IsAdmin = IsAdministrator(userInfo, ref roles);
                userInfo.Roles = roles; 

                //如果不是管理员并且当前登陆为账套控制台
                if (userInfo.cSubID == "AA" && !userInfo.IsAdmin && userInfoEx.UserType != 1)
                {
                    throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.NotAdmin"),"U8.AA.LoginBO.NotAdmin");
                }

                // The version check runs before the language check, so a version mismatch is
                // reported first.
                EqualVersion();//走到这里，ua里的iversion一定判断过是存在的
                ExistedLanguageID(userInfo.LanguageID);
            }
            catch (Exception e)
            {
                
                throw e;
            }
        }

        /// <summary>
        /// 判断账套版本与系统升级版本是否一致
        /// </summary>
        private Boolean EqualVersion()
        {
            AccountInfoHead accountinfo = new AccountInfoHead();
            if (m_AccountInfoCollection.ContainsKey(m_DBServerName + "@" + m_AccId + "@" + m_AccYear))
            {
                accountinfo = (AccountInfoHead)m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear];
            }
            // Skips the database once a previous successful check has marked this account entry as
            // upgraded.
            if (accountinfo == null || accountinfo.IsUpgradedDB == false)
            {
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = m_Conn;

                try
                {
                    // Takes the highest upgrade version, breaking ties on the highest index,
                    // together with its batch. A missing row or NULL values leave 0 and "".
                    myCommand.CommandText = "select top 1 iver,cbatch from UFSYSTEM..UA_UPGRADEBATCH order by iver desc,iindex desc";
                    String strDBbatch = "";
                    Int32 intDBver = 0;

                    SqlDataReader DBverReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    if (DBverReader.Read())
                    {
                        intDBver = DBverReader["iver"] is DBNull ? 0 : (Int32)DBverReader["iver"];
                        strDBbatch = DBverReader["cbatch"] is DBNull ? "" : (String)DBverReader["cbatch"];
                    }

                    DBverReader.Close();
                     myCommand.CommandText = "SELECT cValue FROM  AccInformation with (nolock) " +
                                             "WHERE cSysId = 'AA' AND cName = 'VersionFlag'";

                    DBverReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    // Dots are removed before comparing, so "12.10" becomes 1210. The account
                    // fails when that number is below the system upgrade version; if the row is
                    // missing, this check is skipped.
                    if (DBverReader.Read() && Convert.ToInt32(((String)DBverReader["cValue"]).Replace(".", null)) < intDBver)
                    {
                        Object[] rparam = { m_AccId, m_AccYear };
                        throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError
                            (U8ResService.GetResFormatStringEx("U8.AA.LoginBO.UnequalVersion", rparam),
                        "U8.AA.LoginBO.UnequalVersion", rparam);
                    }
                    DBverReader.Close();
                    myCommand.CommandText = "SELECT ccaption FROM  AccInformation with (nolock) " +
                                             "WHERE cSysId = 'AA' AND cName = 'VersionbatchFlag'";

                    DBverReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    // The batch name must match ignoring case; if the row is missing, the check is
                    // skipped.
                    if (DBverReader.Read() && String.Compare(strDBbatch, (String)DBverReader["ccaption"],true)!=0)
                    {
                        Object[] rparam = { m_AccId, m_AccYear };
                        throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError
                            (U8ResService.GetResFormatStringEx("U8.AA.LoginBO.UnequalVersion", rparam),
                        "U8.AA.LoginBO.UnequalVersion", rparam);
                    }
                    DBverReader.Close();
                    // Cached only after both checks pass; a throw leaves the entry unmarked, so
                    // the next login checks again.
                    accountinfo.IsUpgradedDB = true;
                    m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear] = accountinfo;
                }
                catch (SqlException e)
                {
                    throw new ApplicationException(e.Message);
                }
            }
            return accountinfo.IsUpgradedDB;
        }


        /// <summary>
        /// 判断用户当前的语言编码是否存在
        /// </summary>
        /// <param name="LanguageID">语言编码</param>
        private void ExistedLanguageID(String LanguageID)
        {
            AccountInfoHead accountinfo = new AccountInfoHead();
            if (m_AccountInfoCollection.ContainsKey(m_DBServerName + "@" + m_AccId + "@" + m_AccYear))
            {
                accountinfo = (AccountInfoHead)m_AccountInfoCollection[m_DBServerName+"@" + m_AccId + "@" + m_AccYear];
            }
            // The cache test is a case-sensitive substring search in the stored comma list. An id
            // not found there triggers a full reread.
            if (accountinfo==null||accountinfo.LangDefine == null || accountinfo.LangDefine.Length==0 || !accountinfo.LangDefine.Contains(LanguageID))
            {
                SqlCommand myCommand = new SqlCommand();
                Boolean flag = false;//是否存在该语言编码
                String Define = String.Empty;//语言编码
                String DefineName = String.Empty;//语言编码对应的名称
                myCommand.Connection = m_Conn;
                try
                {
					myCommand.CommandText = "select LocaleID,Name from U8LangDefine ";
                    SqlDataReader readerLang = myCommand.ExecuteReader();
                    while (readerLang.Read())
                    {
                        String LanguageId = (String)readerLang["LocaleID"];
                        // Matching ignores case; every row is still read to build the full lists.
                        if (LanguageID.ToLower().Equals(LanguageId.ToLower()))
                        {
                            flag = true;
                        }
                        Define += "," + LanguageId;
                        DefineName += "," + (String)readerLang["Name"];
                    }
                    readerLang.Close();
                    String c = ",";
                    Define = Define.TrimStart(c.ToCharArray());
                    DefineName = DefineName.TrimStart(c.ToCharArray());
                    // The list is cached before the throw below, so a later login with a listed id
                    // can skip the query. For rows A/Alpha and B/Beta, Define is "A,B" and
                    // DefineName "Alpha,Beta", which is shown in the error.
                    accountinfo.LangDefine = Define;
                    m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear] = accountinfo;
                    if (!flag)
                    {
                        Object[] rparam = { m_AccId, DefineName };
                        throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError
                            (U8ResService.GetResFormatStringEx("U8.AA.LoginBO.NotExistLanguageID",rparam),
                        "U8.AA.LoginBO.NotExistLanguageID", rparam);
                    }
                }
                catch (SqlException e)
                {
                    throw new ApplicationException(e.Message);
                }
            }
        }
        /// <summary>
        /// 验证Demo的合法性
        /// </summary>
        /// <param name="dataSource">dataSource串</param>
        /// <param name="SubId">产品线代码</param>
        /// <returns>Demo合法性的结果</returns>
        internal Boolean DemoInvalidate(String dataSource,String SubId)
        {
            ValidateDemo voDemo = new ValidateDemo(m_Conn);
            voDemo.AccID = m_AccId;
            // For "EB" in any case, a dataSource ending in "@#" returns true without any check;
            // other values ask ValidateDemo.is_EB_Expired.
            if (StringComparer.OrdinalIgnoreCase.Equals(SubId,"EB"))
            {
                if (dataSource.EndsWith("@#"))
                {
                    return true;
                }
                else
                {
                    return voDemo.is_EB_Expired();
                }
            }
            else
            {
                return voDemo.DemoInvalidate(dataSource);
            }

        }
        /// <summary>
        /// 清除账套信息缓存
        /// </summary>
        public static void ClearCache()
        {
            // Removes the entries of every server and account, not just this instance's.
            m_AccountInfoCollection.Clear();
        }

        internal String PreVersion()
        {
            AccountInfoHead accountinfo = new AccountInfoHead();
            if (m_AccountInfoCollection.ContainsKey(m_DBServerName + "@" + m_AccId + "@" + m_AccYear))
            {
                accountinfo = (AccountInfoHead)m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear];
            }
            // A cached PreVersion skips all the reads below, and the cached SysUpgradeDate is
            // returned.
            if (accountinfo == null || String.IsNullOrEmpty(accountinfo.PreVersion))
            {
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = m_Conn;
                try
                {
                    myCommand.CommandText = "select iSysID from ufsystem..ua_Account with (nolock) where cacc_id=@cacc_id";
                    myCommand.Parameters.Add("@cacc_id", SqlDbType.NVarChar).Value = m_AccId;
                    String sSysID = null;
                    SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    if (reader.Read())
                    {
                        // sSysID stays null when the account row is missing. A non-null string
                        // compares greater than null, so the check below then always throws.
                        sSysID = reader["iSysID"] is DBNull ? "" : (String)reader["iSysID"];
                    }
                    reader.Close();

                    myCommand.CommandText = "SELECT cValue FROM  AccInformation with (nolock) " +
                                             "WHERE cSysID='AA' AND cName ='cImpV'";

                    reader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    if (reader.Read())
                    {
                        String c = (String)reader["cValue"];
                        //解密
                        String dec = String.Empty;
                        Common.OldDecode(c.ToCharArray(), ref dec);
                        // The decoded cImpV must split into exactly two comma-separated parts. The
                        // first must equal the account's iSysID, and the second becomes
                        // PreVersion.
                        String[] dbSysIdCurrentDate = dec.Split(',');//cImpV
                        if (dbSysIdCurrentDate.Length != 2 || dbSysIdCurrentDate[0].CompareTo(sSysID) != 0)
                        {
                            Object[] rparam = { m_AccId, m_AccYear };
                            throw new selsaro.VariousTech.securityAndCreditIdentity.CustomError
                                (U8ResService.GetResFormatStringEx("U8.AA.LoginBO.UnequalVersion", rparam),
                            "U8.AA.LoginBO.UnequalVersion", rparam);
                        }
                        accountinfo.PreVersion = dbSysIdCurrentDate[1];
                        reader.Close();

                        myCommand.CommandText = "SELECT cValue from ufsystem..ua_information with (nolock) WHERE cSysId = 'AA' AND cName = 'cSysSPS'";

                        reader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                        if (reader.Read())
                        {
                            accountinfo.SPS = (String)reader["cValue"];
                        }
                        reader.Close();

                        myCommand.CommandText = "SELECT cValue from ufsystem..ua_information with (nolock) WHERE cSysID='AA' AND cName ='cSysV'";

                        reader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                        if (reader.Read())
                        {
                            // dec is reused here, so after this line it holds the decoded cSysV
                            // rather than cImpV.
                            Common.OldDecode(((String)reader["cValue"]).ToCharArray(), ref dec);
                            accountinfo.SysUpgradeDate = dec;
                        }
                        log.WarnFormat("accinfo:pre={0},date={1},cImpV={2}", accountinfo.PreVersion, accountinfo.SysUpgradeDate, dec);

                        // Cached only when the cImpV row exists. Without it nothing is stored, and
                        // the SysUpgradeDate of a fresh AccountInfoHead is returned.
                        m_AccountInfoCollection[m_DBServerName + "@" + m_AccId + "@" + m_AccYear] = accountinfo;
                    }

                    reader.Close();
                }

                catch (SqlException e)
                {
                    throw new ApplicationException(e.Message);
                }
            }

            // Returns the decoded system upgrade date, not PreVersion.
            return accountinfo.SysUpgradeDate;
        }



        public  Boolean IsMultiFactoryEnable()
        {
            // Uses a separate connection on the same stripped connection string, so m_Conn is left
            // untouched. The using block disposes it even when the query throws.
            using (SqlConnection con = new SqlConnection(source))
            {
                con.Open();
                Boolean b = Convert.ToBoolean(new SqlCommand("SELECT dbo.MultiFactoryEnable()", con).ExecuteScalar());
                con.Close();
                return b;
            }
        }

        public Boolean DemoInvalidateEM(String dataSource)
        {
            // Unlike DemoInvalidate, this has no SubId branch and always uses
            // ValidateDemo.DemoInvalidateEM.
            ValidateDemo voDemo = new ValidateDemo(m_Conn);
            voDemo.AccID = m_AccId;
            return voDemo.DemoInvalidateEM(dataSource);

        }
    }
}
