/*
 * Runs a stepwise connectivity check for the mail-approval web site on a background thread while a
 * small dialog shows progress. Pressing button4 starts or resumes thread1. The thread reads the
 * install path from the registry and, when isInternet is set, requires a WebServerName in the app
 * server config. It then compares the first IIS site's binding with the configured IISPort, checks
 * that the approval site's assembly exists, and requests AuditHistory.aspx on localhost at that
 * port. Each failure shows a message, hides the form and aborts thread1, while success shows a
 * final message, resets the controls and hides the form. button1 suspends the thread, FormClosing
 * refuses to close while it is alive, and one static skin object restyles the controls at
 * construction.
 */
namespace UFIDA.U8.Workflow.Admin.UI
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.DirectoryServices;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.Win32;
    using peldavik.U8.SendMail;
    using peldavik.U8.SendMail.ProcessResourceManager;

    /// <summary>
    /// 邮件审批连通性测试。
    /// </summary>
    public class AuditTest : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// When true before the check starts, thread1 adds a first step that requires a non-empty
        /// WebServerName in the app server config.
        /// </summary>
        public bool isInternet = false;
        private Label label1;
        private ProgressBar progressBar1;
        private Label label2;

        private Button button1;
        private Button button4;
        private Label label3;
        /// <summary>
        /// Created once, unstarted, in Form2_Load as a background thread running myThreadMethod;
        /// button4 starts or resumes it, button1 suspends it, and it ends by aborting itself.
        /// </summary>
        private Thread thread1 = null;
        public AuditTest()
        {
            InitializeComponent();
            // 增加皮肤
            if (skin == null)
            {
                // skin is static, so every AuditTest instance shares one skin object; it is
                // created on first use and started again by each constructor.
                skin = new SkinSE.SkinSE_Net();
            }
            skin.Start();

            // The form is subclassed with its own style code, then each top-level control is
            // styled by its type through InitControl.
            skin.SubclassWindowEx(this, 2002, "");
            foreach (Control c in this.Controls)
            {
                this.InitControl(c, skin);
            }
        }
        private static SkinSE.SkinSE_Net skin;

        private void Form2_Load(object sender, EventArgs e)
        {
            // This is a static switch, so it turns off WinForms' cross-thread check for every
            // control in the process; thread1 still sends its label and progress updates through
            // Invoke.
            Control.CheckForIllegalCrossThreadCalls = false;
            
            label1.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.001");
            progressBar1.Visible = true;
            // Range 1..4 with step 1. Without isInternet, thread1 performs four steps, so the
            // value goes 2, 3, 4, and the last step stays at 4 because PerformStep stops at
            // Maximum. With isInternet there is one more step, which is also held at 4.
            progressBar1.Minimum = 1;
            progressBar1.Maximum = 4;
            progressBar1.Value = 1;
            progressBar1.Step = 1;
             
            // Pause stays disabled until button4 starts the check.
            button1.Enabled = false;
            button1.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.002");//"暂时停止自动检测(&V)";
            button4.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.003");//"开始自动检测(&S)";
            this.Text = ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882");//邮件审批连通性测试
            label1.BackColor = Color.White;
            label2.BackColor = Color.White;
            label3.BackColor = Color.White;
            // The thread is only created here, not started, so the same thread object serves every
            // later start and resume.
            if (this.thread1 == null)
            {
                this.thread1 = new Thread(new ThreadStart(this.myThreadMethod));
                this.thread1.IsBackground = true;
            }
           
        }

        /// <summary>
        /// Handles a control that has children: it is subclassed by its type like a leaf, then each
        /// child goes back through InitControl, so the two methods recurse together down the whole
        /// control tree.
        /// </summary>
        public void InitSubControl(Control control,SkinSE.SkinSE_Net skin)
        {
            if (control is Label)
                skin.SubclassWindowEx(control, 2001, "");
            else if (control is ComboBox)
                skin.SubclassWindowEx(control, 1006, "");
            else if (control is TextBox)
                skin.SubclassWindowEx(control, 1005, "");
            else if (control is Button)
                skin.SubclassWindowEx(control, 2005, "");
            else if (control is TreeView)
                skin.SubclassWindowEx(control, 1010, "");
            else if (control is TabControl)
                skin.SubclassWindowEx(control, 1013, "");
            else if (control is RadioButton)
            {
                // Radio buttons are not subclassed; they only get a white background.
                control.BackColor = Color.White;
            }
            foreach (Control control2 in control.Controls)
            {
                this.InitControl(control2, skin);
            }
        }

        private void InitControl(Control ctrl, SkinSE.SkinSE_Net skin)
        {
            // Containers get a white background before InitSubControl styles them and their
            // children; leaves are styled directly below with the same type-to-code table.
            if (ctrl.Controls.Count > 0)
            {
                ctrl.BackColor = Color.White;
                InitSubControl(ctrl, skin);
            }
            else
            {
                if (ctrl is Label)
                    skin.SubclassWindowEx(ctrl, 2001, "");
                else if (ctrl is ComboBox)
                    skin.SubclassWindowEx(ctrl, 1006, "");
                else if (ctrl is TextBox)
                    skin.SubclassWindowEx(ctrl, 1005, "");
                else if (ctrl is Button)
                    skin.SubclassWindowEx(ctrl, 2005, "");
                else if (ctrl is TreeView)
                    skin.SubclassWindowEx(ctrl, 1010, "");
                else if (ctrl is TabControl)
                    skin.SubclassWindowEx(ctrl, 1013, "");
                else if (ctrl is RadioButton)
                {
                    ctrl.BackColor = Color.White;
                }
            }
        }

        private void AuditTest_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs only once the form has closed, which the closing guard allows only after
            // thread1 is no longer alive.
            if (skin != null)
                skin.Clear();
        }

        private void AuditTest_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A suspended thread is still alive, so closing is refused during a pause as well as
            // during a run.
            if (this.thread1.IsAlive)
                e.Cancel = true;
        }
        void ClearSkin()
        {
            if (skin != null)
                skin.Clear();

        }

        /// <summary>
        /// thread1 hides the form (FindForm().Visible = false). Mono's X11 driver unmaps a window and then, still
        /// holding its display lock, waits on the calling thread for the unmap message, which only the form's own
        /// thread receives, and that thread needs the lock: both threads hang. So the hide runs on the form's thread.
        /// The hide ends ShowDialog, but Mono enables the owner again only when the dialog closes, which the closing
        /// guard refuses while thread1 runs: the owner is enabled here.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // A call from thread1 re-enters this method on the form's thread through Invoke, and
            // thread1 blocks until the hide has run.
            if (this.InvokeRequired)
                this.Invoke(new Action<bool>(this.SetVisibleCore), value);
            else
            {
                base.SetVisibleCore(value);
                if (!value && this.Owner != null)
                    this.Owner.Enabled = true;
            }
        }

        /// <summary>
        /// Loads the app server's settings file on thread1; a missing or unreadable file is reported
        /// like a failed check: a message, the form hidden and thread1 aborted.
        /// </summary>
        private XmlDocument LoadSettings(string filename)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(filename);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                MessageBox.Show(ex.Message, ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                this.FindForm().Visible = false;
                // LoadSettings runs on thread1, so this Abort raises ThreadAbortException at once,
                // and the caller never reaches the empty document.
                this.thread1.Abort();
            }
            return doc;
        }

        public static string ReadRegValue(string subKey, string sValue)
        {
            try
            {
                // Reads from HKEY_LOCAL_MACHINE. A missing subkey or value gives null, and so does
                // any exception, including a failed cast for a non-string value.
                using (RegistryKey rKey = Registry.LocalMachine)
                {
                    using (RegistryKey rkSub = rKey.OpenSubKey(subKey))
                    {
                        if (rkSub != null)
                        {
                            if (rkSub.GetValue(sValue) != null)
                            {
                                return (string)rkSub.GetValue(sValue);
                            }
                        }
                    }
                }
                return null;
            }
            catch 
            {
                return null;
            }
        }

        public void myThreadMethod()
        {
            // Gives thread1 its own UI culture, taken from the login language ID.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(LoginInfo.getLanguageID(), false);
            // When the key or value is missing, srv is null and the file paths built from it below
            // begin with a backslash.
            string srv = ReadRegValue("Software\\SelsaRo\\WF\\V8.700\\Install\\CurrentInstPath", "");
            string iisport = "";
            string serverBindings = "";
            string webservername = "";

            // Label updates go through Invoke so they run on the form's thread; each call blocks
            // thread1 until the label has repainted.
            this.Invoke((MethodInvoker)delegate
            {
                label1.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.004");
                label1.Refresh();
            });
            if (isInternet)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    label2.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.016");
                    label2.Refresh();
                });

                string filename1 = string.Format(@"{0}\AppServer\SelsaRo.U8.Framework.Login.BO.config", srv);
                XmlDocument doc1 = LoadSettings(filename1);
                XmlNamespaceManager ns1 = new XmlNamespaceManager(doc1.NameTable);
                ns1.AddNamespace("wf", "http://www.selsaro.com.cn/U8/Configuration");
                XmlNode myNode = doc1.SelectSingleNode("//wf:u8appserversettings/wf:add[@key='WebServerName']", ns1);
                if (myNode != null)
                {
                    webservername = myNode.Attributes["value"].Value;
                }
                // A missing node and an empty value both end the check here.
                if (webservername == "")
                {
                    MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.015"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                    this.FindForm().Visible = false;
                    // Abort on the current thread raises ThreadAbortException at once, so none of
                    // the later steps run; every failure branch below ends the same way.
                    this.thread1.Abort();
                }
                Thread.Sleep(2000);
                this.Invoke((MethodInvoker)this.progressBar1.PerformStep);

            }
            //找到IIS端口
            this.Invoke((MethodInvoker)delegate
            {
                label2.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.005");//"检测IIS端口...";
                label2.Refresh();
            });
            // The IIS metabase path of the local web service, whose children include the web
            // sites.
            DirectoryEntry wPages = new System.DirectoryServices.DirectoryEntry("IIS://localhost/w3svc");

            try
            {
                // Only the first IIsWebServer under w3svc is read, and its ServerBindings is kept
                // in serverBindings.
                foreach (DirectoryEntry wType in wPages.Children)
                {

                    if (wType.SchemaClassName.Equals("IIsWebServer", StringComparison.OrdinalIgnoreCase))
                    {
                        serverBindings = wType.Properties["ServerBindings"].Value.ToString();
                        break;
                    }
                }
            }
            // No IIS provider answers: COMException on Windows; Mono's DirectoryServices takes only LDAP paths
            // and throws UriFormatException for the IIS one.
            catch (Exception ex) when (ex is System.Runtime.InteropServices.COMException || ex is UriFormatException)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.006"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                this.FindForm().Visible = false;
                this.thread1.Abort();

            }


            // The same config file is read again here for the IISPort key, whether or not the
            // isInternet step already loaded it.
            string filename = string.Format(@"{0}\AppServer\SelsaRo.U8.Framework.Login.BO.config", srv);
            XmlDocument doc = LoadSettings(filename);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("wf", "http://www.selsaro.com.cn/U8/Configuration");
            XmlNode n = doc.SelectSingleNode("//wf:u8appserversettings/wf:add[@key='IISPort']", ns);
            if (n != null)
            {
                iisport = n.Attributes["value"].Value;
            }

            // Drops the first and last character of the binding. For example, ":80:" has length 4
            // and Substring(1, 2) gives "80". A value shorter than two characters is compared as
            // it stands, so an empty binding matches only an empty or missing IISPort.
            string bindingPort = serverBindings.Length >= 2 ? serverBindings.Substring(1, serverBindings.Length - 2) : serverBindings;
            // Exact, case-sensitive string comparison, with both values shown in the message on a
            // mismatch.
            if (bindingPort != iisport)
            {
                MessageBox.Show(string.Format(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.007"), bindingPort.ToString(), iisport.ToString()), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                this.FindForm().Visible = false;
                this.thread1.Abort();
            }
            // Two progress steps follow the port check, so the bar advances twice here.
            Thread.Sleep(1000);
            this.Invoke((MethodInvoker)this.progressBar1.PerformStep);

            Thread.Sleep(1000);
            this.Invoke((MethodInvoker)this.progressBar1.PerformStep);


            this.Invoke((MethodInvoker)delegate
            {
                label2.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.008");//"检测审批WEB站点是否安装...";
                label2.Refresh();
            });
            // The site counts as installed when its web assembly exists under the install path.
            if (!File.Exists(srv + "\\U8AuditWebSite\\bin\\UFIDA.U8.WorkFlow.WorkFlowAudit.Web.dll"))
            {
                MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.009"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                this.FindForm().Visible = false;
                this.thread1.Abort();
            }
            Thread.Sleep(2000);
            this.Invoke((MethodInvoker)this.progressBar1.PerformStep);

            this.Invoke((MethodInvoker)delegate
            {
                label2.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.010");//"开始连接邮件审批URL...";
                label2.Refresh();
            });


            try
            {

                // Uses the configured IISPort, which the earlier step required to equal the IIS
                // binding.
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("http://localhost:" + iisport.ToString() + "/U8AuditWebSite/AuditHistory.aspx");
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // A reply with an empty character set counts as a failed connection and gets the
                // same message as a WebException.
                if (response.CharacterSet == "")
                {
                    MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.011"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                    this.FindForm().Visible = false;
                    // The ThreadAbortException raised here is not a WebException, so the catch
                    // below does not take it and the thread ends.
                    this.thread1.Abort();
                }
            }
            catch (System.Net.WebException ex)
            {
                // GetResponse throws WebException for connection failures and for error status
                // codes such as 404 or 500.
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.011"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
                this.FindForm().Visible = false;
                this.thread1.Abort();
            }
            Thread.Sleep(2000);
            this.Invoke((MethodInvoker)this.progressBar1.PerformStep);


            // Reached only when every step passed; the box is shown from thread1 before the
            // controls are reset.
            MessageBox.Show(ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.012"), ProcessResourceManager.GetString("U8.WF.Admin.adminmain.000882"));
            this.Invoke((MethodInvoker)delegate
            {
                button4.Enabled = true;
                label1.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.013");//"检测完成";
                label1.Refresh();
                label2.Text = "";
                label2.Refresh();
                // Puts the bar, labels and buttons back to their state before the first start.
                progressBar1.Value = 1;
                button1.Enabled = false;

                button4.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.003");//"开始自动检测(&S)";
            });
            this.FindForm().Visible = false;
            if (skin != null)
                skin.Clear();
            // thread1 ends itself by abort even on success; once it is no longer alive, the
            // closing guard lets the form close.
            this.thread1.Abort();

        }

        private void button4_Click(object sender, EventArgs e)
        {
            button4.Enabled = false;
            button1.Enabled = true;

            try
            {
                // A new background thread reports exactly Unstarted | Background, so the first
                // click starts it; any later click resumes the thread that button1 suspended.
                if (thread1.ThreadState == (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Background))
                {
                    thread1.Start();

                }
                else
                {
                    thread1.Resume();
                }
            }
            catch (ThreadAbortException exc)
            {
                System.Diagnostics.Debug.WriteLine(exc.Message.ToString());

            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            button4.Enabled = true;
            button1.Enabled = false;
            // While paused, button4 shows a different resource string, and its click then calls
            // Resume.
            button4.Text = ProcessResourceManager.GetString("UFIDA.U8.WorkFlow.AuditTest.014");
            // Suspends thread1 wherever it is, including inside a Sleep between steps.
            thread1.Suspend();
        }
        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(System.Boolean disposing)
        {
            // components holds designer-created components; base.Dispose then releases the form
            // and its controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. It also wires Load, FormClosed, FormClosing and both buttons' Click
        /// handlers, so renaming those methods means changing these lines.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(37, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(483, 25);
            this.label1.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(39, 90);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(483, 25);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(312, 140);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(89, 32);
            this.button1.TabIndex = 2;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(37, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(483, 25);
            this.label2.TabIndex = 4;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(105, 140);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(89, 32);
            this.button4.TabIndex = 6;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(530, 193);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 12);
            this.label3.TabIndex = 7;
            // 
            // AuditTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(557, 198);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuditTest";
            this.ShowIcon = false;
            this.Text = "邮件审批连通性测试";
            this.Load += new System.EventHandler(this.Form2_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AuditTest_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AuditTest_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
