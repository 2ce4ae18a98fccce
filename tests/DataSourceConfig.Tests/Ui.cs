using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataSourceConfig.Tests
{
    // Drives the dialogs as a user would: each modal window that an action opens (dialog or message box) is handed,
    // in order, to the next handler, from a timer that ticks inside the modal loop.
    static class Ui
    {
        public static void Run(Action action, params Action<Form>[] handlers)
        {
            var queue = new Queue<Action<Form>>(handlers);
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 30 };
            Exception failure = null;
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => !seen.Contains(f) && f.Visible);
                if (top == null) return;
                seen.Add(top);
                Action<Form> handler = queue.Count == 0 ? null : queue.Dequeue();
                // Run after this tick returns, so the timer keeps ticking in any window the handler opens.
                top.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (handler == null) throw new Exception("unexpected window: " + top.Text + " " + Message(top));
                        handler(top);
                    }
                    catch (Exception ex) { failure = failure ?? ex; top.Close(); }
                }));
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            if (failure != null) throw failure;
            Assert.Empty(queue);
        }

        /// <summary>The text of a message box.</summary>
        public static string Message(Form box)
        {
            FieldInfo f = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return f == null ? null : (string)f.GetValue(box);
        }

        /// <summary>A handler that expects a message box with this text and answers it.</summary>
        public static Action<Form> Box(string text, DialogResult answer = DialogResult.OK)
        {
            return f => { Assert.Equal(text, Message(f)); f.DialogResult = answer; };
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            try { return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>Fills the connection fields of the profile dialog.</summary>
        public static void Fill(Form f, string code, string server, string user, string password, string timeout)
        {
            if (code != null) Field<TextBox>(f, "txtDataSourceCode").Text = code;
            if (server != null) Field<TextBox>(f, "txtDBServer").Text = server;
            if (user != null) Field<TextBox>(f, "txtUserName").Text = user;
            if (password != null) Field<TextBox>(f, "txtPwd").Text = password;
            if (timeout != null) Field<TextBox>(f, "txtTimeOut").Text = timeout;
        }

        public static void Click(Form f, string button)
        {
            Field<Button>(f, button).PerformClick();
        }
    }

    // A private install folder and registry for this test process: the profiles live in <install>/AppServer/CONFIG.XML.
    public class Install : IDisposable
    {
        public readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dsconfig-" + Guid.NewGuid().ToString("N"));

        static Install()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dsconfig-registry-" + Guid.NewGuid().ToString("N")));
        }

        public Install()
        {
            System.IO.Directory.CreateDirectory(Root);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath"))
                key.SetValue("", Root);
        }

        public string ConfigXml => System.IO.Path.Combine(Root, "AppServer", "CONFIG.XML");

        public void Dispose() { System.IO.Directory.Delete(Root, true); }
    }
}
