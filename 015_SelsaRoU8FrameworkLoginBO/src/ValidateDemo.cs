/*
 * Decides whether the database behind an open SQL Server connection holds more than a couple of
 * months of real business activity. DemoInvalidate returns true when it does, and also when the
 * data-source name ends in "@#". It finds every private instance method of the class by
 * reflection, runs each against the shared connection, and stops at the first that scores above
 * MAXMONTH. Most of these methods score one module in one of three ways: the month span between
 * its earliest and latest dates plus one, a day span above MAXDAY mapped to 3, or a record count
 * over a threshold mapped to 3 or 4. Verdicts are cached in a static table keyed by server name
 * and database id, and are reused for up to an hour while the database's @@DBTS fingerprint is
 * unchanged.
 */
using System;
using System.Data.SqlClient;
using selsaro.VariousTech.securityAndCreditIdentity;
using System.Collections;
using System.Reflection;
using System.Linq;
using System.Threading;

namespace SelsaRo.U8.Framework.Login.BO
{
	/// <summary>
	/// DemoInvalidate picks up and invokes, with no arguments, every private instance method
	/// declared here. So a new private method must take no parameters and return int, and any
	/// private helper added to this class would also be run as a module check.
	/// </summary>
	internal class ValidateDemo
	{
		/// <summary>
		/// Written to only when a module check pushes DemoInvalidate's result to true, recording
		/// which method crossed the threshold and its score.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ValidateDemo));

		//cache of fingerprint of demo
		private static Hashtable m_DemoCollection;

		/// <summary>
		/// Every query in the class runs on this connection. Nothing here opens or closes it, so
		/// the caller must pass it already open and keep it open for the whole validation.
		/// </summary>
		private SqlConnection m_Conn;

