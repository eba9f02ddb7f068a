/*
 * Marks an installer class with RunInstaller(true) so the .NET installer tool runs the inherited
 * SnapInInstaller work for this assembly.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Calls the installutil support classes
    /// </summary>
    [System.ComponentModel.RunInstaller(true), Serializable]
    public class InstallUtilSupport : SnapInInstaller {

        /// <summary>
        /// The class adds no behaviour of its own, so all install work comes from the
        /// SnapInInstaller base.
        /// </summary>
        public InstallUtilSupport() {          
        }
    }
}
