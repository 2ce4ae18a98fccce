/*
 * Tests one workflow engine server and shows its details in a small dialog. The constructor that
 * takes a server name builds an EngineEnvironmentManager from the current login, puts the name in
 * a read-only box and runs CheckEngine at once, so the details appear as soon as the dialog opens.
 * The Test button reruns the same check and then shows a message box. CheckEngine asks the manager
 * for a broker for that name, then fills the read-only rich text box with either the broker's
 * details or the error text the manager returned in msg.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin.Engine;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// EngineInfo 的摘要说明。
	/// </summary>
	public class EngineInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bnClose;
		private System.Windows.Forms.RichTextBox rtxtEngineContent;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.TextBox txtEngineName;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 引擎环境管理类
		/// </summary>
		private EngineEnvironmentManager  engManager=null;
		/// <summary>
		/// 错误信息的定义类
		/// </summary>
		private UFIDA.U8.WorkFlow.Admin.ResultInfo msg=new UFIDA.U8.WorkFlow.Admin.ResultInfo();
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EngineInfo()
		{
			components = null;
			// Windows 窗体设计器支持所必需的
			InitializeComponent();

			//初始化界面显示
			bnClose.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00199");//"关闭";
			btnTest.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00200");//"测试";
			label1.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00201");//"引擎服务器";
			this.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00202");//"引擎属性";
			// F1 opens help entry "0". Without KeyPreview, the form's own KeyUp does not see keys
			// pressed in child controls, so the text box gets the same handler.
			this.KeyUp+=new KeyEventHandler(EngineInfo_KeyUp);
			this.txtEngineName.KeyUp+=new KeyEventHandler(txtEngineName_KeyUp);
		}

		private void txtEngineName_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
				Agency.ShowHelp("0");

		}

		private void EngineInfo_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1)
				Agency.ShowHelp("0");
		}

		/// <summary>
		/// This is the only constructor that sets engManager, which CheckEngine needs; the
		/// parameterless constructor does not set it.
		/// </summary>
		public EngineInfo(string EngineName)
		{
			components = null;
			// Windows 窗体设计器支持所必需的
			InitializeComponent();

			//初始化界面显示
			bnClose.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00199");//"关闭";
			btnTest.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00200");//"测试";
			label1.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00201");//"引擎服务器";
			this.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00202");//"引擎属性";
			engManager=new EngineEnvironmentManager(LoginInfo.getU8Login());

			// The name is set before the check because the check is passed the text box's
			// contents. Here the call serves to fill the details box with either the server
			// details or the manager's error text.
			this.txtEngineName.Text=EngineName;
			//测试引擎服务是否有效
			bool bReturn=CheckEngine(txtEngineName.Text);
			this.KeyUp+=new KeyEventHandler(EngineInfo_KeyUp);
			this.txtEngineName.KeyUp+=new KeyEventHandler(txtEngineName_KeyUp);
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.bnClose = new System.Windows.Forms.Button();
			this.rtxtEngineContent = new System.Windows.Forms.RichTextBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.txtEngineName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// bnClose
			this.bnClose.Location = new System.Drawing.Point(240, 208);
			this.bnClose.Name = "bnClose";
			this.bnClose.Size = new System.Drawing.Size(75, 23);
			this.bnClose.TabIndex = 11;
			this.bnClose.Text = "关闭";
			this.bnClose.Click += new System.EventHandler(this.bnClose_Click);
			// rtxtEngineContent
			this.rtxtEngineContent.Location = new System.Drawing.Point(8, 45);
			this.rtxtEngineContent.Name = "rtxtEngineContent";
			this.rtxtEngineContent.ReadOnly = true;
			this.rtxtEngineContent.Size = new System.Drawing.Size(304, 152);
			this.rtxtEngineContent.TabIndex = 10;
			this.rtxtEngineContent.Text = "";
			// btnTest
			this.btnTest.Location = new System.Drawing.Point(240, 13);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(75, 23);
			this.btnTest.TabIndex = 9;
			this.btnTest.Text = "测试";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// txtEngineName
			this.txtEngineName.Location = new System.Drawing.Point(96, 13);
			this.txtEngineName.Name = "txtEngineName";
			this.txtEngineName.ReadOnly = true;
			this.txtEngineName.Size = new System.Drawing.Size(128, 21);
			this.txtEngineName.TabIndex = 8;
			// label1
			this.label1.Location = new System.Drawing.Point(8, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 7;
			this.label1.Text = "引擎服务器";
			// EngineInfo
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(328, 237);
			this.Controls.Add(this.bnClose);
			this.Controls.Add(this.rtxtEngineContent);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.txtEngineName);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EngineInfo";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "引擎属性";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnTest_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only name skips the test without any message. Both outcomes
			// use the caption key 00204, and the details or error text are already in the rich
			// text box when the message appears.
			if(txtEngineName.Text.Trim()!="")
			{
				if(CheckEngine(txtEngineName.Text))
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00203"),peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00204"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);//"引擎链接正常","测试引擎链接",,
				else
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00205"),peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00204"),MessageBoxButtons.OK,MessageBoxIcon.Warning);//"引擎链接失败,请检查注册信息中服务器地址的正确性","引擎测试",
			}
		}

		private void bnClose_Click(object sender, System.EventArgs e)
		{
			this.Close() ;
		}

		/// <summary>
		/// 测试引擎连接
		/// </summary>
		private bool CheckEngine(string strEngineName)
		{
			// Clearing first stops a failed retest from leaving the previous server's details on
			// screen.
			rtxtEngineContent.Text="";
			// msg is a shared field, so after a failed lookup it holds that lookup's error text. A
			// null broker is the only failure case checked here.
			EngineBroker broker=engManager.GetEngineBroker(strEngineName,ref msg);
			if(broker==null)
			{
				rtxtEngineContent.Text=msg.Message;
				return false;
			}
			else
			{
				//取得引擎信息并显示
				rtxtEngineContent.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00207")+broker.EngineServerName+"\n"; //服务器名称：
				// Only the first two lines end with a newline, so the result is three lines with
				// no trailing break.
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00208")+broker.EngineServerDescrption+"\n";   //服务器描述：
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00209")+broker.MOMServerName;    //服务器中间件：
				return true;
			}
		}
	}
}