		#region Module const
		/// <summary>
		/// Uppercase hex digits indexed by nibble value (0 to 15) in ToHexString.
		/// </summary>
		private static char[] hexDigits = {'0', '1', '2', '3', '4', '5', '6', '7',
                               '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
		/// <summary>
		/// A module score above 2 makes DemoInvalidate return true. Month-span checks reach 3 when
		/// their dates touch three calendar months, for example January and March.
		/// </summary>
		private const int MAXMONTH = 2;
		/// <summary>
		/// Day spans greater than 60 are mapped to score 3, which is above MAXMONTH. A span of
		/// exactly 60 days maps to 0.
		/// </summary>
		private const int MAXDAY = 60;
		#endregion

		public string AccID { set{this.m_AccID=value;} }

		private string m_AccID;
		/// <summary>
		/// 初始化ValidateDemo 类的新实例
		/// </summary>
		/// <param name="conn"></param>
		public ValidateDemo(SqlConnection conn)
		{
			this.m_Conn = conn;
			// The cache table is static and shared by all instances. CompareExchange installs the
			// new Hashtable only if the field is still null, so constructors racing on different
			// threads end up sharing one table rather than one replacing the other's entries.
			if (m_DemoCollection == null)
				Interlocked.CompareExchange<Hashtable>(ref m_DemoCollection, new Hashtable(), null);
		}
		#region ModuleUsed
		/// <summary>
		/// GL
		/// </summary>
		/// <returns></returns>
		private int GL_UsedMonth()
		{
			// iyear*12+iperiod turns each year and period into one running month number, so max
			// minus min plus one is the inclusive span. Example: 2020 period 11 gives 24251 and
			// 2021 period 1 gives 24253, so the result is 3.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Only periods 1 to 12 count; rows with any other period number are ignored by
				// both MIN and MAX.
				cmd.CommandText =
					"SELECT Min(iyear*12+iperiod) AS MinPeriod, Max(iyear*12+iperiod) AS MaxPeriod From GL_accvouch with(nolock)"
					+ " WHERE iperiod>=1 And iperiod<=12";
				SqlDataReader dr = cmd.ExecuteReader();
				// An empty voucher table still yields one row, holding NULLs, so both columns are
				// tested and the result stays 0.
				if (dr.Read() && !(dr["MaxPeriod"] is DBNull) && !(dr["MinPeriod"] is DBNull))
				{
					//get the total period records
					intReturn = int.Parse(dr["MaxPeriod"].ToString()) - Convert.ToInt16(dr["MinPeriod"].ToString()) + 1;
				}
				dr.Close();
			}
			catch (SqlException e)
			{
				// Only the message survives; the SqlException itself is dropped. DemoInvalidate
				// then wraps this ApplicationException again into a CustomError. Every module
				// method below follows the same pattern.
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}

		/// <summary>
		///FA
		/// </summary>
		/// <returns></returns>
		private int FA_UsedMonth()
		{
			// Same running-month arithmetic as GL_UsedMonth, here over fa_Total with no period
			// filter. An empty table leaves 0.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT MAX(iyear*12+iPeriod) as End_Period,MIN(iyear*12+iPeriod) as Start_Period FROM fa_Total with(nolock)";
				SqlDataReader dr = cmd.ExecuteReader();
				if (dr.Read() && !(dr["End_Period"] is DBNull) && !(dr["Start_Period"] is DBNull))
				{
					intReturn = int.Parse(dr["End_Period"].ToString()) - int.Parse(dr["Start_Period"].ToString()) + 1;
				}
				dr.Close();
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		///WA
		/// </summary>
		/// <returns></returns>
		private int WA_UsedMonth()
		{
			// The score is a count of distinct iMonth values rather than a span, so three
			// different months anywhere in WA_GZData exceed MAXMONTH. COUNT returns 0 rather than
			// NULL on an empty table, which lets the result be cast straight to int.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT Count(distinct iMonth)  FROM WA_GZData with(nolock)";
				intReturn = (int)cmd.ExecuteScalar();
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// FD
		/// </summary>
		/// <returns></returns>
		private int FD_UsedMonth()
		{
			// Day-span check on FD_AccSum.dbill_date: over MAXDAY scores 3, anything else scores
			// 0, including an empty table.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(day,min([dbill_date]),max([dbill_date])) as date1 from FD_AccSum with(nolock)";
				// ExecuteScalar runs twice here, once for the NULL test and once for the value, so
				// the query reaches the server twice. The same pattern repeats throughout the
				// class.
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn = intReturn > MAXDAY ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		///SA
		/// </summary>
		/// <returns></returns>
		private int SA_UsedMonth()
		{
			// Month span of DispatchList rows with bfirst=0, plus one. An empty set gives NULL,
			// then 0, then 1, which stays under MAXMONTH.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(month,min([dDate]),max([dDate])) as date1 from DispatchList with(nolock) where bfirst=0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				// The plus one makes the span inclusive: a January date and a March date differ by
				// 2 months and score 3.
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// 成本
		/// </summary>
		/// <returns></returns>
		private int CA_UsedMonth()
		{
			// Measures from the module's configured start month to the last calculated period held
			// in ca_cbsys.iCalculate.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				int intUseFirstMonth = 0;
				int intUseFirstYear = 0;
				int intUseLastPeriod = 0;
				int intUseLastYear = 0;
				// ISNULL turns a NULL setting into an empty string. SQL Server reads that as
				// 1900-01-01, giving month 1 here and year 1900 in the next query.
				cmd.CommandText = "select month(isnull(cvalue,'')) from accinformation with(nolock) where cname=N'dStartDate' and csysid=N'ca' ";
				intUseFirstMonth = (int)cmd.ExecuteScalar();
				cmd.CommandText = "select year(isnull(cvalue,'')) from accinformation with(nolock) where cname=N'dStartDate' and csysid=N'ca' ";
				intUseFirstYear = (int)cmd.ExecuteScalar();

				// iCalculate packs year and period as year*100+period. For example, 202102 is
				// split below into year 2021 and period 2.
				cmd.CommandText = "select iCalculate from ca_cbsys";
				intUseLastPeriod = cmd.ExecuteScalar() is DBNull ? 0 : Convert.ToInt32(cmd.ExecuteScalar());
				// Zero means no period has been calculated. The last year is then taken as the
				// start year and the last period stays 0, so the result is 1 minus the start
				// month, which is at most 0.
				if (intUseLastPeriod == 0)
				{
					intUseLastYear = intUseFirstYear;
				}
				else
				{
					intUseLastYear = intUseLastPeriod / 100;
					intUseLastPeriod = intUseLastPeriod % 100;
				}

				// Worked example: start 2020-11 and iCalculate 202102 give (2021-2020)*12+2-11 =
				// 3, plus one = 4.
				intReturn = (intUseLastYear - intUseFirstYear) * 12 + intUseLastPeriod - intUseFirstMonth;
				intReturn++;

			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// AR
		/// </summary>
		/// <returns></returns>
		private int AR_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Month span of AR rows in Ar_Detail with a positive period, plus one.
				// AP_UsedMonth below does the same over Ap_Detail.
				cmd.CommandText = "SELECT datediff(month,min(dregdate),max(dregdate)) as date1 From Ar_Detail with(nolock) WHERE cFlag='AR' and iPeriod>0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// AP
		/// </summary>
		/// <returns></returns>
		private int AP_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min(dregdate),max(dregdate)) as date1 From Ap_Detail with(nolock) WHERE cFlag='AP' and iPeriod>0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// IA
		/// </summary>
		/// <returns></returns>
		private int IA_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Collects dDate from six rdrecord tables. It keeps only rows whose bIAFirst,
				// bPUFirst, bIsSTQc and bomfirst flags are all 0 or NULL. UNION ALL keeps
				// duplicates, which has no effect on MIN and MAX.
				string dDateSQL = "select dDate from rdrecord01 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 "
					+ " union all "
					+ " select dDate from rdrecord08 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 "
					+ " union all "
					+ " select dDate from rdrecord09 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 "
					+ " union all "
					+ " select dDate from rdrecord10 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 "
					+ " union all "
					+ " select dDate from rdrecord11 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 "
					+ " union all "
					+ " select dDate from rdrecord32 with(nolock) WHERE isnull(bIAFirst,0)=0 AND isnull(bPUFirst,0)=0 AND isnull(bIsSTQc,0)=0 and isnull(bomfirst,0) =0 ";
				// The span covers the combined set, so the earliest date may come from one table
				// and the latest from another.
				cmd.CommandText = "SELECT datediff(month,min([dDate]),max([dDate])) as date1 FROM (" + dDateSQL + ") as rdrecord ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// PU
		/// </summary>
		/// <returns></returns>
		private int PU_UsedMonth()
		{
			// Checks three sources in order and returns as soon as one exceeds MAXMONTH. If none
			// does, the score of the last query is returned, not the largest of the three.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([dPODate]),max([dPODate])) as date1 FROM PO_Pomain with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// The business type excluded here is exactly the one OM_UsedMonth counts, so the
				// two methods split PU_ArrivalVouch between them.
				cmd.CommandText = "SELECT datediff(month,min([dDate]),max([dDate])) as date1 FROM PU_ArrivalVouch with(nolock) where cbustype <>'委外加工'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// Only invoices with cSource N'采购' and neither the original nor the first flag set
				// count here. OM_UsedMonth applies the same flags with N'委外'.
				cmd.CommandText = "SELECT datediff(month,min([dPBVDate]),max([dPBVDate])) as date1 FROM PurBillVouch with(nolock) where isnull(bOriginal,0)=0 and isnull(bFirst,0)=0 and cSource=N'采购'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// PM
		/// </summary>
		/// <returns></returns>
		private int PM_UsedMonth()
		{
			// Same early-return chain as PU_UsedMonth, over Pm_PriElementvouch, Pm_RecordIn and
			// then PM_ItemCost.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(month,min([dDate]),max([dDate])) as date1 from Pm_PriElementvouch with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dDate]),max([dDate])) as date1 FROM Pm_RecordIn with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				//当iamount,iFINamount,iWIPAmount>0 时 iPeriod%1000 为进行的期末处理的月份 
				cmd.CommandText =
					"SELECT (isnull(max(iPeriod),0)/1000-isnull(min(iPeriod),0)/1000)*12+isnull(max(iPeriod),0)%1000-isnull(min(iPeriod),0)%1000 from PM_ItemCost with(nolock) where (iAmount>0 or iFINAmount>0 or iWIPAmount>0) and iperiod%1000>0";
				// iPeriod holds year*1000+month, so (max/1000 - min/1000)*12 + max%1000 - min%1000
				// is the month distance. Example: max 2021003 and min 2020011 give 12+3-11 = 4,
				// plus one = 5. With no matching rows, ISNULL makes both ends 0, the scalar is 0,
				// and the score is 1.
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}

			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// NB
		/// </summary>
		/// <returns></returns>
		private int NB_UsedMonth()
		{
			// Two day-span checks, nb_payment and then NB_Private, each mapped to 3 above MAXDAY
			// or else 0. The early return skips the second query when the first already scores 3.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(day,min([dbilldate]),max([dbilldate])) as date1 from nb_payment with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "select datediff(day,min([dbilldate]),max([dbilldate])) as date1 from NB_Private with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// Quality Management
		/// </summary>
		/// <returns></returns>
		private int QM_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// The month span of qmcheckvoucher is tried first. If it isn't over MAXMONTH, the
				// FM query below decides the score.
				cmd.CommandText = "SELECT datediff(month,min([ddate]),max([ddate])) as date1 FROM qmcheckvoucher with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// Each of the six FM tables contributes its own min and max dtdate for bType=1
				// rows. The outer query takes the earliest minimum and the latest maximum, so one
				// table's start and another's end can form the span.
				cmd.CommandText = "SELECT datediff(month,min([MinDate]),max([MaxDate])) as date1 FROM (select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_Finance with(nolock) where bType=1 union all select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_Stock with(nolock) where bType=1 union all select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_CrBill with(nolock) where bType=1 union all select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_Partner with(nolock) where bType=1 union all select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_Deposit with(nolock) where bType=1 union all select max(dtdate) as MaxDate,min(dtdate) as MinDate from FM_Assure with(nolock) where bType=1 ) a";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// TransferInvoice
		/// </summary>
		/// <returns></returns>
		private int TI_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = this.m_Conn;
			try
			{
				// The existence guard means that when TI_Invoice is missing, the batch produces no
				// result set and ExecuteScalar returns null.
				cmd.CommandText = @"IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[TI_Invoice]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
                                    begin
                                             SELECT datediff(DAY,min([dDate]),max([dDate])) as date1 
                                             FROM (
                                          
                                               select kprq dDate from TI_Invoice with(nolock) 
                                   
                                             ) as TI_Invoice
                                    end";
				object ret = cmd.ExecuteScalar();
				// Null covers the missing table. DBNull from an empty table turns into an empty
				// string through ToString. Both cases return 0.
				if (ret == null || ret.ToString() == "")
					return 0;
				// What remains is a day count; more than 60 days scores 3.
				if ((int)ret > MAXDAY) return 3;
				return 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
		}
		/// <summary>
		/// Cash Flow Direct Arrangement
		/// </summary>
		/// <returns></returns>
		private int FM_UsedMonth()
		{
			// Four FM sources are checked in order with early return. When none exceeds MAXMONTH,
			// the score of the last query, FM_Plan, is returned.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([dtForeDate]),max([dtForeDate])) as date1 FROM FM_ForeCashDef with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dtCKDate]),max([dtCKDate])) as date1 FROM FM_NBCKD with(nolock) where iQC=0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dtJKDate]),max([dtJKDate])) as date1 FROM FM_NBJKD with(nolock) where iQC=0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dtDate]),max([dtDate])) as date1 FROM FM_Plan with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// Budget  management
		/// </summary>
		/// <returns></returns>
		private int BG_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Not time-based: more than 10 distinct cItemCode values in BG_FormBGDatas scores
				// 3, otherwise 0.
				cmd.CommandText = "select count(distinct cItemCode)  as BgItems from dbo.BG_FormBGDatas with(nolock)";
				intReturn = (int)cmd.ExecuteScalar();
				intReturn = intReturn > 10 ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// Profit Analysis
		/// </summary>
		/// <returns></returns>
		private int PA_UsedMonth()
		{
			// Measures from the configured dPAPeriodDate to the latest result date, rather than
			// from the earliest to the latest row.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			string cDate = "";
			cmd.Connection = this.m_Conn;
			try
			{
				//获取启用日期
				cmd.CommandText = "SELECT ISNULL(cValue,'')AS cValue  FROM accinformation with (nolock) WHERE csysid='PA' and cName='dPAPeriodDate'";
				// If the setting row is missing, ExecuteScalar returns null and cDate stays null.
				// Null passes the empty-string test below and is sent as an empty-string
				// parameter.
				cDate = (string)cmd.ExecuteScalar();
				if (cDate != "")
				{
					// The parameter is added once and serves both queries, because changing
					// CommandText leaves the command's Parameters collection in place.
					cmd.Parameters.AddWithValue("@cDate", cDate ?? string.Empty);
					cmd.CommandText = "SELECT datediff(month,@cDate,max([DDATE])) as date1 FROM ATPResultMain with(nolock)";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					// Example: a start date of 2021-01-15 and a latest DDATE of 2021-03-02 give
					// DATEDIFF 2, plus one = 3. When the setting is an empty string, no query runs
					// and the method returns 0.
					intReturn++;
					if (intReturn > 2)
					{
						return intReturn;
					}
					cmd.CommandText = "SELECT datediff(month,@cDate,max([DCALCULATEDATE])) as date1 FROM SQ_SQRESULTMAIN with(nolock)";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					intReturn++;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// Outsourcing Management
		/// </summary>
		/// <returns></returns>
		private int OM_UsedMonth()
		{
			// Same three-step chain as PU_UsedMonth over the outsourcing side: OM_MOMain, arrival
			// vouchers of the one business type PU_UsedMonth excludes, and invoices with cSource
			// N'委外'.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([dDate]),max([dDate])) as date1 FROM OM_MOMain with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dDate]),max([dDate])) as date1 FROM PU_ArrivalVouch with(nolock) where cbustype =N'委外加工'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dPBVDate]),max([dPBVDate])) as date1 FROM PurBillVouch with(nolock) where isnull(bOriginal,0)=0 and isnull(bFirst,0)=0 and cSource=N'委外'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// EXPENSE
		/// </summary>
		/// <returns></returns>
		private int NE_UsedMonth()
		{
			// Day span of NE_ExpenVouch expense dates: over MAXDAY scores 3, else 0.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(day,min([ExpenseDate]),max([ExpenseDate])) as date1 from NE_ExpenVouch with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				//计数天数
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// CRM
		/// </summary>
		/// <returns></returns>
		private int CS_UsedMonth()
		{
			// Returns 3 as soon as either CRM table spans more than 60 days, else 1. Both 0 and 1
			// stay under MAXMONTH, so returning 1 instead of 0 doesn't change DemoInvalidate's
			// verdict.
			SqlCommand cmd = new SqlCommand();
			int maxDay = (int)MAXDAY; //crm 超过60天的签约时间判断为用户
			int max = 3;
			int min = 1;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = @" select datediff(day,min([dprestartdate]),max([dprestartdate])) as date1 from crm_opportunity with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > maxDay)
				{
					return max;
				}
				cmd.CommandText = @" select datediff(day,min([dPlanBegindate]),max([dPlanBegindate])) as date1 from crm_activities with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > maxDay)
				{
					return max;
				}

				return min;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
		}
		/// <summary>
		/// HS
		/// </summary>
		/// <returns></returns>
		private int WH_UsedMonth()
		{
			// Day span of UA_Voucher dates: over MAXDAY scores 3, else 0.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(day,min([dtvoucherdate]),max([dtvoucherdate])) as date1 from UA_Voucher with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				//计数天数
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// EQ
		/// </summary>
		/// <returns></returns>
		private int EQ_UsedMonth()
		{
			// 30 or more EQ_EQData rows scores 3 at once. Otherwise four EQ tables are checked for
			// month span in order, returning the first score over MAXMONTH or else the last
			// table's score.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT Count(*) as RecNum FROM EQ_EQData with(nolock) ";
				intReturn = (int)cmd.ExecuteScalar();
				if (intReturn >= 30)
				{
					intReturn = 3;
				}
				else
				{
					cmd.CommandText = "SELECT datediff(month,min([dtDate]),max([dtDate])) as date1 FROM EQ_WorkPlan with(nolock) ";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					intReturn++;
					if (intReturn > 2)
					{
						return intReturn;
					}
					cmd.CommandText = "SELECT datediff(month,min([dtDate]),max([dtDate])) as date1 FROM EQ_Work with(nolock) ";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					intReturn++;
					if (intReturn > 2)
					{
						return intReturn;
					}
					cmd.CommandText = "SELECT datediff(month,min([dtDate]),max([dtDate])) as date1 FROM EQ_Run with(nolock) ";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					intReturn++;
					if (intReturn > 2)
					{
						return intReturn;
					}
					cmd.CommandText = "SELECT datediff(month,min([dtDate]),max([dtDate])) as date1 FROM EQ_Trouble with(nolock) ";
					intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
					intReturn++;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// CM
		/// </summary>
		/// <returns></returns>
		private int CM_UsedMonth()
		{
			// Two month-span checks: CM_QContractNoVary first, then CM_Balance rows with intPre=0
			// when the first stays under MAXMONTH.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([strSetupDate]),max([strSetupDate])) as date1 FROM CM_QContractNoVary with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(month,min([dtProduceDate]),max([dtProduceDate])) as date1 FROM CM_Balance with(nolock) where intPre=0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}

		/// <summary>
		/// Company
		/// </summary>
		/// <returns></returns>
		private int CR_UsedMonth()
		{
			// More than five rows in company scores 3, otherwise 0.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select count(*) from company with(nolock) ";
				if ((int)cmd.ExecuteScalar() > 5)
				{
					intReturn = 3;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		///EX
		/// </summary>
		/// <returns></returns>
		private int EX_UsedMonth()
		{
			// A single month span of ex_order plus one. The early return inside yields the same
			// value the final return would. IM_UsedMonth below does the same over im_order.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([ddate]),max([ddate])) as date1 FROM ex_order with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		///IM
		/// </summary>
		/// <returns></returns>
		private int IM_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([ddate]),max([ddate])) as date1 FROM im_order with(nolock) ";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
				if (intReturn > 2)
				{
					return intReturn;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// SR
		/// </summary>
		/// <returns></returns>
		private int SR_UsedMonth()
		{
			// Four day-span checks on the creation and request dates of SR_ServiceRequest and
			// SR_ServiceBill. The first span over 60 days returns 3; if none is, the result is 1.
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = this.m_Conn;
			int intMaxDay = (int)MAXDAY;
			int intElse = 3;
			int intTrivial = 1;
			try
			{
				//服务登记单
				cmd.CommandText = @" select datediff(day,min(dCreatedDate),max(dCreatedDate)) as date1 from SR_ServiceRequest with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > intMaxDay)
				{
					return intElse;
				}
				cmd.CommandText = @" select datediff(day,min(dReqDate),max(dReqDate)) as date1 from SR_ServiceRequest with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > intMaxDay)
				{
					return intElse;
				}
				//服务单
				cmd.CommandText = @" select datediff(day,min(dCreatedDate),max(dCreatedDate)) as date1 from SR_ServiceBill with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > intMaxDay)
				{
					return intElse;
				}
				cmd.CommandText = @" select datediff(day,min(dReqDate),max(dReqDate)) as date1 from SR_ServiceBill with(nolock) ";
				if ((cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar()) > intMaxDay)
				{
					return intElse;
				}

				return intTrivial;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
		}
		/// <summary>
		/// Chemical Industry
		/// </summary>
		/// <returns></returns>
		private int HY_UsedMonth()
		{
			// Day span of HY_MoMain. The value is parsed from its text form rather than cast, then
			// mapped to 3 above MAXDAY or else 0.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select datediff(day,min([ddate]),max([ddate])) as date1 from HY_MoMain with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : int.Parse(cmd.ExecuteScalar().ToString());
				intReturn = intReturn > MAXDAY ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// SC
		/// </summary>
		/// <returns></returns>
		private int SC_UsedMonth()
		{
			// The first query takes the day span of cn_acctbook entries dated on or after their
			// own account's CreateDate, found by a correlated subquery on cn_acctinfo.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Setup Account
				cmd.CommandText = "select datediff(day,min([AcctDate]),max([AcctDate])) as date1 from cn_acctbook with(nolock) where AcctDate >= (select CreateDate from cn_acctinfo where id = cn_acctbook.acctid)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// ContractAccount
				cmd.CommandText = "select datediff(day,(select min(ParaValue) from cn_AcctParam with(nolock) where ParaName='NoteBegin'),(select max(ParaValue) from cn_AcctParam where ParaName='NoteEnd') ) as date1";
				// The second query has no FROM clause. It spans from the smallest NoteBegin value
				// to the largest NoteEnd value in cn_AcctParam. A missing value on either side
				// gives DBNull and a score of 0.
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		///BOM
		/// </summary>
		/// <returns></returns>
		private int BO_UsedMonth()
		{
			// More than 100 bom_bom rows scores 4, the only check that returns 4. DemoInvalidate
			// treats any value above MAXMONTH alike.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "Select count(*) As BomCount From bom_bom";
				intReturn = (int)cmd.ExecuteScalar();
				intReturn = intReturn > 100 ? 4 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// 库存管理
		/// </summary>
		/// <returns></returns>
		private int KC_UsedMonth()
		{
			// Month span of hy_barcodemain creation dates, plus one.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "SELECT datediff(month,min([createdate]),max([createdate])) as date1 FROM hy_barcodemain with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// CRM3.0
		/// </summary>
		/// <returns></returns>
		private int CRM_UsedMonth()
		{
			// Six day-span checks across the tc_ tables, NE_CostApply and HY_DZ_BorrowOut. Each
			// scores 3 above MAXDAY, and the method returns at the first 3.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// This span runs from the earliest create_time to the latest modify_time, two
				// different columns.
				cmd.CommandText = "SELECT datediff(day,min([create_time]),max([modify_time])) as date1 FROM tc_activity with(nolock) WHERE actvt_id != 0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(day,min([start_date]),max([start_date])) as date1 FROM tc_opportunity with(nolock) WHERE optnty_id != 0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(day,min([dispatchdate]),max([dispatchdate])) as date1 FROM tc_worksheet with(nolock) WHERE ws_id != 0";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// For campaigns, the span runs from the earlier of the minimum create_time and
				// minimum start_date to the later of the two maximums. Style 120 renders dates as
				// yyyy-mm-dd hh:mi:ss text, whose text order matches time order, so the CASE
				// comparisons pick the right ends.
				cmd.CommandText = "select datediff(day,mindate,maxdate) as date1 from ( select"
					+ " case when t.min0>=t.min1 then t.min1 else t.min0 end as mindate,"
					+ "case when t.max0>=t.max1 then t.max0 else t.max1 end as maxdate"
					+ " from ( SELECT"
					+ " MIN( CONVERT(VARCHAR,create_time,120) ) as min0,"
					+ "MIN( CONVERT(VARCHAR,start_date, 120) ) as min1,"
					+ "MAX( CONVERT(VARCHAR,modify_time,120) ) as max0,"
					+ "MAX( CONVERT(VARCHAR,start_date, 120) ) as max1"
					+ " FROM tc_campaign WHERE cmpg_id != 0 ) t ) t2";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(day,min([ApplyDate]),max([ApplyDate])) as date1 FROM NE_CostApply with(nolock)";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				// Rows whose ccreatetype is N'期初单据' are left out of this span.
				cmd.CommandText = "SELECT datediff(day,min(ddate),max(ddate)) as date1 FROM HY_DZ_BorrowOut with(nolock) where ccreatetype<>N'期初单据'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
				if (intReturn > 2)
				{
					return intReturn;
				}
				cmd.CommandText = "SELECT datediff(day,min(request_time),max(request_time)) as date1 FROM tc_service with(nolock) where obj_type=51";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn = intReturn > MAXDAY ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		//B2C，NEW电商
		private int EB_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Month span of EB_Trade creation dates, plus one. It counts only trades whose
				// shop's platform is none of the three listed values. is_EB_Expired calls this
				// directly as well.
				cmd.CommandText = "select datediff(month,min([created]),max([created])) as date1  from EB_Trade t with(nolock)  inner join eb_shop p on p.oid = t.cshopid and p.cebplatform <> 'udh' AND p.cEBPlatform <> 'umall' AND p.cEBPlatform <> 'yilian'";
				intReturn = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				intReturn++;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// More than 5000 rows in vm_member scores 3, otherwise 0.
		/// </summary>
		private int VM_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				cmd.CommandText = "select count(*) from vm_member with(nolock)";
				if ((int)cmd.ExecuteScalar() > 5000)
				{
					intReturn = 3;
				}
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		private int FB_UsedMonth()
		{
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;
			try
			{
				// Counts distinct non-empty codes in FB_FormData_Detail. More than 5 departments,
				// or more than 5 items, scores 3 immediately. Otherwise more than 15 budget items
				// scores 3, else 0.
				cmd.CommandText = "select count(*) as iCOunt from (select cDepCode  from FB_FormData_Detail where isnull(cDepCode,N'')<>N'' group by cDepCode) Z ";
				intReturn = (int)cmd.ExecuteScalar();
				// 部门  超过5个
				if (intReturn > 5)
				{
					intReturn = 3;
					return intReturn;
				}
				cmd.CommandText = "select count(*) as iCOunt from (select cItemCode  from FB_FormData_Detail where isnull(cItemCode,N'')<>N'' group by cItemCode) Z";
				intReturn = (int)cmd.ExecuteScalar();
				// 项目 超过5个
				if (intReturn > 5)
				{
					intReturn = 3;
					return intReturn;
				}
				cmd.CommandText = "select count(*) as iCOunt from (select cBgItemCode  from FB_FormData_Detail where isnull(cBgItemCode,N'')<>N'' group by cBgItemCode) Z";
				intReturn = (int)cmd.ExecuteScalar();
				// 预算项目 超过15个
				intReturn = intReturn > 15 ? 3 : 0;
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}
		/// <summary>
		/// dataSource must not be null, since EndsWith is called on it directly. A "@#" suffix
		/// returns true without touching the database. Otherwise a fresh cached verdict is returned
		/// when one exists, or every module check runs and the new verdict is cached.
		/// </summary>
		public bool DemoInvalidate(string dataSource)
		{
			bool isDemo = false;
			//默认使用非演示数据源
			if (dataSource.EndsWith("@#"))
				return true;

			int returnValue = 0;
			CommonParameters cp = new CommonParameters();
			string hashKey = string.Empty;
			// When its queries succeed, readCache fills hashKey and cp.Para1 with the current key
			// and fingerprint even on a miss. writeCache below relies on both.
			if (this.readCache(ref cp, ref hashKey))
			{
				isDemo = cp.Para2;
				return isDemo;
			}
			#region Using Reflection
			// Instance, NonPublic and DeclaredOnly select methods declared in this class itself,
			// and IsPrivate drops the internal ones: readCache, writeCache and ToHexString. In
			// this class that leaves the *_UsedMonth methods, EM_UsedMonth and EB_UsedMonth
			// included.
			var methodInfos =
				from x in GetType().GetMethods(BindingFlags.Instance |
				BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				where x.IsPrivate == true
				select x;
			// Reflection defines no order for GetMethods, so which method first exceeds MAXMONTH,
			// and is logged, can vary. The loop stops there, and the remaining checks are not
			// queried.
			foreach (MethodInfo methodInfo in methodInfos)
			{
				try
				{
					returnValue = (int)methodInfo.Invoke(this, null);
					if (returnValue > MAXMONTH)
					{
						log.DebugFormat("validate demo. method={0}, UsedMonth={1}, MaxMonth={2}", methodInfo.Name, returnValue, MAXMONTH);
						isDemo = true;
						break;
					}
				}
				catch (Exception e)
				{
					// Invoke wraps a method's exception in a TargetInvocationException, so the
					// inner exception carries the module's ApplicationException message. Any such
					// failure aborts the whole validation, and nothing is cached.
					throw new CustomError(U8ResService.GetResStringEx("U8.AA.LoginBO.ExceptionDemo") + e.InnerException.Message, "U8.AA.LoginBO.ExceptionDemo");
				}
			}
			// A false verdict is cached too. A database with little activity is not rechecked
			// until the hour passes or its fingerprint changes.
			this.writeCache(cp, isDemo, hashKey);
			#endregion
			return isDemo;
		}

		#endregion ModuleUsed

		#region DemoValidate
		/// <summary>
		/// Runs only the EM check, with the same "@#" shortcut as DemoInvalidate but with no
		/// caching.
		/// </summary>
		public bool DemoInvalidateEM(string dataSource)
		{
			//默认使用非演示数据源
			if (dataSource.EndsWith("@#"))
				return true;
			return BOOL_EM_UsedMonth();
		}

		/// <summary>
		/// True when EM_UsedMonth scores above MAXMONTH. It queries the database on every call.
		/// </summary>
		public bool BOOL_EM_UsedMonth()
		{
			bool isDemo = false;
			if (EM_UsedMonth() > MAXMONTH)
			{
				isDemo = true;
			}
			return isDemo;
		}
		/// <summary>
		/// True when EB_UsedMonth scores above MAXMONTH, computed fresh on each call without the
		/// cache.
		/// </summary>
		public bool is_EB_Expired()
		{
			bool isDemo = false;
			if (EB_UsedMonth() > MAXMONTH)
			{
				isDemo = true;
			}
			return isDemo;
		}

		/// <summary>
		/// EnterpriseManage
		/// </summary>
		/// <returns></returns>
		private int EM_UsedMonth()
		{
			// Returns 0 unless the product version is at least 13.000 and multi-factory is
			// enabled. Otherwise the score is the largest month span, plus one, over four order
			// types, counting only lines that carry a factory code.
			SqlCommand cmd = new SqlCommand();
			int intReturn = 0;
			cmd.Connection = this.m_Conn;

			try
			{
				// The version test below is an ordinal text comparison, so versions are ordered
				// character by character. For example, "12.000" sorts before "13.000" and the
				// method returns 0.
				string version = Common.GetU8Version();
				// 非 13.0 产品
				if (StringComparer.OrdinalIgnoreCase.Compare(version, "13.000") < 0)
				{
					return 0;
				}

				// 不启用多工厂
				cmd.CommandText = "SELECT dbo.MultiFactoryEnable()";
				object mulitFactoryretu = cmd.ExecuteScalar();
				// A NULL from MultiFactoryEnable is treated as disabled, and the method returns 0.
				if (!(mulitFactoryretu is DBNull ? false : (bool)mulitFactoryretu))
				{
					return 0;
				}

				// 销售订单
				cmd.CommandText =
					"SELECT\r\n" +
					"\t                                    DATEDIFF(MONTH, MIN(SO_SOMain.dDate), MAX(SO_SOMain.dDate)) AS date1\r\n" +
					"                                    FROM SO_SOMain\r\n" +
					"                                    INNER JOIN SO_SODetails\r\n" +
					"\t                                    ON SO_SOMain.ID = SO_SODetails.ID\r\n" +
					"                                    WHERE SO_SODetails.cFactoryCode IS NOT NULL AND SO_SODetails.cFactoryCode != ''";
				// Sales order spans count only orders with at least one detail line whose
				// cFactoryCode is neither NULL nor empty.
				int saveOrder = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				saveOrder++;
				// Unlike the early-return chains elsewhere, all four queries run and the maximum
				// is kept. Example: spans of 0, 2, 1 and 0 months give 1, 3, 2 and 1, so the
				// result is 3. With no factory rows anywhere, each gives 1 and the result is 1.
				intReturn = Math.Max(intReturn, saveOrder);

				// 销售发货单
				cmd.CommandText =
					"SELECT\r\n" +
					"\t                                    DATEDIFF(MONTH, MIN(DispatchList.dDate), MAX(DispatchList.dDate)) AS date1\r\n" +
					"                                    FROM DispatchList\r\n" +
					"                                    INNER JOIN DispatchLists\r\n" +
					"\t                                    ON DispatchList.dlid = DispatchLists.dlid\r\n" +
					"                                    WHERE DispatchLists.cFactoryCode IS NOT NULL AND DispatchLists.cFactoryCode != ''";
				int sendOrder = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				sendOrder++;
				intReturn = Math.Max(intReturn, sendOrder);

				// 采购订单
				cmd.CommandText =
					"SELECT\r\n" +
					"\t                                    DATEDIFF(MONTH, MIN(PO_Pomain.dpodate), MAX(PO_Pomain.dpodate)) AS date1\r\n" +
					"                                    FROM PO_Pomain\r\n" +
					"                                    INNER JOIN PO_Podetails\r\n" +
					"\t                                    ON PO_Pomain.POID = PO_Podetails.POID\r\n" +
					"                                    WHERE PO_Podetails.cFactoryCode IS NOT NULL AND PO_Podetails.cFactoryCode != ''";
				int buyOrder = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				buyOrder++;
				intReturn = Math.Max(intReturn, buyOrder);

				// 生产订单
				cmd.CommandText =
					"SELECT\r\n" +
					"\t                                    DATEDIFF(MONTH, MIN(mom_morder.startdate), MAX(mom_morder.startdate)) AS date1\r\n" +
					"                                    FROM mom_morder\r\n" +
					"                                    INNER JOIN mom_orderdetail\r\n" +
					"\t                                    ON mom_morder.modid = mom_orderdetail.modid\r\n" +
					"                                    WHERE mom_orderdetail.FactoryCode IS NOT NULL AND mom_orderdetail.FactoryCode != ''";
				int buildOrder = cmd.ExecuteScalar() is DBNull ? 0 : (int)cmd.ExecuteScalar();
				buildOrder++;
				intReturn = Math.Max(intReturn, buildOrder);
			}
			catch (SqlException e)
			{
				throw new ApplicationException(e.Message);
			}
			return intReturn;
		}

		#endregion

		#region cached
		/// <summary>
		/// CommP is replaced by the cached entry when the key exists. Para1 holds the fingerprint
		/// text, Para2 the verdict, and Para3 the time it was stored.
		/// </summary>
		internal bool readCache(ref CommonParameters CommP, ref string dbid)
		{
			bool rv = false;
			//Para1: timestamp
			//Para2: Demo or not
			//Para3: accessed time

			SqlCommand cmd = new SqlCommand();
			cmd.Connection = this.m_Conn;
			// Any failure in these queries or casts is swallowed and reported as a miss, so
			// DemoInvalidate simply reruns every check.
			try
			{
				// The key is the server name, a backslash and the numeric database id. Different
				// databases on one server, or same-named databases on different servers, therefore
				// get separate entries.
				cmd.CommandText = "SELECT @@SERVERNAME ";
				dbid = (string)cmd.ExecuteScalar();
				cmd.CommandText = "select DB_id()";
				dbid = dbid + "\\" + cmd.ExecuteScalar().ToString();

				// create fingerprint string
				cmd.CommandText = "select @@DBTS ";
				// @@DBTS is the database's last-used rowversion, which moves forward when rows in
				// rowversion-bearing tables change. A different value means data was written after
				// the entry was cached.
				byte[] timestamp = (byte[])cmd.ExecuteScalar();
				string thistimesamp = "0x" + this.ToHexString(timestamp);
				if (m_DemoCollection[dbid] != null)
				{
					CommP = (CommonParameters)m_DemoCollection[dbid];
					if (CommP.Para1 == thistimesamp)
					{
						// "0.1:0:0" parses as zero days and one hour. A hit needs the same
						// fingerprint and a stored time less than an hour old: an entry written at
						// 10:00 hits on a read at 10:40 and misses at 11:05.
						TimeSpan tp = TimeSpan.Parse("0.1:0:0");
						DateTime dateAccessed = (DateTime)CommP.Para3;
						if (DateTime.Now - tp < dateAccessed)
						{
							rv = true;
						}
					}
				}
				// Set on hits and misses alike, so the entry writeCache stores carries the
				// fingerprint read just now.
				CommP.Para1 = thistimesamp;
			}
			catch
			{
			}
			return rv;
		}

		/// <summary>
		/// Stamps the verdict and the current time onto the entry and stores it under dbid,
		/// replacing any older entry. Errors are swallowed, so a failed write only means the next
		/// call recomputes.
		/// </summary>
		internal void writeCache(CommonParameters CommP, bool isDemo, string dbid)
		{
			try
			{
				CommP.Para2 = isDemo;
				CommP.Para3 = DateTime.Now;
				m_DemoCollection[dbid] = CommP;
			}
			catch
			{

			}
		}

		internal string ToHexString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length * 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				int b = bytes[i];
				chars[i * 2] = hexDigits[b >> 4];
				chars[i * 2 + 1] = hexDigits[b & 0xF];
			}
			return new string(chars);
		}

		#endregion
	} // end of class
}// end of namespace
