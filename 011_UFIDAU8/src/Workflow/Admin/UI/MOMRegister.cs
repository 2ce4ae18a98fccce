/*
 * A Windows Forms dialog for entering a MOM server address, testing a SOAP connection to it, and
 * registering or unregistering it through MOMServerManager. Both constructors replace the designer
 * captions with resource strings, build the manager from the workflow connection string, and
 * attach F1 KeyUp handlers. Test hands a portal proxy to the tree control and enables or disables
 * Add and Cancel from the control's status. Add and Cancel call the manager and copy the outcome
 * into LoginInfo. The MOMName field is the shared state: Test and Cancel compare the typed address
 * with it to decide whether unregistering applies.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin;
using UFIDA.U8.WorkFlow.Admin.MOM;
using UFIDA.U8.WorkFlow.Admin.Engine;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// MOM服务器配置窗体
	/// </summary>
	public class MOMRegister : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtMomName;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ComboBox cmbEngList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnCancle;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Receives the portal proxy in btnTest_Click, and its CheckStatus result decides whether
		/// the test counts as successful.
		/// </summary>
		private SelsaRo.AIF.MOM.ServiceDirectoryReferences.BusinessEntityTreeViewControl businessEntityTreeViewControl1;
		private System.ComponentModel.IContainer components;

		#region 非设计器生成代码...
		/// <summary>
		/// Created in both constructors and used by the test, register and unregister handlers.
		/// </summary>
		private MOMServerManager momManager = null;
		/// <summary>
		/// Assigned only in LoadEngList, so it stays null when the parameterless constructor is
		/// used.
		/// </summary>
		private EngineEnvironmentManager engManager = null;
		/// <summary>
		/// Holds the last ResultInfo from the manager and is overwritten by every call; its Message
		/// is appended to the failure boxes.
		/// </summary>
		private ResultInfo msg = new ResultInfo();
		private string EngineName = "";
		/// <summary>
		/// The address treated as currently registered. The string constructor sets it, and a
		/// successful registration updates it.
		/// </summary>
		private string MOMName = "";
		public SelsaRo.AIF.MOM.MOMIntegrationPortal.IMOMIntegrationPortalForClient MOMPortal = null;
		#endregion

		/// <summary>
		/// MOM服务器注册控件
		/// </summary>
		public MOMRegister()
		{
			
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// Runtime captions come from resource keys and override the Text values set in
			// InitializeComponent.
			label2.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.loginobjectsg.00001");//"MOM服务器";
			btnTest.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00200");//"测试";
			btnAdd.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00238");//"确定";
			btnClose.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00199");//"关闭";
			label1.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00407");//"消息响应引擎";
			btnCancle.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00248");//"注销";
			this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00409");//"MOM服务器注册";
            // This constructor does not call LoadEngList, so cmbEngList stays empty and
            // btnAdd_Click passes a null engine name.
            momManager = new MOMServerManager(LoginInfo.getWFConString());

			// Removing the handler before adding it keeps it attached exactly once. Removing a
			// handler that is not attached does nothing.
			this.txtMomName.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.txtMomName_KeyUp);
			this.txtMomName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMomName_KeyUp);

			this.businessEntityTreeViewControl1.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.businessEntityTreeViewControl1_KeyUp);
			this.businessEntityTreeViewControl1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.businessEntityTreeViewControl1_KeyUp);
			
			this.btnAdd.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnAdd_KeyUp);
			this.btnAdd.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnAdd_KeyUp);

			this.btnCancle.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnCancle_KeyUp);
			this.btnCancle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnCancle_KeyUp);

			this.btnClose.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnClose_KeyUp);
			this.btnClose.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnClose_KeyUp);

			this.KeyUp  -= new System.Windows.Forms.KeyEventHandler(this.MOMRegister_KeyUp);
			this.KeyUp  += new System.Windows.Forms.KeyEventHandler(this.MOMRegister_KeyUp);
		}

		/// <summary>
		/// 关于窗体事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClose_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            // F1 opens help topic "0". Every KeyUp handler in this form does the same, so F1 works
            // wherever focus is.
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
		}

        /// <summary>
        /// 关于窗体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancle_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// 关于窗体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// 关于窗体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MOMRegister_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        /// <summary>
        /// 关于窗体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void businessEntityTreeViewControl1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Covers F1 while focus is inside the tree control, whose key events do not reach the
            // form's own KeyUp handler.
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }           
        }

        /// <summary>
        /// 关于窗体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMomName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

		/// <summary>
		/// MOM服务器注册控件
		/// </summary>
		/// <param name="strMOMName"></param>
		public MOMRegister(string strMOMName)
		{
			// Opens the dialog for an address already known: it fills the engine list, shows the
			// address, enables Add and hides Cancel.
			InitializeComponent();
			label2.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.loginobjectsg.00001");//"MOM服务器";
			btnTest.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00200");//"测试";
			btnAdd.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00238");//"确定";
			btnClose.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00199");//"关闭";
			label1.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00407");//"消息响应引擎";
			btnCancle.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00248");//"注销";
			this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00409");//"MOM服务器注册";
            momManager = new MOMServerManager(LoginInfo.getWFConString());
			// Filling the combo here gives btnAdd_Click a selected engine name to pass to
			// RegisterMOMServer.
			LoadEngList();

			// Storing the name lets a later successful test with the same address re-enable
			// Cancel.
			this.MOMName = strMOMName;
			this.txtMomName.Text = MOMName;
			this.btnAdd.Enabled = true;
			this.btnCancle.Visible = false;

			this.txtMomName.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.txtMomName_KeyUp);
			this.txtMomName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMomName_KeyUp);

			this.businessEntityTreeViewControl1.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.businessEntityTreeViewControl1_KeyUp);
			this.businessEntityTreeViewControl1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.businessEntityTreeViewControl1_KeyUp);
			
			this.btnAdd.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnAdd_KeyUp);
			this.btnAdd.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnAdd_KeyUp);

			this.btnCancle.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnCancle_KeyUp);
			this.btnCancle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnCancle_KeyUp);

			this.btnClose.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.btnClose_KeyUp);
			this.btnClose.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnClose_KeyUp);

			this.KeyUp  -= new System.Windows.Forms.KeyEventHandler(this.MOMRegister_KeyUp);
			this.KeyUp  += new System.Windows.Forms.KeyEventHandler(this.MOMRegister_KeyUp);

		}

		/// <summary>
		/// 加载引擎列表
		/// </summary>
		private void LoadEngList()
		{
			// The engine list comes from the U8 login, not from the workflow connection string
			// used for momManager.
			engManager = new EngineEnvironmentManager(LoginInfo.getU8Login());
			ArrayList al = engManager.GetRegisterEngineList();
			// A null or empty list leaves the combo empty with SelectedIndex at -1, so
			// SelectedItem is null.
			if( al != null && al.Count > 0 )
			{
				for( int i=0; i<al.Count; i++ )
				{
					// Each entry is cast to EngineBroker. An element of another type throws
					// InvalidCastException out of the constructor.
					EngineBroker engine = (EngineBroker)al[i];
					this.cmbEngList.Items.Add(engine.EngineServerName);
				}
				// Preselects the first engine. For a list of two engines A and B, the combo holds
				// "A", "B" and shows "A".
				this.cmbEngList.SelectedIndex = 0;
			}
		}
		

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose. The base class is
			// disposed in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label2 = new System.Windows.Forms.Label();
			this.txtMomName = new System.Windows.Forms.TextBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.businessEntityTreeViewControl1 = new SelsaRo.AIF.MOM.ServiceDirectoryReferences.BusinessEntityTreeViewControl();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.cmbEngList = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnCancle = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 7;
			this.label2.Text = "MOM服务器";
			// 
			// txtMomName
			// 
			this.txtMomName.Location = new System.Drawing.Point(104, 16);
			this.txtMomName.Name = "txtMomName";
			this.txtMomName.Size = new System.Drawing.Size(128, 21);
			this.txtMomName.TabIndex = 8;
			// 
			// btnTest
			// 
			this.btnTest.Location = new System.Drawing.Point(248, 16);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(75, 23);
			this.btnTest.TabIndex = 9;
			this.btnTest.Text = "测试";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.businessEntityTreeViewControl1);
			this.panel1.Location = new System.Drawing.Point(8, 48);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 200);
			this.panel1.TabIndex = 16;
			// 
			// businessEntityTreeViewControl1
			// 
			this.businessEntityTreeViewControl1.BusEntity = null;
			this.businessEntityTreeViewControl1.Location = new System.Drawing.Point(32, 16);
			this.businessEntityTreeViewControl1.Name = "businessEntityTreeViewControl1";
			this.businessEntityTreeViewControl1.Size = new System.Drawing.Size(256, 160);
			this.businessEntityTreeViewControl1.TabIndex = 0;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(173, 296);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 11;
			this.btnAdd.Text = "确定";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(254, 296);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 13;
			this.btnClose.Text = "关闭";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// cmbEngList
			// 
			this.cmbEngList.ItemHeight = 12;
			this.cmbEngList.Location = new System.Drawing.Point(112, 264);
			this.cmbEngList.Name = "cmbEngList";
			this.cmbEngList.Size = new System.Drawing.Size(136, 20);
			this.cmbEngList.TabIndex = 14;
			this.cmbEngList.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 264);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 15;
			this.label1.Text = "消息响应引擎";
			this.label1.Visible = false;
			// 
			// btnCancle
			// 
			this.btnCancle.Location = new System.Drawing.Point(92, 296);
			this.btnCancle.Name = "btnCancle";
			this.btnCancle.Size = new System.Drawing.Size(75, 23);
			this.btnCancle.TabIndex = 12;
			this.btnCancle.Text = "注销";
			this.btnCancle.Visible = false;
			this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
			// 
			// MOMRegister
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(336, 325);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbEngList);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtMomName);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.btnCancle);
			this.Controls.Add(this.btnAdd);
			this.MaximizeBox = false;
			this.Name = "MOMRegister";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MOM服务器注册";
			this.Load += new System.EventHandler(this.MOMRegister_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// 关闭窗口
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void MOMRegister_Load(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// 测试是否合法
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnTest_Click(object sender, System.EventArgs e)
		{

			// A blank or whitespace-only address returns without touching any button. The calls
			// below receive the text as typed, including surrounding spaces.
			if( this.txtMomName.Text.Trim() == "" )
				return;
			
			// Disabling Test blocks a second click while the connection attempt runs. It is
			// re-enabled after either outcome.
			this.btnTest.Enabled = false;
			try
			{
				#region 使用WebService连MOM
				// The SOAP proxy for the typed address is given to the tree control, then opened
				// and initialised in that order before CheckStatus reads it.
				this.businessEntityTreeViewControl1.MOMPortal = SelsaRo.AIF.MOM.MOMIntegrationPortal.Proxy.MOMIPProxyFactory.CreateMOMPortal(this.txtMomName.Text,SelsaRo.AIF.MOM.Common.CommunicationType.Soap);
				this.businessEntityTreeViewControl1.MOMPortal.Open();
				this.businessEntityTreeViewControl1.Init();	
				// The lookup fills msg through its out parameter, and Check then overwrites it.
				// That last message is what the warning box shows.
				MOMBroker broker = momManager.GetMOMServerBroker(this.txtMomName.Text, out msg);
				msg = broker.Check();
				#endregion
				
				// Success is judged only by the tree control's status; msg.Result is not
				// consulted.
				if( this.businessEntityTreeViewControl1.CheckStatus() )
				{
					this.btnAdd.Enabled = true;
					
					// Cancel is enabled only when the trimmed input equals MOMName. For example,
					// MOMName "srv1" and input " srv1 " match.
					if( this.MOMName == this.txtMomName.Text.Trim() )//初始化时，如果原来MOMName不为空，则启动注销按钮
					{
						this.btnCancle.Enabled = true;
					}
				}
				else
				{
					// A failed check disables both Add and Cancel until a later test succeeds.
					this.btnAdd.Enabled = false;
					this.btnCancle.Enabled = false;
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00205") + msg.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00411"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"连接失败:",
				}
			}
			catch(Exception E)
			{
				// Exceptions from proxy creation, Open, Init, the broker lookup or Check all end
				// here, with the same button state as a failed check.
				this.btnAdd.Enabled = false;
				this.btnCancle.Enabled = false;
				
				MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00205") + E.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00411"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"连接失败:",
			}

			this.btnTest.Enabled = true;
		}

		/// <summary>
		/// 注册
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Blank input returns before Add is disabled, so the button state is unchanged.
			if( this.txtMomName.Text.Trim() == "" )
				return;

			// Add stays disabled after a successful registration and is re-enabled only on
			// failure.
			this.btnAdd.Enabled = false;
			try
			{
				// Combo items are engine server name strings. With an empty combo, SelectedItem is
				// null and the cast yields null.
				msg = momManager.RegisterMOMServer(
					this.txtMomName.Text, (string)this.cmbEngList.SelectedItem);
				if( msg.Result )//注册成功
				{
					// On success the name is kept in MOMName and LoginInfo, and Cancel is enabled
					// so the same session can unregister it.
					this.MOMName = this.txtMomName.Text;
					LoginInfo.setMOMServer(this.MOMName);
					this.btnAdd.Enabled = false;
					this.btnCancle.Enabled = true;
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00416"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00194"), MessageBoxButtons.OK, MessageBoxIcon.Information);//"注册成功!",			
				}
				else
				{
					// Re-enabling Add lets the user retry after the manager reports a failure.
					this.btnAdd.Enabled = true;
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00418") + msg.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00194"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"注册失败:",
				}
			}
			catch(Exception E)
			{
				this.btnAdd.Enabled = true;
				MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00418") + E.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00194"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"注册失败:",
			}
		}

		/// <summary>
		/// 注销
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancle_Click(object sender, System.EventArgs e)
		{
			if( this.txtMomName.Text.Trim() == "" )
				return;

			// Cancel is disabled first. If the names differ or the user answers No, it stays
			// disabled.
			this.btnCancle.Enabled = false;
			
			// This comparison does not trim. With MOMName "srv1" and input "srv1 ", nothing
			// happens and Cancel remains disabled.
			if( this.MOMName == this.txtMomName.Text )
			{
				if( MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00422"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00423"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)//"确定要注销当前所连MOM服务器吗?","注销MOM服务器"
				{
					try
					{
						// The manager is not given an address; it unregisters the server it treats
						// as current.
						msg = momManager.WriteOffCurrentMOMServer();
						if( msg.Result )//注销成功
						{
							this.btnCancle.Enabled = false;
							this.MOMName = this.txtMomName.Text;
							// Clearing the server in LoginInfo to an empty string records that no
							// MOM server is registered.
							LoginInfo.setMOMServer("");
							MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00424"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00425"), MessageBoxButtons.OK, MessageBoxIcon.Information);//"注销成功!","注销MOM服务器",
						}
						else
						{
							// On failure Cancel is re-enabled so the user can retry.
							this.btnCancle.Enabled = true;
							MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00426") + msg.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00425"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"注销失败:","注销MOM服务器"
						}
					}
					catch(Exception E)
					{
						// An exception restores Cancel, just as a reported failure does.
						this.btnCancle.Enabled = true;
						MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00426") + E.Message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.momregister.00425"), MessageBoxButtons.OK, MessageBoxIcon.Warning);//"注销失败:","注销MOM服务器"
					}
				}
			}
		}
	}
}
