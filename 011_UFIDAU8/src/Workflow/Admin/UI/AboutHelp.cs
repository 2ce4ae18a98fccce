/*
 * Shows a fixed-size about dialog whose captions come from ProcessResourceManager string keys. The
 * constructor fills all texts after InitializeComponent creates the controls. The Load handler
 * then replaces the version label with the label text, a colon and the version number. The single
 * button closes the form and serves as both the accept and the cancel button, so Enter and Esc
 * both dismiss it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin;
using peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// About dialog.
	/// </summary>
	internal class AboutHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyRight;
		private System.Windows.Forms.Label lblRight;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
			// These assignments must follow InitializeComponent, because before it runs the
			// controls are still null.
			this.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00076");
            btnOK.Text = ProcessResourceManager.GetString("U8.WF.Admin.engineloglist.00238");
			lblCopyRight.Text = "Copyright (C) 2013 "+ProcessResourceManager.GetString("U8.WF.Admin.adminmain.UfidaSoftCoLtd");
			lblRight.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.KeepAllRights");
			lblTitle.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.WorkflowAdmin");
			// This text only holds until Load, where AboutForm_Load appends ":" and the version
			// number to it.
			lblVersion.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267");
			lblWarning.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.RightsWarnning");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the base call releases the form and
			// its child controls.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutHelp));
			this.btnOK = new System.Windows.Forms.Button();
			this.lblWarning = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyRight = new System.Windows.Forms.Label();
			this.lblRight = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblWarning
			// 
			resources.ApplyResources(this.lblWarning, "lblWarning");
			this.lblWarning.Name = "lblWarning";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// lblTitle
			// 
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.Name = "lblTitle";
			// 
			// lblVersion
			// 
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			// 
			// lblCopyRight
			// 
			resources.ApplyResources(this.lblCopyRight, "lblCopyRight");
			this.lblCopyRight.Name = "lblCopyRight";
			// 
			// lblRight
			// 
			resources.ApplyResources(this.lblRight, "lblRight");
			this.lblRight.Name = "lblRight";
			// 
			// AboutHelp
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnOK;
			this.Controls.Add(this.lblRight);
			this.Controls.Add(this.lblCopyRight);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutHelp";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AboutForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
            lblVersion.Text = ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00267") + ":" + ProcessResourceManager.GetString("U8.Workflow.Designtime.Version.Number");
            
		}
	}
}
