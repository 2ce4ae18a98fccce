/*
 * Lets a user choose which audit action buttons are offered. The constructor sets default check
 * states and localized captions, the Load handler locks three boxes and reloads Disagree, Return
 * and Abandon from AuditAction, and Save writes those same three back before closing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
namespace UFIDA.U8.Workflow.Admin.UI
{
    public class AuditActionSetting : Form
    {
        private CheckBox cbxAgree;
        private Button btnSave;
        private Label lblAgree;
        private CheckBox cbxDisagree;
        private CheckBox cbxReject;
        private CheckBox cbxReturn;
        private CheckBox cbxAbandon;
        private CheckBox cbxAssign;
        private IContainer components = null;

        public AuditActionSetting()
        {
            InitializeComponent();
            // These defaults show only until Load runs. Disagree, Return and Abandon are then
            // replaced by stored values, while Agree and Assign stay checked and Reject stays
            // unchecked.
            cbxAgree.Checked = true;
            cbxDisagree.Checked = true;
            cbxReject.Checked = false;
            cbxReturn.Checked = true;
            cbxAbandon.Checked = true;
            cbxAssign.Checked = true;
            // Captions are looked up by resource key after InitializeComponent, so they replace
            // the literal texts set there.
            this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.AuditActionSetting");
            cbxAgree.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00125");
            cbxDisagree.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00126");
            cbxReject.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00129");
            cbxReturn.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00130");
            cbxAbandon.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00127");
            cbxAssign.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.audithistoryctl.00128");
            lblAgree.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.AuditViewButtonSetting");
            btnSave.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowinstanceediter.00308");

        }

        private void AuditActionSetting_Load(object sender, EventArgs e)
        {
            // Agree, Reject and Assign are disabled, so the user cannot change them, and Save
            // never reads them.
            cbxAgree.Enabled = false;
            cbxDisagree.Enabled = true;
            cbxReject.Enabled = false;
            cbxReturn.Enabled = true;
            cbxAbandon.Enabled = true;
            cbxAssign.Enabled = false;

            // Runs after the constructor, so these stored values override its defaults.
            cbxDisagree.Checked = AuditAction.GetAuditAction("Disagree");
            cbxReturn.Checked = AuditAction.GetAuditAction("Return");
            cbxAbandon.Checked = AuditAction.GetAuditAction("Abandon");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Uses the same keys as the Load handler, so what is saved here is what the next
            // opening shows.
            bool m = AuditAction.SetAuditAction("Disagree", cbxDisagree.Checked);
            m = AuditAction.SetAuditAction("Return", cbxReturn.Checked);
            m = AuditAction.SetAuditAction("Abandon", cbxAbandon.Checked);
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls at fixed positions and wires the Load event, which is what causes
        /// the stored values to be read when the form is first shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbxAgree = new CheckBox();
            this.btnSave = new Button();
            this.lblAgree = new Label();
            this.cbxDisagree = new CheckBox();
            this.cbxReject = new CheckBox();
            this.cbxReturn = new CheckBox();
            this.cbxAbandon = new CheckBox();
            this.cbxAssign = new CheckBox();
            this.SuspendLayout();
            // 
            // cbxAgree
            // 
            this.cbxAgree.AutoSize = true;
            this.cbxAgree.Location = new Point(69, 62);
            this.cbxAgree.Name = "cbxAgree";
            this.cbxAgree.Size = new Size(48, 16);
            this.cbxAgree.TabIndex = 0;
            this.cbxAgree.Text = "同意";
            this.cbxAgree.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(205, 238);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // lblAgree
            // 
            this.lblAgree.AutoSize = true;
            this.lblAgree.Location = new Point(67, 20);
            this.lblAgree.Name = "lblAgree";
            this.lblAgree.Size = new Size(125, 12);
            this.lblAgree.TabIndex = 2;
            this.lblAgree.Text = "审批视图功能按钮设置";
            // 
            // cbxDisagree
            // 
            this.cbxDisagree.AutoSize = true;
            this.cbxDisagree.Location = new Point(69, 84);
            this.cbxDisagree.Name = "cbxDisagree";
            this.cbxDisagree.Size = new Size(60, 16);
            this.cbxDisagree.TabIndex = 4;
            this.cbxDisagree.Text = "不同意";
            this.cbxDisagree.UseVisualStyleBackColor = true;
            // 
            // cbxReject
            // 
            this.cbxReject.AutoSize = true;
            this.cbxReject.Location = new Point(69, 106);
            this.cbxReject.Name = "cbxReject";
            this.cbxReject.Size = new Size(48, 16);
            this.cbxReject.TabIndex = 5;
            this.cbxReject.Text = "打回";
            this.cbxReject.UseVisualStyleBackColor = true;
            // 
            // cbxReturn
            // 
            this.cbxReturn.AutoSize = true;
            this.cbxReturn.Location = new Point(69, 128);
            this.cbxReturn.Name = "cbxReturn";
            this.cbxReturn.Size = new Size(48, 16);
            this.cbxReturn.TabIndex = 6;
            this.cbxReturn.Text = "退回";
            this.cbxReturn.UseVisualStyleBackColor = true;
            // 
            // cbxAbandon
            // 
            this.cbxAbandon.AutoSize = true;
            this.cbxAbandon.Location = new Point(69, 172);
            this.cbxAbandon.Name = "cbxAbandon";
            this.cbxAbandon.Size = new Size(48, 16);
            this.cbxAbandon.TabIndex = 7;
            this.cbxAbandon.Text = "弃审";
            this.cbxAbandon.UseVisualStyleBackColor = true;
            // 
            // cbxAssign
            // 
            this.cbxAssign.AutoSize = true;
            this.cbxAssign.Location = new Point(69, 150);
            this.cbxAssign.Name = "cbxAssign";
            this.cbxAssign.Size = new Size(48, 16);
            this.cbxAssign.TabIndex = 8;
            this.cbxAssign.Text = "转签";
            this.cbxAssign.UseVisualStyleBackColor = true;
            // 
            // AuditActionSetting
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(292, 273);
            this.Controls.Add(this.cbxAssign);
            this.Controls.Add(this.cbxAbandon);
            this.Controls.Add(this.cbxReturn);
            this.Controls.Add(this.cbxReject);
            this.Controls.Add(this.cbxDisagree);
            this.Controls.Add(this.lblAgree);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.cbxAgree);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuditActionSetting";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "审批动作设置";
            this.Load += new EventHandler(this.AuditActionSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
