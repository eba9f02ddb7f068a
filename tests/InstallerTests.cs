/*
 * Drives the installer form as a user would: picks a mode with the radio buttons, clicks the
 * buttons, and checks which controls show, the window title, the log box, the written DLL and the
 * MMC registry key. Each test gets a new form, shown in the constructor and disposed afterwards,
 * because xUnit makes a new class instance per test. Install and uninstall clicks run inside
 * Dialogs.Answer, and what it returns must be empty.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installer;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>The installer's jobs, through its form as a user drives it.</summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The registry key that the stub SnapInInstaller writes for the snap-in's GUID; the
        /// install test reads it and the uninstall test expects it gone.
        /// </summary>
        private const string SnapInKey = @"SOFTWARE\Microsoft\MMC\SnapIns\FX:{BAD6FC5B-4941-4336-AE04-6AECBE2D91D8}";
        private static readonly string Dll = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\NTFSPermissionsExplorer.dll";
        private readonly NTFSPermissionsExplorer form = new NTFSPermissionsExplorer();

        public InstallerTests() { form.Show(); }

        public void Dispose() { form.Dispose(); }

        /// <summary>
        /// The Controls indexer finds only direct children of the form, so a control moved into a
        /// panel would come back null here.
        /// </summary>
        private Control Get(string name) { return form.Controls[name]; }

        private void Choose(string mode)
        {
            RadioButton radio = (RadioButton)Get(mode);
            radio.Checked = true;
            // OnMouseClick is protected, so reflection calls it to raise MouseClick as a real
            // click would. Handlers tied to that event then run as well as those tied to Checked.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(radio, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void StartOffersBothModesWithTheActionsHidden()
        {
            Assert.True(form.Visible);
            Assert.Equal("Please select operation", Get("label1").Text);
            Assert.True(Get("installMode").Visible && Get("uninstallMode").Visible);
            // Every action control stays hidden until a mode is chosen.
            foreach (string hidden in new[] { "text", "installButton", "uninstallButton", "close" })
                Assert.False(Get(hidden).Visible, hidden);
        }

        [Fact]
        public void ChoosingAModeShowsOnlyItsControls()
        {
            Choose("installMode");
            Assert.Equal("NTFS Permissions Explorer - Install Mode", form.Text);
            Assert.True(Get("text").Visible && Get("installButton").Visible);
            Assert.False(Get("uninstallButton").Visible);

            Choose("uninstallMode");
            Assert.Equal("NTFS Permissions Explorer - Uninstall Mode", form.Text);
            Assert.True(Get("uninstallButton").Visible);
            // Switching modes hides the other mode's controls again.
            Assert.False(Get("text").Visible || Get("installButton").Visible);
        }

        [Fact]
        public void InstallWritesTheDllAndRegistersTheSnapIn()
        {
            Choose("installMode");
            // PerformClick fires only on a visible, enabled button, so choosing the mode first is
            // needed.
            Assert.Empty(Dialogs.Answer(((Button)Get("installButton")).PerformClick));

            using (Stream embedded = typeof(NTFSPermissionsExplorer).Assembly.GetManifestResourceStream("Installer.NTFSPermissionsExplorer.dll"))
            using (MemoryStream bytes = new MemoryStream())
            {
                embedded.CopyTo(bytes);
                // The written file must equal the embedded resource byte for byte.
                Assert.Equal(bytes.ToArray(), File.ReadAllBytes(Dll));
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SnapInKey))
            {
                Assert.Equal("NTFS Permissions Explorer", key.GetValue("NameString"));
                // The stub installer writes the location of the assembly it was loaded from, so
                // this shows the snap-in was registered from the written DLL.
                Assert.Equal("/NTFSPermissionsExplorer.dll", key.GetValue("ApplicationBase"));
            }
            Assert.Contains("Registered snap-in \"NTFS Permissions Explorer\"", Get("output").Text);
            Assert.Contains("Install finished", Get("output").Text);
            Assert.True(Get("close").Visible);
        }

        [Fact]
        public void UninstallUnregistersTheSnapInAndRemovesTheDll()
        {
            Instr install = new Instr(form);
            // The install is set up directly, without the form, so the uninstall starts from an
            // installed state.
            Assert.True(install.WriteFile() && install.registerDll());
            Choose("uninstallMode");
            Assert.Empty(Dialogs.Answer(((Button)Get("uninstallButton")).PerformClick));

            Assert.False(File.Exists(Dll));
            Assert.Null(Registry.LocalMachine.OpenSubKey(SnapInKey));
            Assert.Contains("Removed snap-in \"NTFS Permissions Explorer\"", Get("output").Text);
            // The log must hold only the uninstall's lines, nothing from the install done during
            // setup.
            Assert.DoesNotContain("Registered", Get("output").Text);
            Assert.Contains("Uninstall finished", Get("output").Text);
            Assert.True(Get("close").Visible);
        }

        [Fact]
        public void TheLogFollowsItsNewestLineAndCloseClosesTheForm()
        {
            RichTextBox output = (RichTextBox)Get("output");
            for (int i = 0; i < 100; i++) form.writeText("line " + i + "\n");
            // After writeText, the caret sits at the end of the text, which keeps the box scrolled
            // to the newest line.
            Assert.Equal(output.TextLength, output.SelectionStart);

            // Close stays hidden until a job finishes, and PerformClick does nothing on a hidden
            // button, so the test shows it first.
            Get("close").Visible = true;
            ((Button)Get("close")).PerformClick();
            Assert.True(form.IsDisposed);
        }
    }
}
