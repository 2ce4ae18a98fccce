/*
 * Shows a small dialog that compresses the workflow binary data in a SQL Server database and then
 * shrinks that database. Clicking the button starts a background worker thread that first deletes
 * finished active flows (FlagCode=3) and their flow-state rows. It then reads every key of six
 * tables into lists and walks each list row by row. For each row it compresses the binary column
 * through a native library and writes it back only when it changed. The worker reports progress to
 * the form through events raised with Control.BeginInvoke, then truncates the log and shrinks the
 * database. Closing the form while the worker is running aborts the worker and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// OnReady, OnStep and OnFinish are raised through Control.BeginInvoke, so their handlers run
    /// on the form's thread. OnError is invoked directly on the worker. OnAbort runs through a
    /// delegate BeginInvoke on a pool thread.
    /// </summary>
    public class DataCompress : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by button1_Click and checked in Form1_FormClosing to abort and join a running
        /// worker.
        /// </summary>
        Thread _workerThread = null;
        /// <summary>
        /// Starts true and is set false only when the shrink command throws a SqlException. When
        /// false, the shrink-end label and the success message are skipped.
        /// </summary>
        bool isSucess = true;

        internal delegate void ProgressReadyHandler(int count);

        internal event ProgressReadyHandler OnReady;

        internal delegate void ProgressStepHandler(int count);

        internal event ProgressStepHandler OnStep;

        internal delegate void ProgressFinishHandler();

        internal event ProgressFinishHandler OnFinish;

        internal delegate void ProgressErrorHandler(String errMsg);

        internal event ProgressErrorHandler OnError;

        internal delegate void ProgressAbortHandler();

        internal event ProgressAbortHandler OnAbort;

        /// <summary>
        /// Read by ThreadFunc on the worker thread; the parameterless constructor leaves it empty.
        /// </summary>
        internal String ConnectionString = String.Empty;

        /// <summary>
        /// Uses literal captions; the other constructor takes its captions from resource keys.
        /// </summary>
        public DataCompress()
        {
            InitializeComponent();
            button1.Text = "Do";
            InitEvent();
            ConnectionString = String.Empty;
            label1.Text = "0/0";
        }
        #region DataCompress

        public DataCompress(String connectstring)
        {
            InitializeComponent();
            this.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.Menu.DataCompress");
            button1.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.Workflow.Designtime.Process.DataModel.CallPlugin");
            InitEvent();
            ConnectionString = connectstring;
            label1.Text = "0/0";
        }

        private void InitEvent()
        {
            // The worker raises these events by name, so each must have a handler; a null event
            // passed to BeginInvoke would throw there.
            OnReady += new ProgressReadyHandler(Form1_OnReady);
            OnStep += new ProgressStepHandler(Form1_OnStep);
            OnFinish += new ProgressFinishHandler(Form1_OnFinish);
            OnError += new ProgressErrorHandler(Form1_OnError);
            OnAbort += new ProgressAbortHandler(Form1_OnAbort);
        }

        void Form1_OnAbort()
        {
            // Formatted with the total and the steps done so far. If the lookup returns the key
            // text itself, no message is shown.
            String message = String.Format(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.DataCompress.TaskInterrupted"), progressBar1.Maximum, progressBar1.Value);
            if (message != "U8.WF.Admin.DataCompress.TaskInterrupted")
            {
                // Shown on the pool thread without the form as owner: the form's thread is blocked
                // in Join and cannot take part in a dialog that it owns.
                MessageBox.Show(message);
            }
        }

        void Form1_OnError(String errMsg)
        {
            MessageBox.Show(errMsg);
        }

        void Form1_OnFinish()
        {
            if (isSucess)
            {
                // Reports progressBar1.Maximum, the total sent by OnReady, not the number of steps
                // taken. Close then raises FormClosing.
                MessageBox.Show(this, String.Format(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.DataCompress.TaskFinishSuccessed"), progressBar1.Maximum));
            }
            Close();
        }

        void Form1_OnStep(int count)
        {
            // The worker always passes 1. OnReady was queued on the same message queue first, so
            // Maximum is already set; with a total of 5, two steps show "2/5".
            progressBar1.Value += count;
            label1.Text  = progressBar1.Value.ToString() + "/" + progressBar1.Maximum.ToString();
        }

        void Form1_OnReady(int count)
        {
            // A total of zero leaves the label at "0/0" and the bar empty.
            progressBar1.Maximum = count;
            label1.Text = "0/" + count.ToString();
        }

        /// <summary>
        /// 压缩数据库。
        /// </summary>
        void Form1_OnShrink()
        {
            // Takes the database name for the label from the connection string. For "data
            // source=s;initial catalog=DB1" the split gives "initial catalog=DB1", and the text
            // after the first '=' gives "DB1". The match is case-sensitive and wants no leading
            // space, so "Initial Catalog=DB1" leaves the name empty.
            if (String.IsNullOrEmpty(ConnectionString))
                return;
            String[] args = ConnectionString.Split(new Char[] { ';' });
            String name = String.Empty;
            foreach (String item in args)
            {
                if (item.StartsWith("initial catalog"))
                {
                    String[] itemexp = item.Split(new Char[] { '=' });
                    if(itemexp.Length>1)
                    name = itemexp[1];
                }
            }
            label1.Text = String.Format(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.DataCompress.Begin"), name);
        }

        void Form1_OnShrinkFinish()
        {
            // After a failed shrink the label keeps the "begin" text.
            if (isSucess)
                label1.Text = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.DataCompress.End");
        }

        /// <summary>
        /// Thread entry; the form itself is the object passed to Thread.Start.
        /// </summary>
        static void ThreadFunc(Object obj)
        {
            DataCompress form = obj as DataCompress;
            form.StartCompress(form.ConnectionString);
        }

        /// <summary>
        /// 调用压缩的dll。
        /// </summary>
        [DllImport("WFNativeLib.dll")]
        internal static extern bool Compress(out IntPtr dest, ref UInt32 destLen, Byte[] src, UInt32 srcLen, ref Int32 err);

        /// <summary>
        /// Lets CompressBuffer skip data already in compressed form, so a second run does not
        /// compress it again.
        /// </summary>
        [DllImport("WFNativeLib.dll")]
        internal static extern bool IsCompressBuffer(Byte[] buffer, UInt32 len);

        /// <summary>
        /// Turns the native error code into the text of the exception thrown by CompressBuffer.
        /// </summary>
        [DllImport("WFNativeLib.dll")]
        internal static extern String ParseError(Int32 iError);

        /// <summary>
        /// Returns the same array instance when the input is already compressed. Callers rely on
        /// this reference identity to skip the database update; a null buffer (a NULL column) comes
        /// back as null, so its row is left as it is.
        /// </summary>
        internal static byte[] CompressBuffer(byte[] buffer)
        {
            // The null test must come first because buffer.Length is read in the same condition.
            if (buffer == null || IsCompressBuffer(buffer, (UInt32)buffer.Length))
                return buffer;

            //Call dll.
            UInt32 destLen = 0;
            Int32 iError = 0;
            IntPtr destIntPtr = IntPtr.Zero;
            Boolean bRet = false;
            Byte[] destByte = null;
            try
            {
                bRet = Compress(out destIntPtr, ref destLen, buffer, (UInt32)buffer.Length, ref iError);

                // No transaction wraps the run, so rows already updated stay updated when this
                // exception ends it through StartCompress's general catch.
                if (!bRet)
                    throw new ApplicationException("Error occurred at compression:" + ParseError(iError));

                destByte = new Byte[destLen];
                // The native result is copied into a managed array before the pointer is released
                // with Marshal.FreeHGlobal.
                Marshal.Copy(destIntPtr, destByte, 0, (Int32)destLen);
                Marshal.FreeHGlobal(destIntPtr);
            }
            catch
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }

            return destByte;
        }

        internal void StartCompress(String connString)
        {
            // One connection serves every statement and is closed in the finally block on each
            // path.
            SqlConnection conn = new SqlConnection(connString);
            SqlCommand _command = new SqlCommand();

            conn.Open();
            try
            {
                _command.Connection = conn;
                // All keys are read into lists before any row is processed. A connection allows
                // only one open data reader by default, and each row needs further commands.
                _command.CommandText = "Select id From Table_Template";
                SqlDataReader rs = _command.ExecuteReader();
                List<Guid> ids_templ = new List<Guid>();
                while (rs.Read())
                    ids_templ.Add(rs.GetGuid(0));
                rs.Close();

                _command.CommandText = "Select wk_id From Table_Workflow";
                rs = _command.ExecuteReader();
                List<Guid> ids_wf = new List<Guid>();
                while (rs.Read())
                    ids_wf.Add(rs.GetGuid(0));
                rs.Close();

                _command.CommandText = "Select wk_id From Table_WorkflowRelease";
                rs = _command.ExecuteReader();
                List<Guid> ids_wrelease = new List<Guid>();
                while (rs.Read())
                    ids_wrelease.Add(rs.GetGuid(0));
                rs.Close();

                _command.CommandText = "Select wk_id From Table_WorkflowReleaseHistory";
                rs = _command.ExecuteReader();
                List<Guid> ids_wrhistory = null;
                if (rs != null)
                {
                    ids_wrhistory = new List<Guid>();
                    while (rs.Read())
                        ids_wrhistory.Add(rs.GetGuid(0));
                    rs.Close();
                }

                // Flow states of finished instances go first, because the join needs their
                // WF_ActiveFlow rows, which the next statement deletes. Both deletes run before
                // the keys are collected, so removed rows are not counted.
                _command.CommandText = "Delete WF_FlowState From WF_FlowState a INNER JOIN WF_ActiveFlow b ON b.FlagCode=3 AND a.piid=b.piid";
                _command.ExecuteNonQuery();

                _command.CommandText = "Delete From WF_ActiveFlow Where FlagCode=3";
                _command.ExecuteNonQuery();

                _command.CommandText = "Select id From WF_ActiveFlow";
                rs = _command.ExecuteReader();
                List<Int32> ids_actflow = new List<Int32>();
                while (rs.Read())
                    ids_actflow.Add(rs.GetInt32(0));
                rs.Close();

                // The six list sizes are summed into the total sent with OnReady. For example, 10
                // templates, 4 workflows, 4 releases, 2 history rows, 5 instances and 20 states
                // give 45.
                _command.CommandText = "Select id From WF_FlowState";
                rs = _command.ExecuteReader();
                List<Int32> ids_flowstate = null;
                if (rs != null)
                {
                    ids_flowstate = new List<Int32>();
                    while (rs.Read())
                        ids_flowstate.Add(rs.GetInt32(0));
                    rs.Close();
                }

                //总进度=模板数量+流程数量+流程新版本数量+历史版本数量+运行实例数量+流程状态数量
                Int32 count = ids_templ.Count + ids_wf.Count + ids_wrelease.Count+ids_wrhistory.Count
                    +ids_actflow.Count+ids_flowstate.Count;
                //触发Ready事件
                this.BeginInvoke(OnReady, new Object[] { count });

                //压缩模板
                Object data = null;
                // Reused across all six loops; each iteration overwrites them before use.
                Byte[] compressing = null;
                Byte[] compressed = null;

                //模板或流程
                _command.Parameters.Add(new SqlParameter("@gid", System.Data.SqlDbType.UniqueIdentifier));
                //模板或流程
                _command.Parameters.Add(new SqlParameter("@binary", System.Data.SqlDbType.Image));
                //运行流程实例
                _command.Parameters.Add(new SqlParameter("@id", System.Data.SqlDbType.Int));

                // The three parameters are added once and stay on the shared command for every
                // later statement. Each loop sets only the ones its SQL names, and @binary is
                // assigned before any update reads it.
                _command.Parameters["@gid"].Value = DBNull.Value;
                _command.Parameters["@binary"].Value = DBNull.Value;
                _command.Parameters["@id"].Value = DBNull.Value;

                foreach (Guid item in ids_templ)
                {
                    _command.CommandText = "Select BinaryData From Table_Template Where id=@gid";
                    _command.Parameters["@gid"].Value = item;
                    data = _command.ExecuteScalar();
                    // ExecuteScalar gives DBNull for a NULL column and null when no row matches.
                    // The as cast turns both, and any non-binary value, into null.
                    compressing = data as Byte[];

                    // A NULL column gives data == null; such a row is left as it is and still
                    // counted as a step.
                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        // @gid still holds the current key from the select above, so the update
                        // hits the same row.
                        _command.CommandText = "Update Table_Template Set BinaryData=@binary Where id=@gid";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //压缩流程
                foreach (Guid item in ids_wf)
                {
                    // Same pattern as the template loop, keyed by wk_id.
                    _command.CommandText = "Select BinaryData From Table_WorkFlow Where wk_id=@gid";
                    _command.Parameters["@gid"].Value = item;
                    data = _command.ExecuteScalar();
                    compressing = data as Byte[];

                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        _command.CommandText = "Update Table_WorkFlow Set BinaryData=@binary Where wk_id=@gid";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //压缩流程新版本
                foreach (Guid item in ids_wrelease)
                {
                    _command.CommandText = "Select BinaryData From Table_WorkFlowRelease Where wk_id=@gid";
                    _command.Parameters["@gid"].Value = item;
                    data = _command.ExecuteScalar();
                    compressing = data as Byte[];

                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        _command.CommandText = "Update Table_WorkFlowRelease Set BinaryData=@binary Where wk_id=@gid";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //压缩流程新版本历史
                foreach (Guid item in ids_wrhistory)
                {
                    _command.CommandText = "Select BinaryData From Table_WorkFlowReleaseHistory Where wk_id=@gid";
                    _command.Parameters["@gid"].Value = item;
                    data = _command.ExecuteScalar();
                    compressing = data as Byte[];

                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        _command.CommandText = "Update Table_WorkFlowReleaseHistory Set BinaryData=@binary Where wk_id=@gid";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //压缩流程运行实例
                foreach (Int32 item in ids_actflow)
                {
                    // These rows have integer keys and use @id; @gid keeps its last value but is
                    // not named in this SQL.
                    _command.CommandText = "Select Instance From WF_ActiveFlow Where id=@id";
                    _command.Parameters["@id"].Value = item;
                    data = _command.ExecuteScalar();
                    compressing = data as Byte[];

                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        _command.CommandText = "Update WF_ActiveFlow Set Instance=@binary Where id=@id";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //压缩流程状态
                foreach (Int32 item in ids_flowstate)
                {
                    _command.CommandText = "Select Instance From WF_FlowState Where id=@id";
                    _command.Parameters["@id"].Value = item;
                    data = _command.ExecuteScalar();
                    compressing = data as Byte[];

                    compressed = CompressBuffer(compressing);
                    //仅数据发生变化才进行更新
                    if (!Equals(compressing, compressed))
                    {
                        _command.CommandText = "Update WF_FlowState Set Instance=@binary Where id=@id";
                        _command.Parameters["@binary"].Value = compressed;
                        _command.ExecuteNonQuery();
                    }

                    //步进
                    this.BeginInvoke(OnStep, new Object[] { 1 });
                }

                //更新进度文本。
                ShrinkDbHandler shrinkDb=new ShrinkDbHandler(Form1_OnShrink);
                ShrinkFinishHandler shrinkFinish = new ShrinkFinishHandler(Form1_OnShrinkFinish);
                // Queued before the long shrink starts, so the label shows the database name while
                // it runs.
                this.BeginInvoke(shrinkDb);
                try
                {
                    //清除日志，压缩数据库
                    _command.CommandText = "declare @dbname nvarchar(256) select @dbname = db_name() backup log @dbname with no_log DBCC SHRINKDATABASE (0, 10)";

                    //设置命令超时为10min。
                    _command.CommandTimeout = 600;
                    // CommandTimeout is in seconds, so 600 allows ten minutes. DBCC SHRINKDATABASE
                    // (0, 10) shrinks the current database and leaves 10 percent free space.
                    _command.ExecuteNonQuery();
                }
                catch (SqlException)
                {
                    // A timeout surfaces as a SqlException. The run still continues to the finish
                    // events, so the form closes without the success message.
                    isSucess = false;
                    // This box is shown on the worker thread, so the finish events are queued only
                    // after it is dismissed.
                    MessageBox.Show(ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.DataCompress.TimeOut"));                    
                }
                // Queued in order: the label update runs before OnFinish closes the form.
                this.BeginInvoke(shrinkFinish);
                //发送完成消息
                this.BeginInvoke(OnFinish);
            }
            catch (ThreadAbortException)
            {
                // Reached when Form1_FormClosing aborts the thread. The message runs on a pool
                // thread and is awaited here, and the runtime rethrows the abort when this block
                // ends.
                ProgressAbortHandler abortHandler = new ProgressAbortHandler(Form1_OnAbort);
                IAsyncResult ar = abortHandler.BeginInvoke(null, null);
                ar.AsyncWaitHandle.WaitOne();
            }
            catch (Exception ex)
            {
                // OnFinish is not raised on this path, so the form stays open with the button
                // disabled.
                OnError.Invoke(ex.Message);
            }
            finally
            {
                // Runs on success, failure and abort, before Join in Form1_FormClosing returns.
                conn.Close();
            }
        }
        #endregion

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // ThreadState is a flags value, so this matches only a live background thread with no
            // other flag. A finished thread (Stopped|Background) or one that was never started is
            // skipped.
            if (_workerThread != null
                && _workerThread.ThreadState == System.Threading.ThreadState.Background)
            {
                _workerThread.Abort();
                // Waits until the worker's catch and finally blocks have run, including the abort
                // message and closing the connection.
                _workerThread.Join();
            }
        }

        /// <summary>
        /// Used with BeginInvoke to run the shrink label updates on the form's thread.
        /// </summary>
        internal delegate void ShrinkDbHandler();
        internal delegate void ShrinkFinishHandler();
        private void button1_Click(object sender, EventArgs e)
        {
            // The form is passed as the thread argument and read back in ThreadFunc.
            _workerThread = new System.Threading.Thread(ThreadFunc);
            // Resource strings read on the worker follow the login language; false ignores user
            // overrides of that culture.
            _workerThread.CurrentUICulture = new System.Globalization.CultureInfo(LoginInfo.getLanguageID(), false);
            // A background thread does not keep the process alive once the form's thread exits.
            _workerThread.IsBackground = true;
            _workerThread.Start(this);
            // The button is never re-enabled, so each form instance runs the compression once.
            button1.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label shows "lable1" only until a constructor sets "0/0".
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 39);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(330, 24);
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "lable1";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(370, 35);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(66, 28);
            this.button1.TabIndex = 2;
            this.button1.Text = "Do";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // DataCompress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 84);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
