using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Installer {
    public partial class NTFSPermissionsExplorer : Form
    {
        /// <summary>
        /// Close stays hidden until an operation has run. The TextChanged hook keeps the log
        /// scrolled to the end.
        /// </summary>
        public NTFSPermissionsExplorer()
        {
            InitializeComponent();
            close.Visible = false;
            output.TextChanged += new System.EventHandler(textChanged);
        }

        private void NTFSPermissionsExplorer_Load(object sender, EventArgs e)
        {
            // Without admin rights neither the copy into the system folder nor registration can
            // succeed, so the form closes.
            if(!IsAnAdministrator()) {
                MessageBox.Show("Please re run the installer with admin priviliages");
                this.Close();
            }

            // The action controls stay hidden until a mode is picked.
            text.Visible = false;
            installButton.Visible = false;
            uninstallButton.Visible = false;

        }

        public bool IsAnAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Both radio buttons share this handler. installMode.Checked decides which action button
        /// shows, so only one operation is offered at a time.
        /// </summary>
        private void uninstall_MouseClick(object sender, MouseEventArgs e)
        {
            if (installMode.Checked)
            {
                this.Text = "NTFS Permissions Explorer - Install Mode";
                text.Visible = true;
                installButton.Visible = true;
                uninstallButton.Visible = false;
            }
            else
            {
                this.Text = "NTFS Permissions Explorer - Uninstall Mode";
                text.Visible = false;
                installButton.Visible = false;
                uninstallButton.Visible = true;
            }
 
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            // Clears the previous run so the log shows only this run's output.
            output.Clear();
            Instr inst = new Instr(this);
            
            if (!inst.WriteFile())
            {
                MessageBox.Show("Error Writing Dll");
                close.Visible = true;
            }
            else if (!inst.registerDll())
            {
                MessageBox.Show("Error Registering Dll");
                close.Visible = false;
            }
            close.Visible = true;
        }

        private void uninstallButton_Click(object sender, EventArgs e)
        {
            output.Clear();
            Uninstl unInst = new Uninstl(this);
            
            if (!unInst.unregisterDll())
            {
                MessageBox.Show("Error UnRegistering Dll");
                close.Visible = true;
            }
            unInst.removeFiles();
            close.Visible = true;
        }

        private delegate void SetTextCallback(string text);

        [STAThread]
        public void writeText(string s)
        {
            // Calls from another thread are marshalled onto the control's thread. Calls already on
            // it append directly.
            if (output.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(writeText);
                output.Invoke(d, new object[] { s });
            }
            else
            {
                output.AppendText(s);
            }

        }

        private void close_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void textChanged(object sender, EventArgs e) {
            // Moving the caret to the end before ScrollToCaret keeps the newest output visible.
            output.SelectionStart = output.Text.Length;
            output.ScrollToCaret();
        }
    }
}
