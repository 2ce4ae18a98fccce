/*
 * Shows a recorded mail in an editable form and lets the user resend it once. The constructor
 * stores the thirteen values passed in and copies the visible ones into text boxes. SMTP server,
 * SSL flag, port, account, charset, timestamp and table name stay in fields only. On click, the
 * edited boxes are read back into the fields and SendMailByNet is tried first. If its result
 * string does not carry "true:", SendMailByUfmail8 is tried next, the stored records keyed by
 * timestamp, receiver and table are updated through AuditLogList, and the content box is reused to
 * show the send log with failures in red.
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
    public class ResetResendMail : Form
    {
        private IContainer components = null;
        /// <summary>
        /// Values of the mail being resent. The constructor fills them, and the click handler
        /// overwrites sender, receiver, name, topic, attachments and content from the form before
        /// sending.
        /// </summary>
        private string m_RsendmailAddress = "";
        private string m_RsendmailContendValue = "";
        private string m_RsendmailTopic = "";
        private string m_RsendmailFrom = "";
        private string m_RsendmailSenderName = "";
        private string m_RsendmailCharset = "";
        private string m_RsendmailAttachmentFiles = "";
        private string m_RsmtpServer = "";
        private bool m_RbSSL = false;
        private int m_RsmtpPort =0;
        private string m_Rsendmailaccount = "";
        /// <summary>
        /// Together with the receiver address, these two values are passed to the update calls
        /// after a resend attempt.
        /// </summary>
        private string m_RSendMailDateTime = "";
        private string m_Rtablename = "";
        private Label labelfrom;
        private Label labelreceive;
        private Label labeltopic;
        private Label labeltip;
        private Label labelattach;
        private RichTextBox richTextBoxcontent;
        private Label labelcontent;
        private TextBox textBoxsend;
        private TextBox textBoxtip;
        private TextBox textBoxtopic;
        private TextBox textBoxReceiver;
        private TextBox textBoxattach;
        private Button buttonResendMail;

        public ResetResendMail(string m_sendmailAddress, string m_sendmailContendValue, string m_sendmailTopic, string m_sendmailFrom,
            string m_sendmailSenderName, string m_sendmailCharset, string m_sendmailAttachmentFiles, string m_smtpServer, bool m_bSSL,
            int m_smtpPort, string m_sendmailaccount, string m_SendMailDateTime,string tablename)
        {
            this.m_RsendmailAddress = m_sendmailAddress;
            this.m_RsendmailContendValue = m_sendmailContendValue;
            this.m_RsendmailTopic = m_sendmailTopic;
            this.m_RsendmailFrom = m_sendmailFrom;
            this.m_RsendmailSenderName = m_sendmailSenderName;
            this.m_RsendmailCharset = m_sendmailCharset;
            this.m_RsendmailAttachmentFiles = m_sendmailAttachmentFiles;
            this.m_RsmtpServer = m_smtpServer;
            this.m_RbSSL = m_bSSL;
            this.m_RsmtpPort = m_smtpPort;
            this.m_Rsendmailaccount = m_sendmailaccount;
            this.m_RSendMailDateTime = m_SendMailDateTime;
            this.m_Rtablename = tablename;
            // Must run before the boxes are filled below, since it creates them.
            InitializeComponent();
            // 把值赋到窗体上
            this.textBoxsend.Text = this.m_RsendmailFrom;
             this.textBoxReceiver.Text = this.m_RsendmailAddress;
             this.textBoxtip.Text = this.m_RsendmailSenderName ;
             this.textBoxtopic.Text = this.m_RsendmailTopic;
             this.textBoxattach.Text = this.m_RsendmailAttachmentFiles;
             this.richTextBoxcontent.Text = this.m_RsendmailContendValue;
             
             // The button starts enabled and visible; the click handler hides it after one
             // attempt.
             this.buttonResendMail.Enabled = true; ;
             this.buttonResendMail.Visible = true; ;
        }



        private void buttonResendMail_Click(object sender, EventArgs e)
        {
            StringBuilder successtip = new StringBuilder();
            StringBuilder errortip = new StringBuilder();
            StringBuilder allmailtip = new StringBuilder();
            AuditLogList auditloglist = new AuditLogList();
            string logtip = "";
            bool issendsuccess = false;
            // Reading the boxes back means the user's edits, not the constructor values, are what
            // get sent and what the update calls receive.
            this.m_RsendmailFrom = textBoxsend.Text;
            this.m_RsendmailAddress = textBoxReceiver.Text;
            this.m_RsendmailSenderName = textBoxtip.Text;
            this.m_RsendmailTopic = textBoxtopic.Text;
            this.m_RsendmailAttachmentFiles = textBoxattach.Text;
            // 如果存在Html格式的内容
            string buffertext = richTextBoxcontent.Text;
            // When the content holds both "<br/>" (any case) and newlines, the newlines are
            // dropped, so "a<br/>\nb" becomes "a<br/>b". Otherwise the text is sent as typed.
            if (buffertext.ToLower().Contains("<br/>") && buffertext.ToLower().Contains("\n"))
            {
                buffertext = buffertext.Replace("\n", "");
                m_RsendmailContendValue = buffertext;
            }
            else
            {
                m_RsendmailContendValue = richTextBoxcontent.Text;
            }
            
            // 优先调用自己的SendMailByNet发送邮件
            string sendmethod = auditloglist.SendMailByNet(m_RsendmailAddress, m_RsendmailContendValue, m_RsendmailTopic, m_RsendmailFrom,
                    m_RsendmailSenderName, "", m_RsendmailCharset, m_RsendmailAttachmentFiles, m_RsmtpServer, m_RbSSL,
                    m_RsmtpPort, m_Rsendmailaccount, out logtip);
            // The outcome is read from the returned string. "true:" is checked last, so it wins if
            // both markers appear, and a string with neither marker counts as failure.
            if (sendmethod.Contains("false:"))
            {
                issendsuccess = false;
            }
            if (sendmethod.Contains("true:"))
            {
                issendsuccess = true;
            }
            // On success both update calls run with the timestamp, receiver and table name, and
            // the second sender is skipped.
            if (issendsuccess == true)
            {
                // 调用SendMailByNet发送邮件成功
                allmailtip.AppendLine(logtip.ToString());
                // 修改之前失败的邮件
                auditloglist.UpdateMessageCenterDBSqlLite(m_RSendMailDateTime, m_RsendmailAddress, m_Rtablename);
                // 修改之前记录失败的日志信息，修改为成功
                auditloglist.UpdateMessageFailedCenterDBSqlLite(m_RSendMailDateTime, m_RsendmailAddress, m_Rtablename);
            }
            if (issendsuccess == false)
            {
                // 调用SendMailByNet发送邮件失败
                // 再次调用UFMail.dll发送邮件（fgsendmail发送邮件）
                string fgtip = "";
                bool ismailsuccess = false;
                // 发送邮件的主题
                string mailsubject = m_RsendmailTopic.Replace("\r\n", "");
                mailsubject = mailsubject.Replace("\r", "");
                mailsubject = mailsubject.Replace("\n", "");
                // 附件的数量
                string[] mailfileArray = null;
                // Attachment strings of zero or one character leave the array null. Otherwise ";"
                // takes priority over ",", so "a.pdf;b,c.pdf" gives "a.pdf" and "b,c.pdf". With
                // neither separator the split yields a one-element array holding the whole string.
                if (m_RsendmailAttachmentFiles.Length > 1)
                {
                    // 以";"分割文件名称
                    if (m_RsendmailAttachmentFiles.Contains(";"))
                    {
                        mailfileArray = m_RsendmailAttachmentFiles.Split(';');
                    }
                    else if (m_RsendmailAttachmentFiles.Contains(","))
                    {
                        mailfileArray = m_RsendmailAttachmentFiles.Split(',');
                    }
                    // 如果整个路径里面只有一个;或者，就不分隔了
                    else
                    {
                        mailfileArray = m_RsendmailAttachmentFiles.Split(',');
                    }
                }
                // 调用fgsendmail的方式开始发送邮件
                ismailsuccess = auditloglist.SendMailByUfmail8(m_RsendmailAddress, m_RsendmailContendValue, mailsubject, mailfileArray, out fgtip);
                // Both outcomes call UpdateMessageCenterDBSqlLite, but only success also calls
                // UpdateMessageFailedCenterDBSqlLite, and only failure text goes into errortip.
                if (ismailsuccess == true)
                {
                    // 调用fgsendmail发送邮件成功
                    allmailtip.AppendLine(fgtip.ToString());
                    // 修改之前失败的邮件
                    auditloglist.UpdateMessageCenterDBSqlLite(m_RSendMailDateTime, m_RsendmailAddress, m_Rtablename);
                    // 修改之前记录失败的日志信息，修改为成功
                    auditloglist.UpdateMessageFailedCenterDBSqlLite(m_RSendMailDateTime, m_RsendmailAddress, m_Rtablename);
                }
                else
                {
                    // 调用fgsendmail发送邮件失败
                    auditloglist.UpdateMessageCenterDBSqlLite(m_RSendMailDateTime, m_RsendmailAddress, m_Rtablename);
                    // 记录失败的提示信息
                    errortip.AppendLine(fgtip.ToString());
                }

            }
            // The button is hidden after one attempt, so a further resend needs a new form.
            this.buttonResendMail.Enabled = false; ;
            this.buttonResendMail.Visible = false; ;
            // 界面显示
            this.labelcontent.Text = ProcessResourceManager.GetString("UFIDA.U8.Sendmail.SendJournal");
            this.labelcontent.ForeColor = Color.Red;
            this.richTextBoxcontent.Text = "";
            this.richTextBoxcontent.Text = allmailtip.ToString().TrimEnd('\r').TrimEnd('\n');
            this.richTextBoxcontent.Text += errortip.ToString().TrimEnd('\r').TrimEnd('\n');
            // 选中失败的信息并变为红色
            this.richTextBoxcontent.Select(allmailtip.Length, errortip.Length);
            this.richTextBoxcontent.SelectionColor = Color.Red;
        }


        /// <summary>
        /// Frees the container if one exists; it is never assigned here, so only the base disposal
        /// does work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the labels, boxes and button, with captions taken from resource keys. It also
        /// wires the button's Click to the resend handler, so resend works only on a form built
        /// through the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelfrom = new System.Windows.Forms.Label();
            this.labelreceive = new System.Windows.Forms.Label();
            this.labeltopic = new System.Windows.Forms.Label();
            this.labeltip = new System.Windows.Forms.Label();
            this.labelattach = new System.Windows.Forms.Label();
            this.richTextBoxcontent = new System.Windows.Forms.RichTextBox();
            this.labelcontent = new System.Windows.Forms.Label();
            this.textBoxsend = new System.Windows.Forms.TextBox();
            this.textBoxtip = new System.Windows.Forms.TextBox();
            this.textBoxtopic = new System.Windows.Forms.TextBox();
            this.textBoxReceiver = new System.Windows.Forms.TextBox();
            this.textBoxattach = new System.Windows.Forms.TextBox();
            this.buttonResendMail = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelfrom
            // 
            this.labelfrom.AutoSize = true;
            this.labelfrom.Location = new System.Drawing.Point(17, 19);
            this.labelfrom.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelfrom.Name = "labelfrom";
            this.labelfrom.Size = new System.Drawing.Size(215, 15);
            this.labelfrom.TabIndex = 0;
            this.labelfrom.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.SendName");
            // 
            // labelreceive
            // 
            this.labelreceive.AutoSize = true;
            this.labelreceive.Location = new System.Drawing.Point(17, 175);
            this.labelreceive.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelreceive.Name = "labelreceive";
            this.labelreceive.Size = new System.Drawing.Size(231, 15);
            this.labelreceive.TabIndex = 1;
            this.labelreceive.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.AcceptName");
            // 
            // labeltopic
            // 
            this.labeltopic.AutoSize = true;
            this.labeltopic.Location = new System.Drawing.Point(16, 128);
            this.labeltopic.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labeltopic.Name = "labeltopic";
            this.labeltopic.Size = new System.Drawing.Size(223, 15);
            this.labeltopic.TabIndex = 2;
            this.labeltopic.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.SendTopic");
            // 
            // labeltip
            // 
            this.labeltip.AutoSize = true;
            this.labeltip.Location = new System.Drawing.Point(17, 76);
            this.labeltip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labeltip.Name = "labeltip";
            this.labeltip.Size = new System.Drawing.Size(239, 15);
            this.labeltip.TabIndex = 3;
            this.labeltip.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.SendNameTip");
            // 
            // labelattach
            // 
            this.labelattach.AutoSize = true;
            this.labelattach.Location = new System.Drawing.Point(17, 220);
            this.labelattach.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelattach.Name = "labelattach";
            this.labelattach.Size = new System.Drawing.Size(199, 15);
            this.labelattach.TabIndex = 4;
            this.labelattach.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.Audit.treattask.00178");
            // 
            // richTextBoxcontent
            // 
            this.richTextBoxcontent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxcontent.Location = new System.Drawing.Point(1, 314);
            this.richTextBoxcontent.Margin = new System.Windows.Forms.Padding(4);
            this.richTextBoxcontent.Name = "richTextBoxcontent";
            this.richTextBoxcontent.Size = new System.Drawing.Size(862, 234);
            this.richTextBoxcontent.TabIndex = 5;
            this.richTextBoxcontent.Text = "";
            // 
            // labelcontent
            // 
            this.labelcontent.AutoSize = true;
            this.labelcontent.Location = new System.Drawing.Point(15, 279);
            this.labelcontent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelcontent.Name = "labelcontent";
            this.labelcontent.Size = new System.Drawing.Size(343, 15);
            this.labelcontent.TabIndex = 6;
            this.labelcontent.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.sendmail.auditlog.sendmailContent");
            // 
            // textBoxsend
            // 
            this.textBoxsend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxsend.Location = new System.Drawing.Point(128, 15);
            this.textBoxsend.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxsend.Name = "textBoxsend";
            this.textBoxsend.Size = new System.Drawing.Size(732, 25);
            this.textBoxsend.TabIndex = 7;
            // 
            // textBoxtip
            // 
            this.textBoxtip.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxtip.Location = new System.Drawing.Point(128, 65);
            this.textBoxtip.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxtip.Name = "textBoxtip";
            this.textBoxtip.Size = new System.Drawing.Size(735, 25);
            this.textBoxtip.TabIndex = 8;
            // 
            // textBoxtopic
            // 
            this.textBoxtopic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxtopic.Location = new System.Drawing.Point(129, 124);
            this.textBoxtopic.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxtopic.Multiline = true;
            this.textBoxtopic.Name = "textBoxtopic";
            this.textBoxtopic.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBoxtopic.Size = new System.Drawing.Size(731, 25);
            this.textBoxtopic.TabIndex = 9;
            // 
            // textBoxReceiver
            // 
            this.textBoxReceiver.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxReceiver.Location = new System.Drawing.Point(129, 172);
            this.textBoxReceiver.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxReceiver.Name = "textBoxReceiver";
            this.textBoxReceiver.Size = new System.Drawing.Size(734, 25);
            this.textBoxReceiver.TabIndex = 10;
            // 
            // textBoxattach
            // 
            this.textBoxattach.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxattach.Location = new System.Drawing.Point(128, 215);
            this.textBoxattach.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxattach.Name = "textBoxattach";
            this.textBoxattach.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBoxattach.Size = new System.Drawing.Size(735, 25);
            this.textBoxattach.TabIndex = 11;
            // 
            // buttonResendMail
            // 
            this.buttonResendMail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonResendMail.Location = new System.Drawing.Point(762, 268);
            this.buttonResendMail.Margin = new System.Windows.Forms.Padding(4);
            this.buttonResendMail.Name = "buttonResendMail";
            this.buttonResendMail.Size = new System.Drawing.Size(100, 29);
            this.buttonResendMail.TabIndex = 12;

            this.buttonResendMail.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.ResendSend");
            this.buttonResendMail.UseVisualStyleBackColor = true;
            this.buttonResendMail.Click += new System.EventHandler(this.buttonResendMail_Click);
            // 
            // ResetResendMail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(864, 556);
            this.Controls.Add(this.buttonResendMail);
            this.Controls.Add(this.textBoxattach);
            this.Controls.Add(this.textBoxReceiver);
            this.Controls.Add(this.textBoxtopic);
            this.Controls.Add(this.textBoxtip);
            this.Controls.Add(this.textBoxsend);
            this.Controls.Add(this.labelcontent);
            this.Controls.Add(this.richTextBoxcontent);
            this.Controls.Add(this.labelattach);
            this.Controls.Add(this.labeltip);
            this.Controls.Add(this.labeltopic);
            this.Controls.Add(this.labelreceive);
            this.Controls.Add(this.labelfrom);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ResetResendMail";
            this.Text = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("UFIDA.U8.Sendmail.ResetSendConfig");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
