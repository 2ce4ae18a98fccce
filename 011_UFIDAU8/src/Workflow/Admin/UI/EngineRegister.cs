/*
 * Registers a workflow engine server by name and shows the result in a read-only rich text box.
 * The user types a name, and Add passes it to the EngineEnvironmentManager, which the constructor
 * builds from the current U8 login. On failure the box shows the Message left in the shared
 * ResultInfo; on success it shows the returned broker's server name, description and MOM server
 * name. A message box then reports the outcome. The test handler looks the name up through
 * CheckEngine and fills the same box the same way. F1 opens help, and both Close and Cancle close
 * the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace UFIDA.U8.Workflow.Admin.UI
{
	public class EngineRegister : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtEngineName;
		private System.Windows.Forms.RichTextBox rtxtEngineContent;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnCancle;
		private System.Windows.Forms.Button bnClose;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnTest;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// enging manager class
		/// </summary>
		private UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engManager=null;
		/// <summary>
		/// message
		/// </summary>
		private UFIDA.U8.WorkFlow.Admin.ResultInfo msg=new UFIDA.U8.WorkFlow.Admin.ResultInfo();
		public EngineRegister()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// Captions come from the resource manager and overwrite the designer defaults, so
			// these lines must stay after InitializeComponent.
			this.label1.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00201");
			this.btnAdd.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00247");
			this.btnCancle.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00248");
			this.bnClose.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00199");
			this.btnTest.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00200");
			this.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00251");
			// One manager per form, shared by the Add and the lookup paths.
			engManager=new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
			// KeyPreview is not set, so the form's KeyUp does not see keys typed into the focused
			// text box; the box therefore gets its own F1 handler opening the same help topic.
			this.txtEngineName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtEngineName_KeyUp);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.EngineRegister_KeyUp);
			this.btnTest.Visible=false;
		}
		private void EngineRegister_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==System.Windows.Forms.Keys.F1)
			{
				Agency.ShowHelp("0");
			}
			
		}

		private void txtEngineName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==System.Windows.Forms.Keys.F1)
			{
				Agency.ShowHelp("0");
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtEngineName = new System.Windows.Forms.TextBox();
			this.rtxtEngineContent = new System.Windows.Forms.RichTextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnCancle = new System.Windows.Forms.Button();
			this.bnClose = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.btnTest = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "引擎服务器";
			// 
			// txtEngineName
			// 
			this.txtEngineName.Location = new System.Drawing.Point(104, 24);
			this.txtEngineName.Name = "txtEngineName";
			this.txtEngineName.Size = new System.Drawing.Size(128, 21);
			this.txtEngineName.TabIndex = 1;
			// 
			// rtxtEngineContent
			// 
			this.rtxtEngineContent.Location = new System.Drawing.Point(16, 56);
			this.rtxtEngineContent.Name = "rtxtEngineContent";
			this.rtxtEngineContent.ReadOnly = true;
			this.rtxtEngineContent.Size = new System.Drawing.Size(304, 152);
			this.rtxtEngineContent.TabIndex = 3;
			this.rtxtEngineContent.Text = "";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(96, 248);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 4;
			this.btnAdd.Text = "加入";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnCancle
			// 
			this.btnCancle.Location = new System.Drawing.Point(176, 248);
			this.btnCancle.Name = "btnCancle";
			this.btnCancle.Size = new System.Drawing.Size(75, 23);
			this.btnCancle.TabIndex = 5;
			this.btnCancle.Text = "取消";
			this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
			// 
			// bnClose
			// 
			this.bnClose.Location = new System.Drawing.Point(256, 248);
			this.bnClose.Name = "bnClose";
			this.bnClose.Size = new System.Drawing.Size(75, 23);
			this.bnClose.TabIndex = 6;
			this.bnClose.Text = "关闭";
			this.bnClose.Click += new System.EventHandler(this.bnClose_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 23);
			this.label2.TabIndex = 7;
			// 
			// btnTest
			// 
			this.btnTest.Location = new System.Drawing.Point(256, 24);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(75, 23);
			this.btnTest.TabIndex = 2;
			this.btnTest.Text = "测试";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// EngineRegister
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(344, 309);
			this.Controls.Add(this.bnClose);
			this.Controls.Add(this.btnCancle);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.txtEngineName);
			this.Controls.Add(this.rtxtEngineContent);
			this.MaximizeBox = false;
			this.Name = "EngineRegister";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "引擎注册";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void bnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			this.rtxtEngineContent.Text="";
			// The name goes in as typed, with no trim or empty check, unlike the test path. A null
			// broker means failure, and msg, passed by ref and kept as a field across calls, then
			// holds the reason.
			UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker engBroker = engManager.RegisterEngine(txtEngineName.Text,"",ref msg);
			if(engBroker==null)
			{
				// Both outcomes use the same message box caption key and differ only in body text
				// and icon.
				this.rtxtEngineContent.Text=msg.Message;
				MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00252"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00253"),MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
			else
			{
				// Builds three lines: server name, description, then MOM server name, each
				// prefixed by a resource label. The last line has no trailing newline.
				rtxtEngineContent.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00207")+engBroker.EngineServerName+"\n";
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00208")+engBroker.EngineServerDescrption+"\n";
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00209")+engBroker.MOMServerName;
				MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00257"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00253"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// 检查引擎在基础数据库里面是否存在
		/// </summary>
		/// <param name="strEngineName"></param>
		/// <returns></returns>
		private bool CheckEngine(string strEngineName)
		{
			this.rtxtEngineContent.Text="";
			// Only looks the engine up and registers nothing. A null result is treated as "not
			// present", and the text shown is whatever the lookup left in msg.
			UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker engBroker = this.engManager.GetEngineBroker(strEngineName,ref msg);
			if(engBroker==null)
			{
				this.rtxtEngineContent.Text=msg.Message;
				return false;
			}
			else
			{
				rtxtEngineContent.Text=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00207")+engBroker.EngineServerName+"\n";
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00208")+engBroker.EngineServerDescrption+"\n";
				rtxtEngineContent.Text+=peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00209")+engBroker.MOMServerName;
				return true;
			}
		}

		/// <summary>
		/// Does the same as bnClose_Click.
		/// </summary>
		private void btnCancle_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		private void btnTest_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only name skips the lookup silently. Otherwise the untrimmed
			// text is passed on, so " abc" is looked up with its leading space.
			if(this.txtEngineName.Text.Trim()!="")
			{
				if(CheckEngine(this.txtEngineName.Text))
				{
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00203"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00204"),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00205"),peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineinfo.00204"),MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				}
			}
		}
	}
}
