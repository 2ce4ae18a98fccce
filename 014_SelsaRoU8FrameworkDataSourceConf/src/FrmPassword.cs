/*
 * Builds a modal password-change dialog in code: three masked boxes for the old password, the new
 * one and its repetition, laid out in rows, with captions read from the resource service. OK is
 * the accept button, but it closes the dialog only once cmdOK_Click finds the new password typed
 * the same twice. Cancel closes the dialog with DialogResult.Cancel. After ShowDialog returns OK,
 * the caller reads getOldPass and getPass; the confirmation box is not exposed.
 */
using System;
using System.Windows.Forms;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
    /// <summary>
    /// Asks for the SQL login's old password and the new one twice.
    /// </summary>
    public class FrmPassword : Form
    {
        private TextBox txtOld = new TextBox();
        private TextBox txtNew = new TextBox();
        private TextBox txtConfirm = new TextBox();
        private Button cmdOK = new Button();
        private Button cmdCancel = new Button();

        public FrmPassword()
        {
            U8ResService res = Common.CallU8ResService();
            this.Text = res.GetResString("U8.AA.AppServerConfig.SetPasswordTitle");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(300, 130);
            string[] labels = { "U8.AA.AppServerConfig.OldPassword", "U8.AA.AppServerConfig.NewPassword", "U8.AA.AppServerConfig.ConfirmPassword" };
            TextBox[] boxes = { txtOld, txtNew, txtConfirm };
            for (int i = 0; i < boxes.Length; i++)
            {
                Label l = new Label();
                // Rows are 28 pixels apart, and each label sits 3 pixels below its box so the
                // texts line up; for row 2 the label is at y 71 and the box at y 68.
                l.SetBounds(12, 15 + i * 28, 120, 20);
                l.Text = res.GetResString(labels[i]);
                boxes[i].SetBounds(135, 12 + i * 28, 153, 20);
                boxes[i].PasswordChar = '●';
                this.Controls.Add(l);
                this.Controls.Add(boxes[i]);
            }
            cmdOK.SetBounds(132, 97, 75, 23);
            cmdOK.Text = "OK";
            // OK has no DialogResult of its own, so clicking it or pressing Enter runs the check
            // instead of closing the dialog at once.
            cmdOK.Click += new EventHandler(cmdOK_Click);
            cmdCancel.SetBounds(213, 97, 75, 23);
            cmdCancel.Text = "Cancel";
            cmdCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(cmdOK);
            this.Controls.Add(cmdCancel);
            this.AcceptButton = cmdOK;
            this.CancelButton = cmdCancel;
        }

        public string getOldPass() { return txtOld.Text; }

        public string getPass() { return txtNew.Text; }

        /// <summary>Closes with OK only when the new password was typed the same twice.</summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The comparison is ordinal and case-sensitive, and two empty boxes count as a match.
            if (txtNew.Text != txtConfirm.Text)
            {
                CustomMsgBox.ShowMsg(Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.PasswordNotConfirmed"));
                txtConfirm.Focus();
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
