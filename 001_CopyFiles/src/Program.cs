/*
 * Reads an install root from the registry, then makes sure the AppServer framework folder holds
 * the SQLite assembly found in the Portal folder. Nothing happens when the Portal copy is absent;
 * a missing target is copied in, and an existing one is replaced only when its file version
 * differs from 1.0.65.0.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace CopyFiles
{
    class Program
    {
        static void Main(string[] args)
        {
            String installPath = GetU8InstallPath();
            String portalDll = string.Format("{0}\\Portal\\System.Data.SQLite.dll", installPath);
            if (System.IO.File.Exists(portalDll))
            {
                String instF =  string.Format("{0}\\AppServer\\Bin\\Framework\\System.Data.SQLite.dll",installPath);
                if (System.IO.File.Exists(instF))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(@instF);         
                    String sVersion = versionInfo.FileVersion.ToString();
                    if (sVersion.ToLower() != "1.0.65.0")
                    {
                             // Clearing attributes such as read-only first lets the following
                             // Delete succeed.
                             System.IO.File.SetAttributes(instF, FileAttributes.Normal); 
                        System.IO.File.Delete(instF);
                        System.IO.File.Copy(portalDll,instF,true);
                    }

                }
                else
                {
                    // Creates any missing parent folders too, so the copy has a destination.
                    System.IO.Directory.CreateDirectory(string.Format("{0}\\AppServer\\Bin\\Framework", installPath));
                    System.IO.File.Copy(portalDll, instF, true);
                }
            }
        }

        public static String GetU8InstallPath()
        {
            // Every path in Main is built from this result, so a missing key stops the program
            // before any file is touched.
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Selsaro\WF\V8.700\Install\CurrentInstPath");
            if (key == null)
            {
                throw new Exception("没装 U8,找不到注册表项 SOFTWARE\\Selsaro\\WF\\V8.700\\Install\\CurrentInstPath");
            }

            // The empty name selects the key's default value.
            return key.GetValue("").ToString();
        }
    }
}
