/*
 * A user control that shows a label and a disabled name box above a business-entity tree, and
 * fills the tree from a MOM portal on load only when built with type 1. TreeViewShow creates a
 * MOMServerManager and starts a background thread. That thread marshals MOMInfoLoader.Show back
 * onto the UI thread with Invoke, where the portal is created and opened and the tree initialised.
 * F1 shows help from the control, the text box or the tree.
 */
using System;

using System.Drawing;


using System.ComponentModel;

using System.Windows.Forms;



using SelsaRo.U8.Framework.Login.UI;


using System.Threading;



using peldavik.U8.SendMail.ProcessResourceManager;

using SelsaRo.AIF.MOM.ServiceDirectoryReferences;

using UFIDA.U8.WorkFlow.Admin.MOM;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// 设置登录对象服务器页面
	/// </summary>
	public partial class MOMInfo : System.Windows.Forms.UserControl
	{
		 /// <summary>
		 /// Set by the constructor: the parameterless one leaves 0, which skips loading in
		 /// MOMInfo_Load; only 1 loads the tree.
		 /// </summary>
		 private int Type = 0;//type == 0  不加载MOM数据 type == 1  加载
        public BusinessEntityTreeViewControl businessEntityTreeViewControl1;
        internal TextBox txtMomName;
        private System.Windows.Forms.Label lblMoM;
        private Panel panelName;
        private Panel panelMom;

		private System.ComponentModel.Container components = null;

		public MOMInfo()
		{

			InitializeComponent();
            this.lblMoM.Text = ProcessResourceManager.GetString("U8.WF.Admin.loginobjectsg.00001");

            // Each of the three KeyUp handlers opens the same help topic on F1, so help works
            // whichever part has focus.
            this.txtMomName.KeyUp += new KeyEventHandler(txtMomName_KeyUp);
            this.businessEntityTreeViewControl1.KeyUp += new KeyEventHandler(businessEntityTreeViewControl1_KeyUp);

            this.KeyUp += new KeyEventHandler(MOMInfo_KeyUp);
        }

        /// <summary>
        /// Type is set before InitializeComponent, so MOMInfo_Load, which runs later, already sees
        /// it.
        /// </summary>
        public MOMInfo(int type)
        {
            Type = type;
            InitializeComponent();
            this.lblMoM.Text = ProcessResourceManager.GetString("U8.WF.Admin.loginobjectsg.00001");
            this.txtMomName.KeyUp += new KeyEventHandler(txtMomName_KeyUp);
            this.businessEntityTreeViewControl1.KeyUp += new KeyEventHandler(businessEntityTreeViewControl1_KeyUp);

            this.KeyUp += new KeyEventHandler(MOMInfo_KeyUp);
        }
        
		void MOMInfo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1) {

                Agency.ShowHelp("0");
            }
		}

        void businessEntityTreeViewControl1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1) {


                Agency.ShowHelp("0");
            }
        }

        void txtMomName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1) {

                Agency.ShowHelp("0");
            }
        }
        /// <summary>
        /// Runs on the worker thread; Invoke blocks it until Show finishes on the UI thread, so the
        /// tree is only touched from the thread that owns it.
        /// </summary>
        private void ThreadTask_MOMInfo()
        {
            this.Invoke(new LayoutFactory.RunableDelegate(new MOMInfoLoader(businessEntityTreeViewControl1, this.momManger).Show));
        }

        /// <summary>
        /// The manager is built on the calling thread before the worker starts; the catch covers
        /// only this setup and the thread start.
        /// </summary>
        public void TreeViewShow()
        {
            try
            {
                this.momManger = new MOMServerManager(LoginInfo.getWFConString());
                LayoutFactory.RunableDelegate rd = new LayoutFactory.RunableDelegate(ThreadTask_MOMInfo);
                ThreadStart ts = new ThreadStart(rd.Invoke);
                Thread th = new Thread(ts);
                // A background thread does not keep the process alive if the window closes before
                // loading ends.
                th.IsBackground = true;
                th.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

		 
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


		private void InitializeComponent()
		{
            this.txtMomName = new System.Windows.Forms.TextBox();
            this.lblMoM = new System.Windows.Forms.Label();
            this.panelName = new System.Windows.Forms.Panel();
            this.panelMom = new System.Windows.Forms.Panel();
            this.businessEntityTreeViewControl1 = new SelsaRo.AIF.MOM.ServiceDirectoryReferences.BusinessEntityTreeViewControl();
            this.panelName.SuspendLayout();
            this.panelMom.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtMomName
            // 
            this.txtMomName.Enabled = false;
            this.txtMomName.Location = new System.Drawing.Point(120, 16);
            this.txtMomName.Name = "txtMomName";
            this.txtMomName.Size = new System.Drawing.Size(328, 21);
            this.txtMomName.TabIndex = 0;
            this.txtMomName.Text = "";
            // 
            // lblMoM
            // 
            this.lblMoM.Location = new System.Drawing.Point(24, 16);
            this.lblMoM.Name = "lblMoM";
            this.lblMoM.Size = new System.Drawing.Size(80, 23);
            this.lblMoM.TabIndex = 1;
            this.lblMoM.Text = "MOM服务器";
            // 
            // panelName
            // 
            this.panelName.Controls.Add(this.txtMomName);
            this.panelName.Controls.Add(this.lblMoM);
            this.panelName.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelName.Location = new System.Drawing.Point(0, 0);
            this.panelName.Name = "panelName";
            this.panelName.Size = new System.Drawing.Size(624, 48);
            this.panelName.TabIndex = 2;
            // 
            // panelMom
            // 
            this.panelMom.Controls.Add(this.businessEntityTreeViewControl1);
            this.panelMom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMom.Location = new System.Drawing.Point(0, 48);
            this.panelMom.Name = "panelMom";
            this.panelMom.Size = new System.Drawing.Size(624, 456);
            this.panelMom.TabIndex = 3;
            this.panelMom.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMom_Paint);
            // 
            // businessEntityTreeViewControl1
            // 
            this.businessEntityTreeViewControl1.BusEntity = null;
            this.businessEntityTreeViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.businessEntityTreeViewControl1.Location = new System.Drawing.Point(0, 0);
            this.businessEntityTreeViewControl1.Name = "businessEntityTreeViewControl1";
            this.businessEntityTreeViewControl1.Size = new System.Drawing.Size(624, 456);
            this.businessEntityTreeViewControl1.TabIndex = 0;
            // 
            // MOMInfo
            // 
            this.Controls.Add(this.panelMom);
            this.Controls.Add(this.panelName);
            this.Name = "MOMInfo";
            this.Size = new System.Drawing.Size(624, 504);
            this.Load += new System.EventHandler(this.MOMInfo_Load);
            this.panelName.ResumeLayout(false);
            this.panelMom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Refresh runs right after the thread starts, so the control repaints without waiting for
        /// the tree to load.
        /// </summary>
        private void MOMInfo_Load(object sender, System.EventArgs e)
        {
            this.Show();
            if (Type == 1)
            {
                TreeViewShow();
            }
            this.Refresh();
        }

		private void panelMom_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}
	}

    public partial class MOMInfoLoader
    {

        #region Property And Field

        private delegate void DelegateParam1(string Parm1);

        private BusinessEntityTreeViewControl businessEntityTreeViewControl = null;

        public MOMInfoLoader(BusinessEntityTreeViewControl _businessEntityTreeViewControl, UFIDA.U8.WorkFlow.Admin.MOM.MOMServerManager _momManger)
        {
            this.businessEntityTreeViewControl = _businessEntityTreeViewControl;
            momManger = _momManger;
        }



        #endregion
        /// <summary>
        /// Creates a portal from the local MOM connection string, opens it and then initialises the
        /// tree. The instance lock serialises calls on one loader, and any failure is only written
        /// to trace output.
        /// </summary>
        public void Show()
        {
            lock (this)
            {

                try
                {
                    this.businessEntityTreeViewControl.MOMPortal = SelsaRo.AIF.MOM.MOMIntegrationPortal.Proxy.MOMIPProxyFactory.CreateMOMPortal(LoginInfo.getLocalMOMConstring());
                    this.businessEntityTreeViewControl.MOMPortal.Open();
                    this.businessEntityTreeViewControl.Init();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }




        }

    }


}
