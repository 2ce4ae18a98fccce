/*
 * Displays a success message and an error message together in a window-filling rich text box, with
 * the error part colored red.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public class sendinfobox : Form
    {
        private IContainer components = null;
        private RichTextBox richTextBox_Tip;

        public sendinfobox(string m_successtipinfo, string m_errortipinfo)
        {
            InitializeComponent();
            // Both arguments must be non-null since TrimEnd is called on each; a trailing "\r" and
            // then a trailing "\n" are removed before the texts are joined.
            this.richTextBox_Tip.Text = m_successtipinfo.TrimEnd('\r').TrimEnd('\n');
            this.richTextBox_Tip.Text += m_errortipinfo.TrimEnd('\r').TrimEnd('\n');
            // 让消息窗口中失败的信息显示为红色
            this.richTextBox_Tip.Select(m_successtipinfo.Length, m_errortipinfo.Length);
            this.richTextBox_Tip.SelectionColor = System.Drawing.Color.Red;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Creates the single docked text box and sets the window caption from a resource key.
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBox_Tip = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox_Tip
            // 
            this.richTextBox_Tip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox_Tip.Location = new System.Drawing.Point(0, 0);
            this.richTextBox_Tip.Name = "richTextBox_Tip";
            this.richTextBox_Tip.Size = new System.Drawing.Size(308, 311);
            this.richTextBox_Tip.TabIndex = 0;
            this.richTextBox_Tip.Text = "";
            // 
            // sendinfobox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(308, 311);
            this.Controls.Add(this.richTextBox_Tip);
            this.Name = "sendinfobox";
            this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.Tip");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
