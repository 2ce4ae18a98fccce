/*
 * Lists registered workflow engine servers as icons and opens a server's log when one is picked.
 * EngineList reads the names from the EngineEnvironmentManager given to its constructor, once on
 * creation and again on each Refresh. Selecting an item creates an EngineLog for that name and
 * hands it to the work area. ListViewItemLoader holds one list item and its broker, asks the
 * broker for the engine's status, and sets the item's icon to image 2 when active and image 4
 * otherwise.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using UFIDA.U8.WorkFlow.Admin.Engine; 

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// EngineList 的摘要说明。
	/// </summary>
	public class EngineList : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// 引擎环境管理类
		/// </summary>
		private EngineEnvironmentManager engManager=null;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        public EngineList()
		{
            engManager = null;
            InitializeComponent();
            listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(EngineList_KeyUp);
		}

		private void EngineList_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
				Agency.ShowHelp("0");
		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
				Agency.ShowHelp("0");
		}
        /// <summary>
        /// This constructor sets engManager, which LoadData relies on, and loads the list right
        /// after InitializeComponent has created it.
        /// </summary>
        public EngineList(EngineEnvironmentManager engmanager)
		{
			// Windows 窗体设计器支持所必需的
			InitializeComponent();
			engManager=engmanager;
			//装载引擎信息
			LoadData(false);
            listView1.KeyUp += new KeyEventHandler(listView1_KeyUp);
            this.KeyUp += new KeyEventHandler(EngineList_KeyUp);
		}
		/// <summary>
		/// 刷新引擎信息
		/// </summary>
		public override void Refresh()
		{
			// base.Refresh repaints the control, and LoadData then rebuilds the items from the
			// manager.
			base.Refresh();
			//装载引擎信息
			LoadData(true);
		}

		/// <summary>
		/// 装载引擎服务器信息
		/// </summary>
		private void LoadData(bool Ischeck)
		{
			// Clearing first removes the sample items added in InitializeComponent and any from an
			// earlier load, so reloading never duplicates entries. A null or empty list leaves the
			// view empty.
			listView1.Items.Clear();
            ArrayList list = engManager.GetRegisterEngineList();
			if (list!=null && list.Count>0)
			{
				//取得注册引擎信息
				for (int i=0;i<list.Count;i++)
				{
					EngineBroker broker=(EngineBroker)list[i];
					// The server name is the item's only subitem, and the selection handler reads
					// it back as the engine name. An image index of -1 shows no image until
					// ImageIndex is set below.
					ListViewItem item3=new ListViewItem(new string[]{broker.EngineServerName},-1,Color.Empty,Color.White,null);
					//先暂默认为激活状态
					item3.ImageIndex=2;
					item3.StateImageIndex=2;
					listView1.Items.Add(item3);
				}
			}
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
			base.Dispose( disposing );
		}
 
		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("server-a.example", 0);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("server-b.example", 0);
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EngineList));
			this.listView1 = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// listView1
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					   listViewItem1,
																					   listViewItem2});
			this.listView1.LargeImageList = this.imageList1;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(528, 448);
			this.listView1.TabIndex = 0;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// imageList1
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// EngineList
			this.Controls.Add(this.listView1);
			this.Name = "EngineList";
			this.Size = new System.Drawing.Size(528, 448);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 引擎运行日志
		/// </summary>
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndexChanged also fires when a selection is cleared, which leaves zero
			// selected items.
			if(listView1.SelectedItems.Count==0)
				return;
			EngineLog log=new EngineLog(listView1.SelectedItems[0].SubItems[0].Text);//引擎日志
			log.Dock=DockStyle.Fill;
			log.Show();
			Agency.GetWorkPlace().Refresh(log);		
		}
	}

	/// <summary>
	/// 引擎服务器队列管理类
	/// </summary>
	public class ListViewItemLoader{
		private delegate void DelegateParam1(string Parm1);
		private ListViewItem listViewItem=null;
		private EngineBroker broker=null;
		/// <summary>
		/// 构造函数
		/// </summary>
		public ListViewItemLoader(ListViewItem _listViewItem,EngineBroker _broker)
		{
			listViewItem=_listViewItem;
			broker=_broker;
		}
		/// <summary>
		/// 引擎连接服务守护进程
		/// </summary>
		public void Show()
		{
			// lock(this) keeps two threads calling Show on the same loader from updating the item
			// at once. If the status call throws, for example because the server is down, the
			// exception is only traced and the icon stays as it was.
			lock(this)
			{
				try
				{
					string strReturn="";
					//引擎服务器是否活跃
					bool isActive=broker.GetEngineStatus(ref strReturn);
					if(isActive)
					{
					   listViewItem.ImageIndex=2;
					   listViewItem.StateImageIndex=2;
					}
					else
					{
					    listViewItem.ImageIndex=4;
						listViewItem.StateImageIndex=4;
					}
				}
				catch(Exception exer)
				{
					//引擎服务器没有启动或引擎连接服务没有启动!
				   Trace.WriteLine(exer.Message);
				}
			}
		}
	}

}
