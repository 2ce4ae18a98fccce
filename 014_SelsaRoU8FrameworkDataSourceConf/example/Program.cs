using System;
using System.Windows.Forms;

namespace DataSourceConfigExample
{
    // Opens the connection profiles dialog; its profiles are kept in <install path>/AppServer/CONFIG.XML.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new SelsaRo.U8.Framework.DataSourceConfig.UI.ConnectionProfiles());
        }
    }
}
