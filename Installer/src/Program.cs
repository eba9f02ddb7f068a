/*
 * Starts the Windows Forms message loop with the installer form as its window.
 */
using System;
using System.Windows.Forms;

namespace Installer {
    static class Program {
        [STAThread]
        static void Main() {
            Application.Run(new NTFSPermissionsExplorer());
        }
    }
}
