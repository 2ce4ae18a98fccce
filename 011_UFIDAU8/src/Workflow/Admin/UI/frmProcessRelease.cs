/*
 * Shows a workflow process model in a dialog, lists its service-call nodes with a binding for
 * each, and releases the model. On Load, the model is drawn and then one row is built per node;
 * when a MOM server parameter exists, every unbound row is filled with the design-time default
 * application. On release, each row's binding is checked against the service directory and written
 * back into its node. The process document is then saved to a temporary XML file and handed to
 * FlowModel. An empty Version selects the plain release path; a non-empty one selects the
 * old-version path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI;
using UFIDA.U8.Workflow.Admin.Contraller;
using UFIDA.U8.Workflow.Designtime.Process.Node;
using UFIDA.U8.Workflow.Designtime.Process;
using System.Data;
using System.Data.OleDb;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using SelsaRo.AIF.MOM.ServiceDirectoryReferences;
using SelsaRo.AIF.MOM.MOMIntegrationPortal;
using SelsaRo.AIF.MOM.Common;
using SelsaRo.AIF.MOM.BusinessEntityTreeView;
using System.IO;
using UFIDA.U8.Workflow.Admin.DataModel;
using SelsaRo.AIF.MOM.MOMIntegrationPortal.API;
using System.Text;


namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// Summary description for frmProcessRelease.
	/// </summary>
	public partial class frmProcessRelease : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRelease;
		private System.Windows.Forms.ListView lvActivity;
		private string PDID="";
		/// <summary>
		/// Id of the model that ShowModel loads and DoRelease releases.
		/// </summary>
		private string modelID;
		private string AccountID="";
		private string Year="";
        /// <summary>
        /// Empty selects the single-model LoadGrah overload and ReleaseProcess; any other value
        /// selects the versioned LoadGrah overload and ReleaseOldVersion.
        /// </summary>
        private string Version = "";
		/// <summary>
		/// Becomes true only after a successful release, and stays false on cancel or on any failed
		/// path.
		/// </summary>
		internal bool Result=false;
		private UFIDA.U8.Workflow.Admin.Contraller.ReleaseContraller reContraller;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button btnRef;
        /// <summary>
        /// Assigned only inside ReadDesignTimeSetting, after the MOMServer check and the attribute
        /// read. DoRelease queries it once per list row.
        /// </summary>
        private SelsaRo.AIF.MOM.ServiceDirectoryReferences.ServiceDirectory serviceDir;
        private ctlProcessModel ctlModel;
        private Label label2;
        private ComboBox comboBox1;
        /// <summary>
        /// AppSys to AppTag are filled by reference from the design-time attributes; AppSys becomes
        /// the default binding shown in textBox1.
        /// </summary>
        private string AppSys = "";
        private string AppType = "";
        private string MsgType = "";
        private string AppTag = "";
        internal string NewFlowDisplayName = "";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Leaves Version empty, so the model is shown and released through the non-versioned
        /// calls. Unlike the four-argument constructor, it replaces the designer texts with
        /// localized strings and hooks both Resize handlers.
        /// </summary>
        public frmProcessRelease(string accountID, string year, string modelid)
        {
            InitializeComponent();
            //初始化界面文本信息
            label2.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00364");
            label1.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00365");
            btnRef.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00366");
            btnCancel.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.engineregister.00248");
            btnRelease.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00088");
            this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00369");
            modelID = modelid;
            AccountID = accountID;
            Year = year;
            reContraller = new ReleaseContraller(LoginInfo.getWFOleConString()); //用于绑定远端服务
            // frmProcessRelease_Resize has an empty body; groupBox1_Resize right-aligns the two
            // buttons.
            this.Resize += new EventHandler(frmProcessRelease_Resize);
            groupBox1.Resize += new EventHandler(groupBox1_Resize);

            //系统功能预留实现，帮助
            ctlModel.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctlModel_KeyUp);
            lvActivity.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvActivity_KeyUp);
            btnCancel.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnCancel_KeyUp);
            btnRelease.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnRelease_KeyUp);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmProcessRelease_KeyUp); 
        }

        /// <summary>
        /// Ignores every key except F1; the four control handlers below behave the same way.
        /// </summary>
        private void frmProcessRelease_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        private void btnRelease_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        private void btnCancel_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }

        }

        private void lvActivity_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }

        }

        private void ctlModel_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }

        }

		/// <summary>
		/// A non-empty version switches ShowModel and DoRelease to their versioned calls. This
		/// constructor keeps the designer texts and does not hook the Resize handlers.
		/// </summary>
		public frmProcessRelease(string accountID,string year,string modelid,string version)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
            modelID = modelid;
			AccountID=accountID;
			Year=year;
            Version = version;
			reContraller=new ReleaseContraller(LoginInfo.getWFOleConString());//用于绑定远端服务
            //系统功能预留实现，帮助
            ctlModel.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctlModel_KeyUp);
            lvActivity.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvActivity_KeyUp);
            btnCancel.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnCancel_KeyUp);
            btnRelease.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btnRelease_KeyUp);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmProcessRelease_KeyUp);
		}

        #region 延迟加载设计时设置
        /// <summary>
        /// Does nothing when the MOMServer parameter is missing or empty. Any exception is only
        /// written to the console, which leaves the list bindings unchanged.
        /// </summary>
        private void ReadDesignTimeSetting()
        {
            string momServer = GetMOMServer(LoginInfo.getWFOleConString());
            if (momServer != "")
            {
                     try
                     {
                         UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetDesignTimeBusinessEntityAttribute(LoginInfo.getWFConString(), modelID, ref AppSys, ref AppType, ref MsgType, ref AppTag);
                           // The directory built here is the same instance that DoRelease later
                           // uses to check every row's binding.
                           serviceDir = new SelsaRo.AIF.MOM.ServiceDirectoryReferences.ServiceDirectory(LoginInfo.getLocalMOMConstring(), true);
                         //读取默认的绑定环节，设置并刷新列表
                         string preValue = textBox1.Text; 
                        SelsaRo.AIF.MOM.BusinessEntityTreeView.BusinessEntity be = serviceDir.SelectIntegrationPoint(AppSys, AppType, MsgType, AppTag);

                         textBox1.Text = AppSys;
                         // On the first run both textBox1 and every third column are empty. With
                         // AppSys "X", preValue "" matches every row, so all rows become "X".
                         UpdateListViewData(textBox1.Text, preValue);
                     }
                     catch (Exception ex)
                     {
                         System.Console.WriteLine(ex.Message);
                     }
            }   
        }
        #endregion 


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is disposed here; the base call disposes the controls.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.ctlModel = new ctlProcessModel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lvActivity = new System.Windows.Forms.ListView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRef = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnRelease = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.ctlModel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(530, 375);
            this.panel1.TabIndex = 0;
            // 
            // ctlModel
            // 
            this.ctlModel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlModel.Location = new System.Drawing.Point(0, 0);
            this.ctlModel.Name = "ctlModel";
            this.ctlModel.Size = new System.Drawing.Size(528, 373);
            this.ctlModel.TabIndex = 0;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 375);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 0);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.groupBox2);
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(4, 375);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(526, 0);
            this.panel2.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lvActivity);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 112);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(524, 0);
            this.panel3.TabIndex = 5;
            // 
            // lvActivity
            // 
            this.lvActivity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvActivity.FullRowSelect = true;
            this.lvActivity.GridLines = true;
            this.lvActivity.Location = new System.Drawing.Point(0, 0);
            this.lvActivity.MultiSelect = false;
            this.lvActivity.Name = "lvActivity";
            this.lvActivity.Size = new System.Drawing.Size(524, 0);
            this.lvActivity.TabIndex = 0;
            this.lvActivity.UseCompatibleStateImageBehavior = false;
            this.lvActivity.View = System.Windows.Forms.View.Details;
            this.lvActivity.SelectedIndexChanged += new System.EventHandler(this.lvActivity_SelectedIndexChanged);
            this.lvActivity.DoubleClick += new System.EventHandler(this.lvActivity_DoubleClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel4);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(524, 112);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.comboBox1);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Controls.Add(this.label1);
            this.panel4.Controls.Add(this.btnRef);
            this.panel4.Controls.Add(this.textBox1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(3, 17);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(518, 95);
            this.panel4.TabIndex = 3;
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(72, 64);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(176, 20);
            this.comboBox1.TabIndex = 3;
            this.comboBox1.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "帐套信息";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(518, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "默认绑定配置";
            // 
            // btnRef
            // 
            this.btnRef.Location = new System.Drawing.Point(248, 24);
            this.btnRef.Name = "btnRef";
            this.btnRef.Size = new System.Drawing.Size(56, 24);
            this.btnRef.TabIndex = 0;
            this.btnRef.Text = "参照";
            this.btnRef.Click += new System.EventHandler(this.btnRef_Click);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox1.Enabled = false;
            this.textBox1.Location = new System.Drawing.Point(0, 24);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(246, 21);
            this.textBox1.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCancel);
            this.groupBox1.Controls.Add(this.btnRelease);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, -72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(524, 72);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(200, 32);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnRelease
            // 
            this.btnRelease.Location = new System.Drawing.Point(120, 32);
            this.btnRelease.Name = "btnRelease";
            this.btnRelease.Size = new System.Drawing.Size(75, 23);
            this.btnRelease.TabIndex = 0;
            this.btnRelease.Text = "发布";
            this.btnRelease.Click += new System.EventHandler(this.btnRelease_Click);
            // 
            // frmProcessRelease
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(530, 375);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.Name = "frmProcessRelease";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "流程模型发布";
            this.Load += new System.EventHandler(this.frmProcessRelease_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        #region self
		/// <summary>
		/// Sizes the form to three quarters of the primary working area and offsets it by one
		/// eighth on each side, which centers it. For example, 1920×1040 gives 1440×780 at
		/// (240,130).
		/// </summary>
		private void selfLayout()
		{
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width * 3 / 4;
            this.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height * 3 / 4;
            int left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 8;
            int top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 8;
            this.Location = new Point(left, top);
          
			this.StartPosition=FormStartPosition.CenterParent;
            this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00370");
			ctlModel.Width=this.Width/2;
            // Places the buttons from groupBox2's width, 10 pixels apart, until groupBox1_Resize
            // repositions them.
            btnCancel.Left = groupBox2.Width - btnCancel.Width - 10;
            btnRelease.Left = btnCancel.Left - btnRelease.Width - 10;
		}
        /// <summary>
        /// Order matters here. Columns must exist before rows, because rows have three cells. The
        /// model must be loaded before its service configs are read. ReadDesignTimeSetting needs
        /// the rows that LoadListData adds. If the model fails to load, nothing is listed and
        /// release is disabled.
        /// </summary>
        private void frmProcessRelease_Load(object sender, System.EventArgs e)
		{
			selfLayout();//布局本窗体
			InitListHead();
			if(!ShowModel())
			{
                string caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.ctlprocessmodel.00198");
                string text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00372");
				MessageBox.Show(this,text,caption,MessageBoxButtons.OK,MessageBoxIcon.Error);
				btnRelease.Enabled=false;
			}
			else
			{
                
                LoadListData();
                LoadAccount();
                ReadDesignTimeSetting();
                
			}
		}
        /// <summary>
        /// Returns the value of the 'MOMServer' engine parameter from the first matching row, or ""
        /// when there is no row. CloseConnection makes disposing the reader also close the
        /// connection that was opened above.
        /// </summary>
        private string GetMOMServer(string WFConstring)
        {
            OleDbConnection con = new OleDbConnection(WFConstring);
            string sSql = "select cParamValue from Table_EngineParam where cParamName = 'MOMServer'";
            OleDbCommand cmd = new OleDbCommand(sSql, con);
            con.Open();
            using (OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
            {
                if (dr.HasRows)
                {
                    dr.Read();
                    string momServer = dr["cParamValue"].ToString();
                    if (momServer != null)
                    {
                        return momServer;
                    }
                    else
                    {
                        return "";
                    }                
                }
                else
                    return "";
            }
        }
		#endregion
#region Event Handler
		/// <summary>
		/// Release proceeds only when every row has a binding and the user confirms; otherwise a
		/// warning is shown and nothing changes.
		/// </summary>
		private void btnRelease_Click(object sender, System.EventArgs e)
		{
            string strCaption;
            string strText;
			if(ValidateListView())
			{
                //是否继续发布 
                strCaption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00375");
                strText = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00376");
				DialogResult dr = MessageBox.Show(this,strText,strCaption,MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if(dr==DialogResult.Yes)
				{
					DoRelease();
				}
			}
			else
			{ 
                //内置功能绑定参数不能为空
                strCaption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014");
                strText = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00378");
				MessageBox.Show(this,strText,strCaption,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Closes without releasing only after confirmation, so Result stays false.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            //确认退出 
            string strCaption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00375");
            string strText = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00380"); 
			DialogResult dr = MessageBox.Show(this,strText,strCaption,MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if(dr==DialogResult.Yes){this.Close();}
		}
#endregion
		
#region Slef Method
		/// <summary>
		/// 初始化列表头
		/// </summary>
		private void InitListHead()
		{
			ColumnHeader[] colhead = new ColumnHeader[3]; 
			ColumnHeader colhid = new ColumnHeader();
			ColumnHeader colhname = new ColumnHeader();
			ColumnHeader collabname = new ColumnHeader();
            colhid.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00381");
			colhid.Width = lvActivity.Width/4;
            colhname.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00382");
			colhname.Width = lvActivity.Width*3/8;
            collabname.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00383");
			collabname.Width = lvActivity.Width*3/8;
			lvActivity.Columns.Add(colhid);
			lvActivity.Columns.Add(colhname);
			lvActivity.Columns.Add(collabname);

		}

		/// <summary>
		/// Adds one row per service-call node in the loaded model. The row text is the node ID, the
		/// second cell is the name, and the empty third cell waits for a binding.
		/// </summary>
		private void LoadListData()
		{
            UFIDA.U8.Workflow.Designtime.Process.Node.InvokeObjectCollection servicesConfig = ctlModel.GetSevicesConfigs();
            foreach (UFIDA.U8.Workflow.Designtime.Process.Node.InvokeObject invokeOb in servicesConfig)
            {
                ListViewItem lvItem = new ListViewItem();
                lvItem.Text = invokeOb.ID;
                lvItem.SubItems.Add(invokeOb.Name);
                lvItem.SubItems.Add("");
                lvActivity.Items.Add(lvItem);
            }
            
		}


		//**根据默认的值，用命名空间更新。
		/// <summary>
		/// 更新 列表中的数据
		/// </summary>
		/// <param name="currentValue">应用默认</param>
		/// <param name="preValue">节点命名空间</param>
		private void UpdateListViewData(string currentValue,string preValue)
		{
			//用命名空间更新。
			//更策方式，没有被改变过的才会更新			
			foreach(ListViewItem item in lvActivity.Items)
			{
                if (item.SubItems[2].Text == preValue)
                {
                    item.SubItems[2].Text = currentValue;
                }
			}
		}



		#endregion

        private void lvActivity_SelectedIndexChanged(object sender, System.EventArgs e)
        {
     
        }
        /// <summary>
        /// Fills the hidden account combo with one "(id)name" entry per row of ua_account and
        /// selects the first entry if there is one. The reader is closed explicitly because it is
        /// not in a using block.
        /// </summary>
        private void LoadAccount()
        {
            string sql = "select cAcc_Id,cAcc_Name from ua_account";
            OleDbConnection con = new OleDbConnection(LoginInfo.getAppOleConString());
            OleDbCommand cmd = new OleDbCommand(sql, con);
            con.Open();
            OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    comboBox1.Items.Add("(" + dr["cAcc_Id"].ToString() +")"+ dr["cAcc_Name"].ToString());
                }
            }
            if (comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
            }
            dr.Close();
            con.Close();
        }
        //由帐套ID和帐套名切出帐套ID
        private string GetAccID(string AccountString)
        {
            int i = AccountString.IndexOf(")");
            return AccountString.Substring(1, i - 1);
        }
        //由帐套ID和帐套名切出帐套名
        private string GetAccName(string AccountString)
        {
            int i = AccountString.IndexOf(")");
            return AccountString.Substring(i + 1);
        }

        /// <summary>
        /// True only when textBox1 holds any text.
        /// </summary>
        private bool ValidateTextBox()
        {
            //验证TextBox的内容
            if (textBox1.Text == "")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false at the first row whose binding cell is empty. An empty list passes.
        /// </summary>
        private bool ValidateListView()
        {
            //验证ListView的内容
            foreach(ListViewItem lv in lvActivity.Items)
            {
                //操作服务
                if(lv.SubItems[2].Text=="")
                { 
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Both overloads receive the OLE connection string with its leading provider segment
		/// removed by OleToSqlCon.
		/// </summary>
		private bool ShowModel()
		{
            if (Version == "")
            {
                //载入流程模型
                return ctlModel.LoadGrah(modelID, OleToSqlCon(LoginInfo.getWFOleConString()));
            }
            else
                return ctlModel.LoadGrah(AccountID, Year, modelID, Version, OleToSqlCon(LoginInfo.getWFOleConString()));
		}

		//根据环节ID获取该环节对象
		private InvokeObject getInvokeObject(string InvokeObjectID, InvokeObjectCollection invokeCln)
		{
            foreach (InvokeObject invokeOb in invokeCln)
            {
                if (InvokeObjectID == invokeOb.ID)
                {
                    return invokeOb;
                }
            }
            return null;
		}
        //实现发布
        private void DoRelease()
        {
            string entryID = "";
            string allMessage = "";
            string caption = "";
            string text = "";
            InvokeObjectCollection invokeMC;	//  InvokeObject的集合
            InvokeObject invokeOb;	//  操作服务

            //设置绑定服务
            invokeMC = ctlModel.GetSevicesConfigs();
            foreach (ListViewItem lvActiv in lvActivity.Items)
            {
                // Row text holds the node ID placed there by LoadListData, trimmed before the
                // lookup.
                invokeOb = getInvokeObject(lvActiv.Text.Trim(), invokeMC);

                if (invokeOb == null)
                {
                    //环节服务不见了
                    caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00388");
                    text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00389");
                    DialogResult dr = MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Elements 1 to 3 are read below, so fewer than four elements throw
                // IndexOutOfRangeException, which the catch reports.
                string[] serviceProp =invokeOb.ServiceProperty; //EBP远端服务
                try
                {
                    // The row's binding is passed as the first argument, with the node's own
                    // service properties 1, 2 and 3 after it; a null result stops the release.
                    SelsaRo.AIF.MOM.BusinessEntityTreeView.BusinessEntity be = serviceDir.SelectIntegrationPoint(lvActiv.SubItems[2].Text, serviceProp[1], serviceProp[2], serviceProp[3]);
                    if (be == null)
                    {
                        caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00388");
                        text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00389");
                        DialogResult dr = MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    FlowAdminException.LogException(ex);
                    //收集到的业务功能数据出错                    
                    MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType()?.ToString() + peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00389"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Must run before GetPDLDocument, because the saved document carries the values
                // set on each node.
                invokeOb.SetValue(lvActiv.SubItems[2].Text);//应用到WF引擎，让返发服务可以实时激活实例
                // Only start nodes feed allMessage; if several rows are start nodes, the last one
                // processed wins.
                if (invokeOb.IsStart)
                {//如果该环节是开始环节，则返回该环节的名称
                    //同时得到返发服务的标识                    
                    entryID = invokeOb.EventID;
                    try
                    {
                        // Joins the properties in the order 0, 1, 3, 2, not in index order. For
                        // example, ["A","B","C","D"] gives "A|B|D|C".
                        allMessage = invokeOb.ServiceProperty[0];
                        allMessage = allMessage + "|" + invokeOb.ServiceProperty[1];
                        allMessage = allMessage + "|" + invokeOb.ServiceProperty[3];
                        allMessage = allMessage + "|" + invokeOb.ServiceProperty[2];
                    }
                    catch (Exception ex)
                    {
                        FlowAdminException.LogException(ex);
                        caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00388");
                        text = ex.Message;
                        DialogResult dr = MessageBox.Show(this, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00395") + "\n" + text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
            }
            //发布，写配置表和XML文件
            //获得临时文件夹路径
            string temp = System.IO.Path.GetTempPath();
            //生成临时文件名
            string tempFileName = temp + "\\" + UFIDA.U8.Workflow.Designtime.Process.DataModel.data.SingletonKey.GetKey() + ".xml" ;

            //保存PDL文件到本地
            ctlModel.GetPDLDocument(tempFileName);

            string strAccID = AccountID;
            string strYear = Year;
            bool isSuccess = false;
            // This is the same Version test ShowModel uses, so a model loaded by version is also
            // released by version.
            if (Version == "")
            {
                isSuccess = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.ReleaseProcess(LoginInfo.getWFConString(), AccountID, Year, modelID, allMessage, tempFileName);
            }
            else
                isSuccess = UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.ReleaseOldVersion(LoginInfo.getWFConString(), AccountID, Year, modelID, allMessage, Version,tempFileName);

            //检查是否发布正常
            if(isSuccess)
            {
                caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00399");
                DialogResult dr = MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.Result = true;
                //删除临时文件
                System.IO.File.Delete(tempFileName);
                this.Close();
            }
            else
            {
                caption = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowmodel.00040");
                text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00401");
                DialogResult dr = MessageBox.Show(this, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                //删除临时文件
                System.IO.File.Delete(tempFileName);
                this.Close();
            }
        }	
        //从WF连接串切分出MOM的连接
		private string GetMOMConnString(string wfConnectionString)
		{
            return wfConnectionString;
		}
		/// <summary>
		/// Subscribes the node's entity to a fixed workflow-engine entity. Properties 0 to 3 are
		/// mapped to EntityTag, AppType, MsgType and AppTag. Returns true only when a subscription
		/// id comes back; exceptions are logged and then rethrown to the caller.
		/// </summary>
		private bool DynamicBinding(UFIDA.U8.Workflow.Designtime.Process.Node.InvokeObject ob)
		{
			bool result = false;
			string momServer = GetMOMServer();
            string momConnString = GetMOMConnString(LoginInfo.getWFConString());

			SelsaRo.AIF.MOM.MOMIntegrationPortal.API.SubscriptionRegister obj=new SelsaRo.AIF.MOM.MOMIntegrationPortal.API.SubscriptionRegister(".");
			obj.MOMDBConStr=momConnString;

			SelsaRo.AIF.MOM.MOMIntegrationPortal.API.IntegrationEntity ieLeft=new SelsaRo.AIF.MOM.MOMIntegrationPortal.API.IntegrationEntity();
			ieLeft.EntityTag=ob.ServiceProperty[0];
			ieLeft.AppType=ob.ServiceProperty[1];
			ieLeft.MsgType=ob.ServiceProperty[2];
			ieLeft.AppTag=ob.ServiceProperty[3];

			SelsaRo.AIF.MOM.MOMIntegrationPortal.API.IntegrationEntity ieRight=new SelsaRo.AIF.MOM.MOMIntegrationPortal.API.IntegrationEntity();
			ieRight.AppTag="WorkFlowEngine";
			ieRight.AppType="WF";
			ieRight.EntityTag="U8ERP_V8.70";
			ieRight.MsgType="E_BaseMessage";
			try
			{
				string subscibdID=obj.Subscibe(ieLeft,ieRight,null,null);
                if (subscibdID == null) return false;
				
				result = true;
			}
			catch(Exception ex)
			{
                FlowAdminException.LogException(ex);
				 //出错
				result = false;
                throw ex;
			}
 
			return result;

		}
		/// <summary>
		/// Drops everything up to and including the first ';'. For example, "Provider=SQLOLEDB;Data
		/// Source=s;..." gives "Data Source=s;...". With no ';', IndexOf is -1 and the whole string
		/// is returned.
		/// </summary>
		private string OleToSqlCon(string oleCon)
		{
			int i = oleCon.IndexOf(";");
			return oleCon.Substring(i+1);
		}
        /// <summary>
        /// Reads the MOMServer parameter through the OLE workflow connection string.
        /// </summary>
        private string GetMOMServer()
        {
            return GetMOMServer(LoginInfo.getWFOleConString());
        }
        #region 重写控件布局方法，单增加按钮排序功能
        //有要求的时候屏蔽之
        private void frmProcessRelease_Resize(object sender, EventArgs e)
		{
		  
		}
        /// <summary>
        /// Right-aligns the buttons inside groupBox1. With width 524 and buttons 75 wide, Cancel
        /// goes to 429 and Release to 344, leaving a 10-pixel gap. Release's position uses Cancel's
        /// width twice, so the layout assumes both buttons are equally wide.
        /// </summary>
        private void groupBox1_Resize(object sender, EventArgs e)
        {
            btnCancel.Left = groupBox1.Width - btnCancel.Width - 20;
            btnRelease.Left = groupBox1.Width - btnCancel.Width - btnCancel.Width - 30;
        }
        #endregion
    }
}
