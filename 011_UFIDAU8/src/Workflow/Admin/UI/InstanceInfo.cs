/*
 * Shows one process instance in a dialog filled by a docked FlowInstanceInfo control. The
 * three-argument constructor chains to the parameterless one for size and placement, then titles
 * the window with piid and adds the control.
 */
using System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// The dialog that shows one process instance (FlowInstanceInfo) from a log row.
    /// </summary>
    public class InstanceInfo : Form
    {
        private FlowInstanceInfo flowInstanceInfo;

        public InstanceInfo()
        {
            this.Size = new System.Drawing.Size(900, 640);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
        }

        public InstanceInfo(string accountID, string year, string piid) : this()
        {
            this.Text = piid;
            flowInstanceInfo = new FlowInstanceInfo(accountID, year, piid);
            flowInstanceInfo.Dock = DockStyle.Fill;
            this.Controls.Add(flowInstanceInfo);
        }
    }
}
