using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using System.DirectoryServices.AccountManagement;
using System.IO;
namespace Installer {
    /// <summary>
    /// Uninstalls the component. The utility's output is logged to the form passed in.
    /// </summary>
    class Uninstl {
        NTFSPermissionsExplorer iFace = new NTFSPermissionsExplorer();
        public Uninstl(NTFSPermissionsExplorer iF) {
            iFace = iF;
        }
        public bool unregisterDll() {
            try {
                // Runs the install utility through cmd with /uninstall on the copy in the system
                // folder, the same path Instr.WriteFile writes to.
                ProcessStartInfo info = new ProcessStartInfo("cmd", "/c c:\\WINDOWS\\Microsoft.NET\\Framework64\\v2.0.50727\\InstallUtil.exe " + Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\NTFSPermissionsExplorer.dll /uninstall");
                info.RedirectStandardOutput = true;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                Process proc = new Process();
                proc.StartInfo = info;
                proc.Start();
                // ReadToEnd blocks until the utility closes its output, so the log arrives in one
                // piece.
                string command_result = proc.StandardOutput.ReadToEnd();
                iFace.writeText(command_result);
                proc.Dispose();
            }
            catch {
                // Only an exception yields false. The utility's own result reaches the user just
                // through the logged text.
                return false;
            }
            return true;
        }

        public void removeFiles()
        {
            // Deletes the copy that Instr.WriteFile wrote into the system folder.
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\NTFSPermissionsExplorer.dll");
        }
    }
}
