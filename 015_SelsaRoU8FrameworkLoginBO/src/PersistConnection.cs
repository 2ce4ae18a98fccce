/*
 * Keeps periodic per-login bookkeeping in static state shared by every instance. Connecting
 * refreshes the key-storage timestamp for a uuid inside an opened LoginService context, then runs
 * two throttled checks. RefreshRightServer queues up to 30 request heads and, at most once per 20
 * minutes, checks the oldest one against the dongle through Common. HandleClientRequest gathers
 * distinct work-station serials and, once per 30-day window after 14:00, picks one at random into
 * m_WorkStationSerialForConnect. WriteLastTimeConnectWeb restarts that window. ThreadValidateDemo
 * runs a single background demo check per process.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using SelsaRo.U8.Framework.ServiceMarkable;
using SelsaRo.U8.Framework.LoginContext;
using selsaro.VariousTech.securityAndCreditIdentity;
using System.Data.SqlClient;
using System.Data.SqlTypes;



namespace SelsaRo.U8.Framework.Login.BO
{
	/// <summary>
	/// PersistConnection 的摘要说明。
	/// </summary>
	[ServiceVisible(true)]
	public class PersistConnection
	{
		//发送软件狗判断信号的数量
		internal static int m_iHavedSoftdog = 1;

		/// <summary>
		/// 软件狗合法标识
		/// </summary>
		internal static bool IsLegalSoftDog = true;

		/// <summary>
		/// 读取加密锁的次数，读超过20次自动不再读
		/// </summary>
		internal static int m_ReadSoftdogCount = 0;


		/// <summary>
		///  读软件狗的最近时间
		/// </summary>
		private static DateTime m_LastTimeReadDog = DateTime.Now;

		/// <summary>
		/// 最近一次连接网站的最近时间
		/// </summary>
		private static DateTime m_LastTimeConnectWeb;

		/// <summary>
		/// 私密客户信息集合
		/// </summary>
		private static LinkedList<ClientRequestHead> m_ClientRequestList = new LinkedList<ClientRequestHead>();

		/// <summary>
		/// 私密客户信息集合
		/// </summary>
		private static List<ClientRequestHead> m_ClientRequestListWithWeb = new List<ClientRequestHead>();

		/// <summary>
		/// Random随机数
		/// </summary>
		private static Random randObj = new Random();

		/// <summary>
		/// 当前登录成功的工作站序列号，用于连接网站
		/// </summary>
		internal static string m_WorkStationSerialForConnect;

        /// <summary>
        /// Guards m_LastTimeConnectWeb, RunOnce, m_ClientRequestListWithWeb and
        /// m_WorkStationSerialForConnect between HandleClientRequest and WriteLastTimeConnectWeb.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Set once a serial has been drawn after 14:00, so that only one draw happens until
        /// WriteLastTimeConnectWeb clears it.
        /// </summary>
        private static bool RunOnce = false;

        /// <summary>
        /// 刷新uuid的时间戳,兼容R8
        /// </summary>
        /// <param name="uuid"></param>
        public void Connecting(String uuid)
        {
            LoginService service = new LoginService();
            try
            {
                // The context is opened before CallKeyStorage is used, and the finally block
                // closes it even when the refresh throws.
                service.OpenContext();
                service.CallKeyStorage().RefreshTimestamp(uuid);
            }
            finally
            {
                service.CloseContext();
            }
        }
        
        /// <summary>
        /// state must be a boxed Int32, otherwise the cast below throws; the context is still
        /// closed by the finally block.
        /// </summary>
        internal void Connecting(UserData userInfo, Object state)
		{
            LoginService service = new LoginService();
            try
            {
                service.OpenContext();
                service.CallKeyStorage().RefreshTimestamp(userInfo.uuid);
                RefreshRightServer(userInfo.RightServer, userInfo.WorkStationSerial, userInfo.ConnString);
                HandleClientRequest(userInfo.WorkStationSerial,(Int32) state);
            }
            finally
            {
                service.CloseContext();
            }
		}


		#region 判断软件狗是否合法
		/// <summary>
		/// 刷新RightServer的最近连接时间
		/// </summary>
		/// <param name="RightServer">正确的服务器</param>
		/// <param name="WorkStationSerial">工作站序列号</param>
		/// <param name="DBServer">数据库服务器</param>
		private void RefreshRightServer(String RightServer, String WorkStationSerial,string DBServer)
		{
			try
			{
				// Requests are queued first, so the list is never empty when First is read below,
				// and the list never grows past 30 entries.
				if (m_ClientRequestList.Count < 30)
				{
					ClientRequestHead obj = new ClientRequestHead(RightServer, WorkStationSerial,DBServer);
					m_ClientRequestList.AddLast(obj);
				}

                //一段时间内读二十次软件狗，判断软件狗合法性
                TimeSpan ts = new TimeSpan(0, 0, 20, 00);
				// A read happens only when 20 minutes have passed since the last one;
				// m_LastTimeReadDog starts at type-initialization time, so the first read waits 20
				// minutes too.
				if (DateTime.Compare(m_LastTimeReadDog.Add(ts), DateTime.Now) <= 0)
				{
					// After 20 reads, or once the dongle is judged illegal, no more reads happen;
					// at most 20 checks take place, at least 20 minutes apart.
					if ((IsLegalSoftDog) && (m_ReadSoftdogCount < 20))
					{
						ClientRequestHead obj = m_ClientRequestList.First.Value;

                        // 调用加密锁接口 剔除标准版和入门版的验证
                        m_iHavedSoftdog = Common.GetSubKeysEx(obj.RightServer, obj.WorkStationSerial, "RC", DateTime.Now.ToString("yyyy-MM-dd"));
						LogService.WriteDebug("m_iHavedSoftdog:" + m_iHavedSoftdog);
						m_ReadSoftdogCount++;
						if (m_iHavedSoftdog > 0)
						{
							IsLegalSoftDog = Common.Ve0r2i9f5y1E1x(obj.RightServer, obj.WorkStationSerial, obj.DBServer);
						}
						else
						{
							IsLegalSoftDog = true;
						}
						// The checked head is dequeued, so each queued request is checked once, in
						// arrival order.
						m_ClientRequestList.RemoveFirst();

					}
					// Stamped even when the read was skipped, which restarts the 20-minute wait;
					// an exception thrown before this line leaves the stamp unchanged, so the next
					// call tries again.
					m_LastTimeReadDog = DateTime.Now;
					LogService.WriteDebug("IsLegalSoftDog=" + IsLegalSoftDog);
				}
			}
			catch (Exception e)
			{
				String Message = e.Message;
				LogService.WriteError("RefreshRightServer"+Message+" "+e.StackTrace);
			}
		}
		#endregion

		#region 判断网站是否需要连接
		/// <summary>
		/// 刷新最近访问数
		/// </summary>
		/// <param name="WorkStationSerial">工作站序列号</param>
		private void HandleClientRequest(String WorkStationSerial, Int32 connectState)
		{
			try
			{
				TimeSpan ts = new TimeSpan(30, 0, 0, 0);

                lock (lockObject)
                {
                // m_LastTimeConnectWeb starts at DateTime.MinValue, so the first call is inside
                // the window; after WriteLastTimeConnectWeb, nothing happens for 30 days.
                if (DateTime.Compare(m_LastTimeConnectWeb.Add(ts), DateTime.Now) <= 0)
                {
                    // Only requests with connectState 1 are collected, up to 30 of them; Contains
                    // uses the equality of ClientRequestHead.
                    if (m_ClientRequestListWithWeb.Count < 30 && connectState == 1)
                    {
                        ClientRequestHead obj = new ClientRequestHead(WorkStationSerial, connectState);
                        if (!m_ClientRequestListWithWeb.Contains(obj))
                        {
                             m_ClientRequestListWithWeb.Add(obj);
                        }
                       
                    }
                        // Fixed-width 24-hour strings compare in time order, so "14:00:01" is
                        // greater than "14:00:00". RunOnce is set even when the list is empty,
                        // which means no draw happens until it is reset.
                        if (DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture).CompareTo("14:00:00") > 0 && !RunOnce)
                        {
                            RunOnce = true;
                            //随机结束
                            Int32 ClientRequestCount = m_ClientRequestListWithWeb.Count;
                            if (ClientRequestCount > 0)
                            {
                                // Next() is never negative, so the modulo gives an index from 0 to
                                // count-1. With 3 entries and Next() returning 7, index 1 is
                                // chosen.
                                Int32 r = randObj.Next() % ClientRequestCount;
                                m_WorkStationSerialForConnect = m_ClientRequestListWithWeb[r].WorkStationSerial;
                                LogService.WriteInfo("ClientRequestWithWeb:" + m_WorkStationSerialForConnect);
                                m_ClientRequestListWithWeb.RemoveAt(r);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
				LogService.WriteError("HandleClientRequest"+e.Message+" "+e.StackTrace);
			}
        }

        /// <summary>
        /// Restarts the 30-day window and clears the chosen serial and the draw flag under the same
        /// lock that HandleClientRequest takes.
        /// </summary>
        public static void WriteLastTimeConnectWeb()
        {
            lock (lockObject)
            {
                m_LastTimeConnectWeb = DateTime.Now;
                RunOnce = false;
                m_WorkStationSerialForConnect = String.Empty;
            }
        }
		#endregion
	}

    class ThreadValidateDemo
    {
        /// <summary>
        /// Static, so only the first StartThread call in the process starts a thread, whichever
        /// instance makes it.
        /// </summary>
        private static bool IsOnce = false;
        private UserData m_data;

        public void StartThread(UserData data)
        {
            if (!IsOnce)
            {
                m_data = data;
                Thread thread = new Thread(new ThreadStart(this.ThreadProc));
                // A background thread does not keep the process alive when it exits.
                thread.IsBackground = true;
                thread.Start();
                IsOnce = true;
            }
        }

        private void ThreadProc()
        {
            try
            {
                
                // ConnString is passed as the dataSource, and the server name is empty. The empty
                // SubId makes DemoInvalidate take the general demo check. Any failure is
                // swallowed.
                U8AccountDB DB = new U8AccountDB(m_data.ConnString, String.Empty, m_data.AccID, m_data.iYear, m_data.UserId);
                DB.DemoInvalidate(m_data.DataSource, String.Empty);
                DB.Dispose();
            }
            catch { }
        }
    }
}
