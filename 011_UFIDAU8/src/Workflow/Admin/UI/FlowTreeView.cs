/*
 * Shows a flow model tree above a flow instance tree, with a splitter between them so the user can
 * resize the top pane. The child controls are created and docked only when the constructor calls
 * InitializeComponent.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// 流程的树视图控件
    /// </summary>
    public class FlowTreeView : UserControl
    {
        private FlowInstanceTreeView flowInstanceTreeView1;
        private FlowModelTreeView flowModelTreeView1;
        private System.Windows.Forms.Splitter splitter1;

        /// <summary>
        /// Designer component container; InitializeComponent leaves it null, so Dispose must
        /// null-check it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FlowTreeView()
        {
            // Creates the child tree views; they are null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on explicit disposal, not from a finalizer.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// 控制的UI设计，不允许使用代码编辑器打开
        /// </summary>
        private void InitializeComponent()
        {
            this.flowInstanceTreeView1 = new FlowInstanceTreeView();
            this.flowModelTreeView1 = new FlowModelTreeView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.SuspendLayout();
            // 
            // flowInstanceTreeView1
            // 
            this.flowInstanceTreeView1.BackColor = System.Drawing.SystemColors.Control;
            this.flowInstanceTreeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowInstanceTreeView1.Location = new System.Drawing.Point(0, 272);
            this.flowInstanceTreeView1.Name = "flowInstanceTreeView1";
            this.flowInstanceTreeView1.Size = new System.Drawing.Size(440, 184);
            this.flowInstanceTreeView1.TabIndex = 33;
            // 
            // flowModelTreeView1
            // 
            this.flowModelTreeView1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowModelTreeView1.Location = new System.Drawing.Point(0, 0);
            this.flowModelTreeView1.Name = "flowModelTreeView1";
            this.flowModelTreeView1.Size = new System.Drawing.Size(440, 272);
            this.flowModelTreeView1.TabIndex = 32;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 272);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(440, 8);
            this.splitter1.TabIndex = 34;
            this.splitter1.TabStop = false;
            // 
            // FlowTreeView
            // 
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.flowInstanceTreeView1);
            this.Controls.Add(this.flowModelTreeView1);
            this.Name = "FlowTreeView";
            this.Size = new System.Drawing.Size(440, 456);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
