/*
 * Installer that setup tools find through RunInstaller(true). It registers the
 * UFFileManagerServices Windows service to run under LocalSystem and start automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace UFIDA.U8.Pub.FileManager
{
	/// <summary>
	/// ProjectInstaller 的摘要说明。
	/// </summary>
	[RunInstaller(true),ComVisible(false)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		/// <summary>
		/// Both installers are created in InitializeComponent and added to Installers together.
		/// </summary>
		private ServiceProcessInstaller serviceProcessInstaller;
		private ServiceInstaller serviceInstaller;
		private System.ComponentModel.Container components;

		public ProjectInstaller()
		{
			// 该调用是设计器所必需的。
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base class is disposed whether or not disposing is true.
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
			// 
			// serviceProcessInstaller
			// 
			this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			// 
			// serviceInstaller
			// 
			this.serviceInstaller.ServiceName = "UFFileManagerServices";
			this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					  this.serviceProcessInstaller,
																					  this.serviceInstaller});

		}
		#endregion
	}
}
