/*
 * Runs a dialog that adds a new data source or edits an existing one. It collects the server,
 * authentication mode, provider, code and timeout, and stores them through the data source
 * business object. The parameterless constructor sets up add mode. The DataSourceInfo constructor
 * fills the controls and makes the code box read-only, and that read-only flag is how save,
 * validation and closing tell edit mode from add mode. Submit and test-connection both run
 * ValidateInput and then CollectConnectionInfo to build a DataSourceInfo from the controls. The
 * flags m_ChangedPwd and m_ChangedDBPwd, set by the password box and the set-password button,
 * decide whether an update sends the password, whether a restart thread starts, and whether
 * closing asks to save.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using SelsaRo.U8.Framework.DataSourceConfig.BO;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
	public class FrmAddComplex : System.Windows.Forms.Form
	{
		#region 成员列表============================
		private ControlLib.Controls.TabControls.TabPage tabPage1;
		private ControlLib.Controls.TabControls.TabPage tabPage2;
		private ControlLib.Controls.TabControls.TabPage tabPage3;
		private ControlLib.Controls.TabControls.TabPage tabPage4;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button cmdSubmit;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private ControlLib.Controls.TabControls.TabControl tb;
		private System.Windows.Forms.ListView lvAll;
		private System.Windows.Forms.ListView lvProvider;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Button cmdCancel;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Codes of the data sources already in the system, assigned only through code2DataSource.
		/// The duplicate check in txtDataSourceCode_Validating calls Contains on it directly, so
		/// callers must assign it before an add-mode form validates the code box.
		/// </summary>
		private HybridDictionary m_code2DataSource = null;
		private System.Windows.Forms.Button btnSetPassword;
		private System.Windows.Forms.Button btnRefServers;
		private System.Windows.Forms.Button cmdTestConn;
		private System.Windows.Forms.TextBox txtDBServer;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtPwd;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.RadioButton rbSqlServer;
		private System.Windows.Forms.RadioButton rbWindows;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDataSourceCode;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtTimeOut;
		private System.Windows.Forms.Label label6;
		//系统中存在的数据源列表
		internal HybridDictionary code2DataSource
		{
			set{m_code2DataSource = value;}
		}

		/// <summary>
		/// 关闭刷新前，保存数据源编码，此属性用于记录当前正在操作的数据源编码
		/// </summary>
		public string CodeName
		{
			get { return _codeName; }
			set { _codeName = value; }
		}


		/// <summary>
		/// Starts true in add mode and is set again by every password text change. When it is
		/// false, an edit-mode save sends a null password and no restart thread is started.
		/// </summary>
		private bool m_ChangedPwd = false;	//设置连接密码
		/// <summary>
		/// Set only after SetPassWord succeeds and cleared by a successful save; while set in edit
		/// mode, closing the form asks whether to save.
		/// </summary>
		private bool m_ChangedDBPwd = false;	//真正改变了数据库密码
		/// <summary>
		/// Backing field for CodeName: empty in add mode, the edited code in edit mode, and the
		/// collected code once save starts.
		/// </summary>
		private string _codeName;



		#endregion

		//add一个连接
		public FrmAddComplex()
		{
			InitializeComponent();
			initForm();
			// Set after initForm so the first save in add mode always starts the restart thread,
			// even if the password box was never typed in.
			m_ChangedPwd = true;
		}

		//由数据源管理器调入来编辑连接
		public FrmAddComplex(DataSourceInfo dsi)
		{
			InitializeComponent();
			// initForm(dsi) writes the placeholder password and radio state, which raises the
			// TextChanged and CheckedChanged handlers; it then resets the flags and the test
			// button those handlers change.
			initForm(dsi);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAddComplex));
			this.tb = new ControlLib.Controls.TabControls.TabControl();
			this.tabPage3 = new ControlLib.Controls.TabControls.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.txtTimeOut = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.tabPage1 = new ControlLib.Controls.TabControls.TabPage();
			this.lvProvider = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.tabPage2 = new ControlLib.Controls.TabControls.TabPage();
			this.btnSetPassword = new System.Windows.Forms.Button();
			this.btnRefServers = new System.Windows.Forms.Button();
			this.cmdTestConn = new System.Windows.Forms.Button();
			this.txtDBServer = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPwd = new System.Windows.Forms.TextBox();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.rbSqlServer = new System.Windows.Forms.RadioButton();
			this.rbWindows = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.txtDataSourceCode = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPage4 = new ControlLib.Controls.TabControls.TabPage();
			this.lvAll = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.cmdSubmit = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabPage3.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabPage4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tb
			// 
			resources.ApplyResources(this.tb, "tb");
			this.tb.HideTabsMode = ControlLib.Controls.TabControls.TabControl.HideTabsModes.ShowAlways;
			this.tb.Name = "tb";
			this.tb.PositionTop = true;
			this.tb.SelectedIndex = 2;
			this.tb.SelectedTab = this.tabPage3;
			this.tb.ShrinkPagesToFit = false;
			this.tb.TabPages.AddRange(new ControlLib.Controls.TabControls.TabPage[] {
																						this.tabPage1,
																						this.tabPage2,
																						this.tabPage3,
																						this.tabPage4});
			this.tb.TextInactiveColor = System.Drawing.SystemColors.ControlText;
			this.tb.SelectionChanged += new System.EventHandler(this.tb_SelectionChanged);
			this.tb.Click += new System.EventHandler(this.tb_Click);
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPage3.Controls.Add(this.label5);
			this.tabPage3.Controls.Add(this.txtTimeOut);
			this.tabPage3.Controls.Add(this.label6);
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// txtTimeOut
			// 
			resources.ApplyResources(this.txtTimeOut, "txtTimeOut");
			this.txtTimeOut.Name = "txtTimeOut";
			this.txtTimeOut.Validating += new System.ComponentModel.CancelEventHandler(this.txtTimeOut_Validating);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage1.Controls.Add(this.lvProvider);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Selected = false;
			// 
			// lvProvider
			// 
			this.lvProvider.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader1});
			this.lvProvider.FullRowSelect = true;
			this.lvProvider.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					   ((System.Windows.Forms.ListViewItem)(resources.GetObject("lvProvider.Items"))),
																					   ((System.Windows.Forms.ListViewItem)(resources.GetObject("lvProvider.Items1"))),
																					   ((System.Windows.Forms.ListViewItem)(resources.GetObject("lvProvider.Items2"))),
																					   ((System.Windows.Forms.ListViewItem)(resources.GetObject("lvProvider.Items3")))});
			resources.ApplyResources(this.lvProvider, "lvProvider");
			this.lvProvider.MultiSelect = false;
			this.lvProvider.Name = "lvProvider";
			this.lvProvider.UseCompatibleStateImageBehavior = false;
			this.lvProvider.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPage2.Controls.Add(this.btnSetPassword);
			this.tabPage2.Controls.Add(this.btnRefServers);
			this.tabPage2.Controls.Add(this.cmdTestConn);
			this.tabPage2.Controls.Add(this.txtDBServer);
			this.tabPage2.Controls.Add(this.groupBox1);
			this.tabPage2.Controls.Add(this.label2);
			this.tabPage2.Controls.Add(this.txtDataSourceCode);
			this.tabPage2.Controls.Add(this.label1);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Selected = false;
			// 
			// btnSetPassword
			// 
			resources.ApplyResources(this.btnSetPassword, "btnSetPassword");
			this.btnSetPassword.Name = "btnSetPassword";
			this.btnSetPassword.Click += new System.EventHandler(this.btnSetPassword_Click);
			// 
			// btnRefServers
			// 
			resources.ApplyResources(this.btnRefServers, "btnRefServers");
			this.btnRefServers.Name = "btnRefServers";
			this.btnRefServers.Click += new System.EventHandler(this.btnRefServers_Click);
			// 
			// cmdTestConn
			// 
			resources.ApplyResources(this.cmdTestConn, "cmdTestConn");
			this.cmdTestConn.Name = "cmdTestConn";
			this.cmdTestConn.Click += new System.EventHandler(this.cmdTestConn_Click);
			// 
			// txtDBServer
			// 
			resources.ApplyResources(this.txtDBServer, "txtDBServer");
			this.txtDBServer.Name = "txtDBServer";
			this.txtDBServer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDBServer_KeyPress);
			this.txtDBServer.Validating += new System.ComponentModel.CancelEventHandler(this.txtDBServer_Validating);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtPwd);
			this.groupBox1.Controls.Add(this.txtUserName);
			this.groupBox1.Controls.Add(this.rbSqlServer);
			this.groupBox1.Controls.Add(this.rbWindows);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtPwd
			// 
			resources.ApplyResources(this.txtPwd, "txtPwd");
			this.txtPwd.Name = "txtPwd";
			this.txtPwd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPwd_KeyPress);
			this.txtPwd.TextChanged += new System.EventHandler(this.txtPwd_TextChanged);
			// 
			// txtUserName
			// 
			resources.ApplyResources(this.txtUserName, "txtUserName");
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserName_KeyPress);
			// 
			// rbSqlServer
			// 
			this.rbSqlServer.Checked = true;
			resources.ApplyResources(this.rbSqlServer, "rbSqlServer");
			this.rbSqlServer.Name = "rbSqlServer";
			this.rbSqlServer.TabStop = true;
			this.rbSqlServer.Click += new System.EventHandler(this.rbSqlServer_Click);
			this.rbSqlServer.CheckedChanged += new System.EventHandler(this.rbSqlServer_CheckedChanged);
			// 
			// rbWindows
			// 
			resources.ApplyResources(this.rbWindows, "rbWindows");
			this.rbWindows.Name = "rbWindows";
			this.rbWindows.Click += new System.EventHandler(this.rbWindows_Click);
			this.rbWindows.CheckedChanged += new System.EventHandler(this.rbWindows_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtDataSourceCode
			// 
			resources.ApplyResources(this.txtDataSourceCode, "txtDataSourceCode");
			this.txtDataSourceCode.Name = "txtDataSourceCode";
			this.txtDataSourceCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDataSourceCode_KeyPress);
			this.txtDataSourceCode.Validating += new System.ComponentModel.CancelEventHandler(this.txtDataSourceCode_Validating);
			this.txtDataSourceCode.TextChanged += new System.EventHandler(this.txtDataSourceCode_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.lvAll);
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Selected = false;
			this.tabPage4.PropertyChanged += new ControlLib.Controls.TabControls.TabPage.PropChangeHandler(this.tabPage4_PropertyChanged);
			// 
			// lvAll
			// 
			this.lvAll.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					this.columnHeader2,
																					this.columnHeader3});
			resources.ApplyResources(this.lvAll, "lvAll");
			this.lvAll.Name = "lvAll";
			this.lvAll.UseCompatibleStateImageBehavior = false;
			this.lvAll.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// cmdSubmit
			// 
			resources.ApplyResources(this.cmdSubmit, "cmdSubmit");
			this.cmdSubmit.Name = "cmdSubmit";
			this.cmdSubmit.Click += new System.EventHandler(this.cmdSubmit_Click);
			// 
			// cmdCancel
			// 
			resources.ApplyResources(this.cmdCancel, "cmdCancel");
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			this.errorProvider.DataMember = "";
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// FrmAddComplex
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdSubmit);
			this.Controls.Add(this.tb);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmAddComplex";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmAddComplex_Closing);
			this.Load += new System.EventHandler(this.FrmAddComplex_Load);
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdSubmit_Click(object sender, System.EventArgs e)
		{
			//将当前添加的数据存储到文件中
			save();

		}

		#region save
		/// <summary>
		/// 保存数据源
		/// </summary>

		private void save()
		{
			//validate
			if (!ValidateInput()) return;
			DataSourceInfo dsi = CollectConnectionInfo();
			// Assigned before the try block, so CodeName holds the new code even when storing
			// fails.
			CodeName = dsi.DataSourceCode;
			try
			{
				// A read-only code box means edit mode, so the existing element is updated;
				// otherwise a new entry is written to the config.
				if (txtDataSourceCode.ReadOnly)
				{				
					if(!m_ChangedPwd)
					{
						// If the password was never touched, txtPwd still holds the "********"
						// placeholder from InitConnectionInfo, so null is passed instead of that
						// text.
						dsi.Password = null;
					}
					Common.CallDataSourceBO().UpdateElement(dsi.DataSourceCode,dsi);
				}
				else
				{
					Common.CallDataSourceBO().SaveConfig2XML(dsi);
				}
				
				//修改了密码或者IntegratedSecurity=true，立刻重启服务，以抑制连接池导致的服务使用以前密码的错误
				ThreadRestartService(dsi.DataSourceCode);

				this.DialogResult = DialogResult.OK;
				// Cleared before Close so the Closing handler does not ask to save a second time.
				m_ChangedDBPwd = false;
				this.Close();
			}
			catch(Exception ex)
			{
				// On failure the message is shown and the form stays open with its DialogResult
				// unchanged.
				selsaro.VariousTech.securityAndCreditIdentity.CustomMsgBox.ShowMsg( ex.Message);
			}			
		}


		private void ThreadRestartService(string code)
		{
			try
			{
				if (this.m_ChangedPwd)
				{
					// Uses the raw text of the server box, not the machine-name substitution done
					// in CollectConnectionInfo.
					SynBackupPara sp=new SynBackupPara();
					sp.DBServerName = this.txtDBServer.Text;
					sp.Password     = this.txtPwd.Text;
					sp.User         = this.txtUserName.Text;
					sp.DSName       = code;

					// The restart runs on its own thread so the dialog can close without waiting
					// for it; exceptions thrown inside that thread are not caught by this try
					// block.
					//创建线程  
					System.Threading.Thread t = new System.Threading.Thread( new System.Threading.ThreadStart( sp.ThreadRestartService ) ); 
					//运行新线程  
					t.Start();
				}
			}
			catch (Exception e)
			{
				selsaro.VariousTech.securityAndCreditIdentity.CustomMsgBox.ShowMsg( e.Message);
			}

		}


		//获取页面上用户输入的数据源信息
		private DataSourceInfo CollectConnectionInfo()
		{
			DataSourceInfo dsi = new DataSourceInfo();			
			dsi.UserName = this.txtUserName.Text;
			dsi.Password = this.txtPwd.Text;
			dsi.ServerName = this.txtDBServer.Text;

			//ServerName不允许写local/localhost,转化为机器名
			if (dsi.ServerName.ToLower().IndexOf("(local)")>=0 || dsi.ServerName.ToLower().CompareTo("localhost") ==0 || dsi.ServerName.CompareTo(".")==0)
			{
				dsi.ServerName = System.Environment.MachineName ;
			}

			if(this.rbWindows.Checked)
			{
				dsi.UseTrusted = true;
			}else
			{
				dsi.UseTrusted = false;
			}

			// Requires a selected provider row; initForm selects row 0, and MultiSelect is off.
			// Row 3 leaves the provider as this method found it.
			switch (this.lvProvider.SelectedIndices[0])
			{
				case 0:
					dsi.DataSourceProvider = "SQLOLEDB";
					break;
				case 1:
					dsi.DataSourceProvider = "msdaora";
					break;
				case 2:
					dsi.DataSourceProvider = "Microsoft.Jet.OLEDB.4.0";
					break;
				case 3:
					break;
			}

			dsi.DataSourceCode = this.txtDataSourceCode.Text;
			// The database is always master, whatever the provider.
			dsi.DataBaseName = "master";
			
			// An empty box means 30 seconds; any other text must parse as an Int32, or Convert
			// throws. The Validating handler only shows a message and does not cancel, so the
			// callers check the text first.
			if(this.txtTimeOut.Text.Length==0) 
				dsi.ConnectTimeout = 30; 
			else 
				dsi.ConnectTimeout = Convert.ToInt32(txtTimeOut.Text);

			return dsi;
		}

		#endregion

		private void tb_Click(object sender, System.EventArgs e)
		{
			// Index 3 is the preview page; it is rebuilt on each click so it shows the current
			// control values.
			if (tb.SelectedIndex == 3)
			{
				refreshAll();
			}
		}

		//预览界面
		private void refreshAll()
		{
			// Rebuilds four label/value rows: server, authentication mode, user name and timeout.
			// The password and provider are not shown.
			lvAll.Items.Clear();

			ListViewItem li = lvAll.Items.Add(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.DBServer"));
			li.SubItems.Add(this.txtDBServer.Text);

			li = lvAll.Items.Add(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.UserTrusted"));
			li.SubItems.Add(this.rbWindows.Checked?Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.WindowsTrusted"):Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.SQLTrusted"));

			li = lvAll.Items.Add(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.UserName"));
			li.SubItems.Add(this.txtUserName.Text);

			li = lvAll.Items.Add(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.Timeout2"));
			li.SubItems.Add(this.txtTimeOut.Text);

		}

		//测试当前连接串是否正确
		private void cmdTestConn_Click(object sender, System.EventArgs e)
		{
			//validate
			if (!ValidateInput())return;
			DataSourceInfo dsi = CollectConnectionInfo();

			try
			{
                // Any exception thrown by the test is shown as a message; success shows the
                // resource text for a passed test.
                NetworkServer.testConnString(dsi);
				selsaro.VariousTech.securityAndCreditIdentity.CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.TestConnOK"));
			}
			catch(Exception ex)
			{
				selsaro.VariousTech.securityAndCreditIdentity.CustomMsgBox.ShowMsg( ex.Message);
			}
		}

		private void btnRefServers_Click(object sender, System.EventArgs e)
		{
			frmEnumServer frm = new frmEnumServer();
			
			// The server box is changed only when the browse dialog returns OK.
			if (frm.ShowDialog() == DialogResult.OK)
				this.txtDBServer.Text = frm.SelectedDBServer;
		}

		private void rbWindows_Click(object sender, System.EventArgs e)
		{
			// Only the password box is toggled; the user name box keeps the state set by
			// IsChangeDBUser.
			this.txtPwd.Enabled = false;
		}

		private void rbSqlServer_Click(object sender, System.EventArgs e)
		{
			this.txtPwd.Enabled = true;
		}

		/// <summary>
		/// Never sets e.Cancel, so focus can leave the box with a bad value; save relies on
		/// ValidateTimeOut instead.
		/// </summary>
		private void txtTimeOut_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Empty text fails int.Parse too, so an empty box shows this message, although
			// ValidateTimeOut accepts it.
			if (!IsNumeric(txtTimeOut.Text))
			{
				string sMsg =  Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.InvalidNumeric");
				CustomMsgBox.ShowMsg(sMsg);
				errorProvider.SetError(this.txtTimeOut, sMsg);
			}
			else 
				errorProvider.SetError(this.txtTimeOut, "");

			//不能大于9999
			int iInput = 0;
			// TryParse leaves 0 when the text does not parse, so non-numeric text passes this
			// range check and keeps the error set above; the range is 0 to 9999.
			int.TryParse(this.txtTimeOut.Text.Trim(),out iInput);
			// Example: "12000" parses, so the earlier error is cleared and then replaced by the
			// too-large error; "-1" is also flagged here.
			if (iInput>9999 || iInput<0)
			{
				string sMsg =	Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.TimeoutTooLarge");
				CustomMsgBox.ShowMsg(sMsg);
				errorProvider.SetError(this.txtTimeOut, sMsg);
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private bool IsNumeric(string strText) 
		{ 
			
			try 
			{ 
				// int.Parse allows surrounding whitespace and a sign, so " -5 " counts as numeric;
				// values outside the Int32 range and empty text return false.
				Int32 i=int.Parse(strText); 
				return true; 
			} 
			catch 
			{ 
				return false; 
			} 
		} 

		private void txtDataSourceCode_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// In edit mode the code cannot change, so neither the empty check nor the duplicate
			// check applies.
			if(this.txtDataSourceCode.ReadOnly) return;

			if (this.txtDataSourceCode.Text.Trim().Length==0)
			{
				// Only the error icon is set for an empty code; the message box comes later from
				// ValidateInput.
				errorProvider.SetError(this.txtDataSourceCode, Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.NullDsiName"));
			}
			else if (m_code2DataSource.Contains(this.txtDataSourceCode.Text))
			{
				CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.CodeExisted1"));
				errorProvider.SetError(this.txtDataSourceCode, Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.CodeExisted2"));
				txtDataSourceCode.Focus();
			}
			else errorProvider.SetError(this.txtDataSourceCode, "");

		}

		//发送Tab命令
		private void SendTabKey(System.Windows.Forms.KeyPressEventArgs e)
		{
			// 13 is the carriage return from Enter; sending Tab makes Enter move focus to the next
			// control. Handled is not set.
			if(e.KeyChar ==13)
			{
				SendKeys.Send("{TAB}");
			}
		}

		private void txtDataSourceCode_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			SendTabKey(e);
		}

		private void txtDBServer_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
	
			SendTabKey(e);
		}

		private void txtUserName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			SendTabKey(e);
		}

		private void txtPwd_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			SendTabKey(e);
		}

		//初始化add
		private void initForm()
		{
			//初始化第一个元素
			lvProvider.Items[0].Selected = true;
			//password用●显示
			txtPwd.PasswordChar = '●';
			//是否允许修改连接用户名
			txtUserName.Enabled = IsChangeDBUser();

			// Edit-mode initialization overwrites this with the edited code.
			CodeName = string.Empty;
		}

		//初始化编辑界面
		private void initForm(DataSourceInfo dsi)
		{
			// The shared add-mode setup runs first, so edit mode inherits the masked password box,
			// the user-name rule and the default provider row.
			initForm();
			//编辑时，code界面不可编辑
			txtDataSourceCode.ReadOnly = true;
			//更新界面
			InitConnectionInfo(dsi);
			// Runs after InitConnectionInfo because setting the password text enables the test
			// button.
			cmdTestConn.Enabled = false;
			this.Text = Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.ModifyComplexTitle");
			// Resets the flag that the placeholder text set through txtPwd_TextChanged, so an
			// unchanged edit sends no password.
			m_ChangedPwd = false;
			CodeName = dsi.DataSourceCode;
		}


		/// <summary>
		/// 从注册表读取是否允许帐套管理和帐套管理用户分离
		/// </summary>
		/// <returns>true 允许；false 不允许</returns>
		private bool IsChangeDBUser()
		{
			// A missing or empty registry value gives false, "0" gives false, and any other value
			// gives true; any exception also gives false.
			bool bReturn = false;
			try
			{
				selsaro.VariousTech.securityAndCreditIdentity.U8SystemInfo u8 = new selsaro.VariousTech.securityAndCreditIdentity.U8SystemInfo();
				
				string sRegKey = u8.SystemRegKey+u8.VERSION;
				string strEnable1 = selsaro.VariousTech.securityAndCreditIdentity.RegistryService.ReadKey(sRegKey,"EnableChangeDBUser");
				if (strEnable1==null || strEnable1.Length==0)
				{
					bReturn = false;
				}
				else
				{
					bReturn = strEnable1=="0"?(false):(true);
				}

			}
			catch
			{
				bReturn = false;
			}
            return bReturn;
		}

		//初始化界面，取外包CONFIG.XML文件的值
		private void InitConnectionInfo(DataSourceInfo dsi)
		{
			this.txtUserName.Text = dsi.UserName;
			// The stored password is never loaded; the box only shows a placeholder.
			this.txtPwd.Text = "********";
			this.txtDBServer.Text =dsi.ServerName;
			if (dsi.UseTrusted)
			{
				this.rbWindows.Checked= true;
			}
			else
				this.rbSqlServer.Checked = true;

			// An unrecognized provider string leaves the row selected by initForm.
			switch (dsi.DataSourceProvider)
			{
                case "SQLOLEDB":
                    this.lvProvider.Items[0].Selected = true;	//ms sql server
                    break;
                case "msdaora":
                    this.lvProvider.Items[1].Selected = true;	//ms oracle
                    break;
                case "Microsoft.Jet.OLEDB.4.0":
                    this.lvProvider.Items[2].Selected = true;
                    break;
			}

			this.txtDataSourceCode.Text = dsi.DataSourceCode;
			this.txtTimeOut.Text = dsi.ConnectTimeout.ToString();
		}

		private void txtDBServer_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Skips the check while the browse button has focus, so clicking it with an empty box
			// does not raise the message first.
			if (btnRefServers.Focused == true)return;
			if (this.txtDBServer.Text.Trim().Length == 0)
			{
				string sMsg = Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.NullDBServer");
				CustomMsgBox.ShowMsg(sMsg);
				errorProvider.SetError(this.txtDBServer, sMsg);
			}
			else errorProvider.SetError(this.txtDBServer, "");
			
		}

		private void txtDataSourceCode_Validated(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Checks the code, then the server, then the timeout, stopping at the first failure and
		/// focusing that box. Duplicate codes are not checked here.
		/// </summary>
		private bool ValidateInput()
		{
			if (this.txtDataSourceCode.Text.Trim().Length==0)
			{
				CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.NullDsiName"));
				txtDataSourceCode.Focus();
				return false;
			}

			if (this.txtDBServer.Text.Trim().Length == 0)
			{
				CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.NullDBServer"));
				txtDBServer.Focus();
				return false;
			}

			return ValidateTimeOut();
		}

		// An empty timeout box means the default; other text must be a whole number.
		private bool ValidateTimeOut()
		{
			if (this.txtTimeOut.Text.Length != 0 && !IsNumeric(this.txtTimeOut.Text))
			{
				CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.InvalidNumeric"));
				txtTimeOut.Focus();
				return false;
			}
			return true;
		}

		/// <summary>
		/// 限制数据源与数据库用户不可使用(*) (_) 的以及非法字符
		/// </summary>
		private void txtDataSourceCode_TextChanged(object sender, System.EventArgs e)
		{
			// Example: typing "ab*cd" sets the text to "ab" plus a NUL character, so the bad
			// character and everything after it are lost. Setting Text raises this handler again,
			// but NUL is not in the list, so the repeat finds nothing.
			string BadStr = "*_%'|?<>&#@";

			for (int i = 0; i < this.txtDataSourceCode.TextLength ;i++)
			{
				if (BadStr.IndexOf(this.txtDataSourceCode.Text.Substring(i,1))>=0)
				{
					this.txtDataSourceCode.Text = this.txtDataSourceCode.Text.Substring(0,i)+"\0";
					this.txtDataSourceCode.SelectionStart = i;

				}
			}
		}

		private void txtPwd_TextChanged(object sender, System.EventArgs e)
		{
			// Any change, including the placeholder and a new password written by
			// btnSetPassword_Click, counts as a password change.
			this.cmdTestConn.Enabled = true;
			this.m_ChangedPwd = true;
			string BadStr = "\"";

			for (int i = 0; i < this.txtPwd.TextLength ;i++)
			{
				if (BadStr.IndexOf(this.txtPwd.Text.Substring(i,1))>=0)
				{
					this.txtPwd.Text = this.txtPwd.Text.Substring(0,i)+"\0";
					this.txtPwd.SelectionStart = i;
					// Stops after the first double quote, because the text has already been cut at
					// that point.
					return;
				}
			}
		}

		private void tb_SelectionChanged(object sender, System.EventArgs e)
		{
			// Page 0 holds the provider list, which Load hides, so selecting it jumps to the
			// connection page.
			if (tb.SelectedIndex == 0) 
			{
				tb.SelectedIndex = 1;
			}
		}

		private void btnSetPassword_Click(object sender, System.EventArgs e)
		{
			// Only the timeout is checked, because CollectConnectionInfo throws on non-numeric
			// timeout text.
			if (!ValidateTimeOut()) return;
			DataSourceInfo dsi = CollectConnectionInfo();

			//判断Windows集成安全性方式
			if (dsi.UseTrusted)
			{
				CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.NotAllowedModifyPass"));
				return;
			}
			

			FrmPassword frmPass = new FrmPassword() ;
			if (frmPass.ShowDialog(this) == DialogResult.OK)
			{
				// Repaints the form after the modal password dialog closes, before the server
				// call.
				Refresh();
				try
				{
                    NetworkServer NS = new NetworkServer();
					NS.SetPassWord(dsi.ServerName,frmPass.getOldPass(),frmPass.getPass(),dsi.UserName);
					//更新密码
					txtPwd.Text = frmPass.getPass();
					this.cmdTestConn.Enabled = true;
					m_ChangedDBPwd = true;
					m_ChangedPwd = true;
				}
				catch(Exception ex)
				{
					CustomMsgBox.ShowMsg(ex.Message);
				}
				
			}
			
			frmPass.Dispose();
		}

		private void rbWindows_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbWindows.Checked)
			{
				this.cmdTestConn.Enabled =true;
				//用户名密码不可用
				this.txtPwd.Enabled = false;
			}
		}

		private void rbSqlServer_CheckedChanged(object sender, System.EventArgs e)
		{
			// This handler also runs when the button is unchecked; the test button is disabled
			// unless the password has changed.
			if (!m_ChangedPwd) 
			{
				this.cmdTestConn.Enabled =false;
			}
		}

		private void tabPage4_PropertyChanged(ControlLib.Controls.TabControls.TabPage page, ControlLib.Controls.TabControls.TabPage.Property prop, object oldValue)
		{
		
		}

		private void FrmAddComplex_Load(object sender, System.EventArgs e)
		{
			
			// Hides and shrinks the provider page, so the fixed default provider row is used.
			this.tabPage1.Visible = false;
			this.tabPage1.Enabled = false;
			this.tabPage1.Size = new System.Drawing.Size(0,0);
			this.tabPage2.Selected = true;
			this.tabPage2.Width = tb.Width;
			this.tabPage3.Width = tb.Width;
			this.tabPage4.Width = tb.Width;
		}

		private void FrmAddComplex_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (txtDataSourceCode.ReadOnly)
			{
				// Only reached in edit mode after SetPassWord succeeded on the server but before a
				// save; choosing No closes without storing the new password in the config.
				if (this.m_ChangedDBPwd)
				{
				
					DialogResult drResult;
					drResult=MessageBox.Show(this,Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.WarnPasswordModified"),Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.MsgboxTitle"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);

					if (drResult==DialogResult.Yes)
					{
						save();
					}
				}
			}
		}

	}
}
