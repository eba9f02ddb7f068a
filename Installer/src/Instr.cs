using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Reflection;

namespace Installer
{
    /// <summary>
    /// Copies the embedded library into the system folder, then registers it there. The utility's
    /// output is logged to the form.
    /// </summary>
    class Instr
    {
        private Assembly _assembly;
        private BinaryReader _dllInputStream;
        NTFSPermissionsExplorer iFace = new NTFSPermissionsExplorer();
        public Instr(NTFSPermissionsExplorer iF)
        {
            iFace = iF;
        }

        public bool WriteFile()
        {
            try
            {
                _assembly = Assembly.GetExecutingAssembly();
                // The resource name is the default namespace plus the file name. If no resource
                // matches, the reader gets null, and the resulting exception returns false.
                _dllInputStream = new BinaryReader(_assembly.GetManifestResourceStream("Installer.NTFSPermissionsExplorer.dll"));
                // FileMode.Create truncates an existing copy, so a reinstall overwrites it.
                // Writing here needs the admin rights checked at form load.
                FileStream _dllOutputStream = File.Open(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\NTFSPermissionsExplorer.dll", FileMode.Create, FileAccess.Write);

                long iFileLength = _dllInputStream.BaseStream.Length;
                // Copies one byte at a time up to the resource length. An empty resource gives an
                // empty file.
                while (_dllInputStream.BaseStream.Position < iFileLength)
                {
                    byte b = _dllInputStream.ReadByte();
                    _dllOutputStream.WriteByte(b);
                    
                }
                _dllOutputStream.Close();
                _dllInputStream.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool registerDll()
        {

            try
            {
                // Same path as WriteFile. Without /uninstall the utility installs.
                ProcessStartInfo info = new ProcessStartInfo("cmd", "/c c:\\WINDOWS\\Microsoft.NET\\Framework64\\v2.0.50727\\InstallUtil.exe " + Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\NTFSPermissionsExplorer.dll ");
                info.RedirectStandardOutput = true;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                Process proc = new Process();
                proc.StartInfo = info;
                proc.Start();
                // Blocks until the utility closes its output.
                string command_result = proc.StandardOutput.ReadToEnd();
                iFace.writeText(command_result);
                proc.Dispose();

            }
            catch
            {
                return false;
            }

            return true;
        }
    } 
}
