/*
 * Shows a flow's running instances before a publish and returns the user's answer as the dialog
 * result. Fill runs only from the Load handler, so FlowID and Inst must be set before the form
 * loads; values set later are not shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using UFIDA.U8.Audit.BusinessInfo;
using ResManager = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Lists the running instances of a flow before it is published again: Yes goes on with the
    /// publish, No stops it.
    /// </summary>
    public class VoucherList : Form
    {
        public string FlowID;
        public List<WFInstance> Inst;
        public Dictionary<string, string> Cfg;
        private ListView list = new ListView();

        public VoucherList()
        {
            this.Size = new System.Drawing.Size(560, 360);
            this.StartPosition = FormStartPosition.CenterParent;
            list.View = View.Details;
            list.Dock = DockStyle.Fill;
            list.Columns.Add("Category", 120);
            list.Columns.Add("VoucherType", 120);
            list.Columns.Add("VoucherCode", 140);
            list.Columns.Add("Time", 140);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            Button no = new Button();
            no.Text = "No";
            no.DialogResult = DialogResult.No;
            Button yes = new Button();
            yes.Text = "Yes";
            yes.DialogResult = DialogResult.Yes;
            // With FlowDirection RightToLeft, the first control added sits rightmost, so No ends
            // up to the right of Yes. In a modal dialog, each button's DialogResult closes the
            // form with that result.
            buttons.Controls.Add(no);
            buttons.Controls.Add(yes);
            this.Controls.Add(list);
            this.Controls.Add(buttons);
            this.Load += delegate { Fill(); };
        }

        private void Fill()
        {
            this.Text = ResManager.GetString("U8.WF.Admin.adminmain.00148") + " " + FlowID;
            list.Items.Clear();
            // A null Inst leaves the list empty, but the title is still set.
            if (Inst == null) return;
            foreach (WFInstance inst in Inst)
                list.Items.Add(new ListViewItem(new string[] { inst.Category, inst.VoucherType, inst.VoucherCode, inst.CTime }));
        }
    }
}
