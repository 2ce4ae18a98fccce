using System;
using System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// The admin's start: sign in through the login object, then open the main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            Application.EnableVisualStyles();
            string errMes = "";
            bool retry = false;
            if (!LoginObjectSG.GetLoginObjectSG().Login(ref errMes, ref retry))
            {
                Console.Error.WriteLine(errMes);
                if (!string.IsNullOrEmpty(errMes))
                    MessageBox.Show(errMes);
                return 1;
            }
            AdminMain.RunApplication(true);
            return 0;
        }
    }
}
