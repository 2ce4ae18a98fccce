/*
 * Hosts one FileManagerImp on a TCP remoting channel and runs FileCleaner.DoCleaning on a timer.
 * Main either hands the service to the service controller or, given /console, calls OnStart
 * itself, blocks until Ctrl+C and then calls OnStop. The Access database and the stored files live
 * under the setup path's FileManager\UFFileManagerServices folder.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.ServiceProcess;
using System.Threading;
using log4net;

namespace UFIDA.U8.Pub.FileManager
{
	/// <summary>
	/// 文件管理服务 UFFileManagerServices：在 TCP 通道上发布 FileManagerImp 供 FileManagerClient 调用，
	/// 并定时执行 FileCleaner.DoCleaning 清理无用文件。
	/// 设置（应用程序配置 appSettings）：BindTo、Port、CleaningInterval（TimeSpan）。
	/// </summary>
	public class FileManagerBGServices : ServiceBase
	{
		public static readonly ILog log = LogManager.GetLogger(typeof(FileManagerBGServices));

		private FileManagerImp fileManager;
		private TcpChannel channel;
		private ClientSponsor sponsor;
		private Timer cleanTimer;

		public FileManagerBGServices()
		{
			this.ServiceName = "UFFileManagerServices";
		}

		/// <summary>
		/// 作为服务启动（mono-service）；带 /console 参数时在控制台运行，Ctrl+C 停止
		/// </summary>
		static void Main(string[] args)
		{
			log4net.Config.XmlConfigurator.Configure();
			if (Array.IndexOf(args, "/console") < 0)
			{
				ServiceBase.Run(new FileManagerBGServices());
				return;
			}
			FileManagerBGServices service = new FileManagerBGServices();
			service.OnStart(args);
			ManualResetEvent stop = new ManualResetEvent(false);
			// Cancelling the event keeps the process alive after Ctrl+C, so OnStop still runs and
			// tears down the timer, lease sponsor and channel.
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
			Console.WriteLine("UFFileManagerServices started; Ctrl+C stops it.");
			stop.WaitOne();
			service.OnStop();
		}

		private static string Setting(string key, string defaultValue)
		{
			return ConfigurationManager.AppSettings[key] ?? defaultValue;
		}

		protected override void OnStart(string[] args)
		{
			string root = FileManagerImp.GetU8SetupPath() + "\\FileManager\\UFFileManagerServices";
			fileManager = new FileManagerImp();
			fileManager.ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + root + "\\UfFileManager.mdb";
			fileManager.ServerPath = root + "\\Accessories";

			IDictionary props = new Hashtable();
			props["bindTo"] = Setting("BindTo", "127.0.0.1");
			props["port"] = Setting("Port", "8790");
			// bindTo and port choose where the channel listens; with the defaults it accepts
			// connections only on loopback port 8790.
			channel = new TcpChannel(props, null, null);
			ChannelServices.RegisterChannel(channel, false);
			RemotingServices.Marshal(fileManager, FileManagerClient.ServiceUri, typeof(IFileManagerService));
			// 服务对象常驻：租约到期时续租
			sponsor = new ClientSponsor();
			sponsor.Register(fileManager);

			// The interval is a TimeSpan string; the default "1.00:00:00" is one day. The first
			// cleaning runs one interval after start, not at once, and a malformed value makes
			// TimeSpan.Parse throw during start.
			TimeSpan interval = TimeSpan.Parse(Setting("CleaningInterval", "1.00:00:00"));
			cleanTimer = new Timer(new TimerCallback(new FileCleaner(log).DoCleaning), null, interval, interval);
			log.Info("UFFileManagerServices started: port " + props["port"] + ", files in " + root);
		}

		protected override void OnStop()
		{
			if (cleanTimer != null)
				cleanTimer.Dispose();
			// 先注销续租：断开后租约已无，ClientSponsor 的终结器再 Close 会抛异常
			if (sponsor != null)
				sponsor.Close();
			if (fileManager != null)
				RemotingServices.Disconnect(fileManager);
			if (channel != null)
				ChannelServices.UnregisterChannel(channel);
			log.Info("UFFileManagerServices stopped");
		}
	}
}
