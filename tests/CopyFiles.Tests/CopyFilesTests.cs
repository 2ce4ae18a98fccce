using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace CopyFiles.Tests
{
    // Program.Main copies the portal's System.Data.SQLite.dll into AppServer\Bin\Framework.
    // The install path comes from the registry key, as in a real install.
    [Collection("registry")]
    public class CopyFilesTests : IDisposable
    {
        const string KeyPath = @"SOFTWARE\Selsaro\WF\V8.700\Install\CurrentInstPath";
        readonly string root = Path.Combine(Path.GetTempPath(), "copyfiles-" + Guid.NewGuid().ToString("N"));
        readonly object savedPath;

        // A registry of the test process's own, so that test projects running side by side do not share the key.
        static CopyFilesTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "copyfiles-registry-" + Guid.NewGuid().ToString("N")));
        }

        public CopyFilesTests()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
                savedPath = key?.GetValue("");
            Directory.CreateDirectory(Path.Combine(root, "Portal"));
        }

        public void Dispose()
        {
            if (savedPath != null) SetInstallPath(savedPath.ToString());
            else Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            Directory.Delete(root, true);
        }

        static void SetInstallPath(string path)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
                key.SetValue("", path);
        }

        static void RunMain()
        {
            var main = Assembly.Load("CopyFiles").GetType("CopyFiles.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            try { main.Invoke(null, new object[] { new string[0] }); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        string Portal => Path.Combine(root, "Portal", "System.Data.SQLite.dll");
        string Installed => Path.Combine(root, "AppServer", "Bin", "Framework", "System.Data.SQLite.dll");

        [Fact]
        public void CopiesWhenMissingAndReplacesAnotherVersion()
        {
            // The portal copy: any assembly with a version resource will do.
            File.Copy(typeof(FactAttribute).Assembly.Location, Portal);
            SetInstallPath(root);

            RunMain();
            Assert.Equal(File.ReadAllBytes(Portal), File.ReadAllBytes(Installed));

            // An installed copy of another FileVersion is replaced, even when read-only.
            File.Copy(typeof(RunMainMarker).Assembly.Location, Installed, true);
            File.SetAttributes(Installed, FileAttributes.ReadOnly);
            Assert.NotEqual("1.0.65.0", FileVersionInfo.GetVersionInfo(Installed).FileVersion);
            RunMain();
            Assert.Equal(File.ReadAllBytes(Portal), File.ReadAllBytes(Installed));
        }

        [Fact]
        public void MissingKeyGivesTheProgramsError()
        {
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            var e = Assert.Throws<Exception>(() => RunMain());
            Assert.Contains(@"SOFTWARE\Selsaro\WF\V8.700\Install\CurrentInstPath", e.Message);
        }
    }

    class RunMainMarker { }
}
