/*
 * Writes and reads registry keys under a node name made unique for each run, covering plain
 * values, a URL protocol handler and the Run autostart entry. The finally block deletes the node
 * from the current-user and classes-root hives.
 */
using System.IO;
using Microsoft.Win32;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J19 registry, in Mono's own registry
    public class RegistryTests
    {
        [Fact]
        public void writesAndReadsKeys()
        {
            string node = "ValvobexTest" + UUID.get();
            // HKEY_CURRENT_USER\SOFTWARE always exists on Windows; a new Mono registry may lack it
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
            try
            {
                Regedit.AddItem(node, "port", "COM3");
                Assert.Equal("COM3", Regedit.GetData(node, "port"));
                // A missing value and a missing key both give null.
                Assert.Null(Regedit.GetData(node, "missing"));
                Assert.Null(Regedit.GetData(node + "x", "port"));

                RegegitUtils.setJsOpen(node, "/opt/app.exe");
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(node + "\\shell\\open\\command"))
                    Assert.Equal("\"/opt/app.exe\" \"%1\"", key.GetValue(""));
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(node))
                    Assert.Equal(node + "Protocol", key.GetValue("URL Protocol"));

                string exe = Path.GetTempFileName();
                const string RUN = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                Assert.True(RunUtils.SetAutoRun(exe, true));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RUN))
                    Assert.Equal(exe, key.GetValue(exe));
                Assert.True(RunUtils.SetAutoRun(exe, false));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RUN))
                    Assert.Null(key.GetValue(exe));
                File.Delete(exe);
                // Once the file is deleted, SetAutoRun refuses and returns false.
                Assert.False(RunUtils.SetAutoRun(exe, true));
            }
            finally
            {
                // Passing false lets DeleteSubKeyTree return quietly when the key is absent.
                Registry.CurrentUser.OpenSubKey("SOFTWARE", true).DeleteSubKeyTree(node, false);
                Registry.ClassesRoot.DeleteSubKeyTree(node, false);
            }
        }
    }
}
