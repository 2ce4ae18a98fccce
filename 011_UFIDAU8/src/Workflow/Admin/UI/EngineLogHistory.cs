/*
 * Lists the archived log books of one engine server and opens the one the user picks. The
 * server-name constructor builds an EngineLogBookManager and fills the list, and each item carries
 * its LogBookID in Tag. Selecting an item passes that ID to an EngineLogList in History mode,
 * which is shown in the workplace. Refresh repaints and then reloads the list, and F1 opens help.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.WorkFlow.Admin;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// UserControl. 引擎日志对象的列表用户控件类
	/// </summary>
	public class EngineLogHistory : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listView1;
		private string EngineServerName="";
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;

		public EngineLogHistory()
		{
			InitializeComponent();
			this.KeyUp += new KeyEventHandler(EngineLogHistory_KeyUp);
			listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
		}
		/// <summary>
		/// EngineServerName is set before the manager is created, and the manager before LoadData,
		/// because each step needs the one before it.
		/// </summary>
		public EngineLogHistory(string engineServerName)
		{
			InitializeComponent();
			EngineServerName = engineServerName;
			// logManger is assigned only here, so Refresh and LoadData need this constructor to
			// have been used.
			logManger = new EngineLogBookManager(LoginInfo.getWFConString(),EngineServerName);
			LoadData();
			this.KeyUp += new KeyEventHandler(EngineLogHistory_KeyUp);
			listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		private void EngineLogHistory_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.F1)
			{
				Agency.ShowHelp("0");
			}
		}

		/// <summary>
		/// Reloads from the manager on every refresh, so the list shows log books archived since it
		/// was built.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh ();
			LoadData();
		}
		/// <summary>
		/// Result holder passed by ref to the manager on each load and reused across calls.
		/// </summary>
		UFIDA.U8.WorkFlow.Admin.ResultInfo msg = new UFIDA.U8.WorkFlow.Admin.ResultInfo();
		/// <summary>
		/// 装载数据
		/// </summary>
		private void LoadData()
		{
			// Cleared first so that a reload replaces the items instead of adding duplicates.
			this.listView1.Items.Clear();

			System.Collections.ArrayList al = this.logManger.GetHistoryLogBooksIDList(ref msg);
			// A null or empty result leaves the list empty.
			if(al!=null)		
			{
				if(al.Count>0)
				{
					for(int i=0;i<al.Count;i++)
					{
						EngineLogBook tempEngineLogBook = (EngineLogBook)al[i];
						ListViewItem li = new ListViewItem(new string[]{tempEngineLogBook.LogBookName}, -1, Color.Empty, Color.White, null);
						li.ImageIndex  = 0;
						li.StateImageIndex =0;
						// The log book ID stored here is what the selection handler forwards as
						// the log type.
						li.Tag = tempEngineLogBook.LogBookID;
						listView1.Items.Add(li);
					}
				}
			}	
		}
	
		EngineLogBookManager logManger=null;

		/// <summary>
		///清理资源
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EngineLogHistory));
			this.listView1 = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.LargeImageList = this.imageList1;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(656, 416);
			this.listView1.TabIndex = 0;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// EngineLogHistory
			// 
			this.Controls.Add(this.listView1);
			this.Name = "EngineLogHistory";
			this.Size = new System.Drawing.Size(656, 416);
			this.ResumeLayout(false);

		}

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Deselecting also raises SelectedIndexChanged with nothing selected; returning here
			// avoids indexing an empty collection.
			if(listView1.SelectedItems.Count == 0)
			{
				return;
			}
			string LogType =listView1.SelectedItems[0].Tag.ToString();
			EngineLogList log = new EngineLogList(EngineServerName,LogType,EngineLogType.History,"");
			log.Dock = DockStyle.Fill;
			log.Show();
			Agency.GetWorkPlace().Refresh(log);
		}
	}
}
