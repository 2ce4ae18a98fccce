/*
 * Builds a small dialog with one editable combo box and OK and Cancel buttons. Both buttons carry
 * their own DialogResult, so either one closes the dialog at once. When the form loads, the combo
 * is filled with the SQL Server instances that SqlDataSourceEnumerator finds on the network.
 * SelectedDBServer returns the combo's text as it stands, whether it was picked or typed, and it
 * may be empty.
 */
using System;
using System.Data;
using System.Data.Sql;
using System.Windows.Forms;
using selsaro.VariousTech.securityAndCreditIdentity;

namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
    /// <summary>
    /// Lists the database servers found on the network; a server name can also be typed.
    /// </summary>
    public class frmEnumServer : Form
    {
        private ComboBox cboServer = new ComboBox();
        private Button cmdOK = new Button();
        private Button cmdCancel = new Button();

        public frmEnumServer()
        {
            this.Text = Common.CallU8ResService().GetResString("U8.AA.AppServerConfig.EnumServerTitle");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(300, 80);
            cboServer.SetBounds(12, 12, 276, 21);
            cmdOK.SetBounds(132, 45, 75, 23);
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdCancel.SetBounds(213, 45, 75, 23);
            cmdCancel.Text = "Cancel";
            cmdCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { cboServer, cmdOK, cmdCancel });
            this.AcceptButton = cmdOK;
            this.CancelButton = cmdCancel;
            this.Load += new EventHandler(frmEnumServer_Load);
        }

        public string SelectedDBServer
        {
            get { return cboServer.Text; }
        }

        private void frmEnumServer_Load(object sender, EventArgs e)
        {
            try
            {
                // The network scan is synchronous and runs on the UI thread, so the wait cursor is
                // shown; the finally block restores the cursor even when the scan throws.
                Cursor = Cursors.WaitCursor;
                foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    string instance = row["InstanceName"] as string;
                    // A default instance is listed by its server name alone and a named one as
                    // server\instance, e.g. DBHOST with SQLEXPRESS gives DBHOST\SQLEXPRESS. A
                    // DBNull instance becomes null through the as cast and counts as empty.
                    cboServer.Items.Add(string.IsNullOrEmpty(instance) ? row["ServerName"] : row["ServerName"] + "\\" + instance);
                }
            }
            catch (Exception ex)
            {
                CustomMsgBox.ShowMsg(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
