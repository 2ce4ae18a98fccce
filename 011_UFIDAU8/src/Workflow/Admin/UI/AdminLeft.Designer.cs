using System.ServiceProcess;
using System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Summary description for Left.
    /// </summary>
    public class AdminLeft : System.Windows.Forms.UserControl
    {
        public UserControl CurrentControl = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public AdminLeft()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
            this.KeyUp += new KeyEventHandler(AdminLeft_KeyUp);
        }

        private void AdminLeft_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                Agency.ShowHelp("0");
            }
        }

        public void Refresh(UserControl controlvalue)
        {
            this.Controls.Clear();
            controlvalue.Dock = DockStyle.Fill;
            this.CurrentControl = controlvalue;
            this.Controls.Add(controlvalue);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // AdminLeft
            // 
            this.Name = "AdminLeft";
            this.Size = new System.Drawing.Size(272, 344);

        }
        #endregion

        public void ThreadTask_Model()
        {
            if (this.CurrentControl is AdminView)
            {
                ((AdminView)this.CurrentControl).ThreadTask_Model();
            }
        }
        public void ThreadTask_Instance()
        {
            if (this.CurrentControl is AdminView)
            {
                ((AdminView)this.CurrentControl).ThreadTask_Instance();
            }
        }

        public void ThreadTask_Admin()
        {
            if (this.CurrentControl is AdminView)
            {
                ((AdminView)this.CurrentControl).ThreadTask_Admin();
            }
        }
    }
}
