/*
 * Navigation panel for one engine server's logs. The server-name constructor replaces the two
 * designer items with four entries, and each entry's Tag packs the server name and a log kind from
 * 0 to 3. Selecting an entry decodes that Tag and passes a docked AuditLogList of the matching
 * EngineLogType to the workplace. Both constructors route F1, pressed on the control or on the
 * list, to Agency.ShowHelp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.WorkFlow.Admin;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// UserControl. 引擎日志控制用户类
	/// </summary>
	public class EngineLog : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listView1;
		/// <summary>
		/// Set from the constructor argument; the selection handler reads the server name back from
		/// each item's Tag, not from this field.
		/// </summary>
		private string EngineServerName="";
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;

		public EngineLog()
		{
			
			
			InitializeComponent();
			this.listView1.KeyUp +=new KeyEventHandler(listView1_KeyUp);
			this.KeyUp +=new KeyEventHandler(EngineLog_KeyUp);
		}

		private void EngineLog_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}
		/// <summary>
		/// Builds the four log entries for one engine server. Each Tag is "server|kind", e.g.
		/// "A|2", and the kind after the bar must match the numbers tested in
		/// listView1_SelectedIndexChanged.
		/// </summary>
		public EngineLog(string engineServerName)
		{
			InitializeComponent();

			EngineServerName = engineServerName;
			
			// Removes the two items InitializeComponent added, so only the entries built below are
			// shown.
			listView1.Items.Clear();

			ListViewItem lstDBOperation = new ListViewItem(new string[]{peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00150")}, -1, Color.Empty, Color.White, null);
			lstDBOperation.Tag  = engineServerName+"|"+"0";
			// Image indexes point into imageList1, whose images come from the resource stream;
			// this entry uses image 2, the other three use image 3.
			lstDBOperation.ImageIndex = 2;
			lstDBOperation.StateImageIndex = 2;

			listView1.Items.Add(lstDBOperation);			
		
			ListViewItem lstWorkItemException = new ListViewItem(new string[]{peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00179")}, -1, Color.Empty, Color.Aquamarine, null);
			lstWorkItemException.Tag  = engineServerName+"|"+"1";
			lstWorkItemException.ImageIndex = 3;
			lstWorkItemException.StateImageIndex = 3;
			listView1.Items.Add(lstWorkItemException);
			
			ListViewItem lastItem = new ListViewItem(new string[]{peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.001900")}, -1, Color.Empty, Color.White, null);
			lastItem.Tag  = engineServerName+"|"+"2";
			lastItem.ImageIndex  = 3;
			lastItem.StateImageIndex = 3;
			listView1.Items.Add(lastItem);
			//发送邮件人员没找到日志（错误日志）项						
			ListViewItem sendMailUserNotFoundItem = new ListViewItem(new string[]{peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.sendmailusernotfound.001")}, -1, Color.Empty, Color.RosyBrown, null);
			sendMailUserNotFoundItem.Tag  = engineServerName+"|"+"3";
			sendMailUserNotFoundItem.ImageIndex  = 3;
			sendMailUserNotFoundItem.StateImageIndex = 3;
			listView1.Items.Add(sendMailUserNotFoundItem);
			// Same F1 wiring as the parameterless constructor; without it this instance would not
			// open help.
			this.listView1.KeyUp +=new KeyEventHandler(listView1_KeyUp);
			this.KeyUp +=new KeyEventHandler(EngineLog_KeyUp);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 代码
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("当前日志", 2);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("存档日志", 2);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EngineLog));
			this.listView1 = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					   listViewItem1,
																					   listViewItem2});
			this.listView1.LargeImageList = this.imageList1;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(500, 500);
			this.listView1.TabIndex = 1;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			// 
			// EngineLog
			// 
			this.Controls.Add(this.listView1);
			this.Name = "EngineLog";
			this.Size = new System.Drawing.Size(500, 500);
			this.ResumeLayout(false);

		}
		#endregion

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// A Tag of "A|1" splits into {"A","1"}: str[0] is the server name, and str[1] both
				// picks the branch as a number and is passed on unchanged as the log type string.
				string[] str = listView1.SelectedItems[0].Tag.ToString().Split('|');
				string strName = listView1.SelectedItems[0].Tag.ToString();
				// This local hides the field of the same name, so the server name always comes
				// from the selected item.
				string EngineServerName = str[0];
				int SuLogtype =  System.Convert.ToInt32(str[1]);
				string LogType = str[1];
				// Kinds 0, 1, 2 and 3 map to Living, History, audtList and usernofound; any other
				// number opens nothing.
				if(SuLogtype==0)
				{
					AuditLogList aud =new AuditLogList(EngineServerName,LogType,EngineLogType.Living,"");
					aud.Dock = DockStyle.Fill;
					aud.Show();
					Agency.GetWorkPlace().Refresh(aud);
				}
				if(SuLogtype==1)
				{
					AuditLogList aud = new AuditLogList(EngineServerName,LogType,EngineLogType.History,"");
					aud.Dock = DockStyle.Fill;
					aud.Show();
					Agency.GetWorkPlace().Refresh(aud);
				}
				if(SuLogtype==2)
				{
					// Only the kind 2 view changes the toolbar, with argument 25, before its list
					// is shown.
					Agency.ToolBarVisible(25);
					AuditLogList aud = new AuditLogList(EngineServerName,LogType,EngineLogType.audtList,"");
					aud.Dock = DockStyle.Fill;
					aud.Show();
					Agency.GetWorkPlace().Refresh(aud);
				}
				if(SuLogtype==3)
				{
					AuditLogList aud = new AuditLogList(EngineServerName,LogType,EngineLogType.usernofound,"");
					aud.Dock = DockStyle.Fill;
					aud.Show();
					Agency.GetWorkPlace().Refresh(aud);
				}
			}
			catch(Exception ex)
			{
				// An empty selection (SelectedItems[0] throws), a Tag with no bar, or a
				// non-numeric kind all end here and are only written to debug output, leaving the
				// workplace unchanged.
				System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
			}
		}
	}
}
