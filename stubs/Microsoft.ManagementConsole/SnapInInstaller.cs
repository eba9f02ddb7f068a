// Stand-in for MMC 3.0's managed library: the installer that registers snap-ins with MMC (see
// SnapIn.cs). Install registers each SnapIn class of the installer's assembly that carries
// SnapInSettings under HKLM\SOFTWARE\Microsoft\MMC\SnapIns\FX:{guid}; Uninstall removes that key.
using System;
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace Microsoft.ManagementConsole
{
    public class SnapInInstaller : Installer
    {
        private const string SnapInsKey = @"SOFTWARE\Microsoft\MMC\SnapIns\FX:";

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                SnapInSettingsAttribute settings = Settings(type);
                if (settings == null) continue;
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SnapInsKey + settings.Guid))
                {
                    key.SetValue("NameString", settings.DisplayName ?? type.Name);
                    key.SetValue("Description", settings.Description ?? "");
                    key.SetValue("Vendor", settings.Vendor ?? "");
                    key.SetValue("Type", type.AssemblyQualifiedName);
                    key.SetValue("ApplicationBase", type.Assembly.Location);
                }
                Console.WriteLine("Registered snap-in \"" + settings.DisplayName + "\" (" + type.FullName + ") under HKEY_LOCAL_MACHINE\\" + SnapInsKey + settings.Guid);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                SnapInSettingsAttribute settings = Settings(type);
                if (settings == null) continue;
                // With false as the second argument, DeleteSubKeyTree does not throw when the key
                // is already gone, so Uninstall also passes after no install or after a second
                // uninstall.
                Registry.LocalMachine.DeleteSubKeyTree(SnapInsKey + settings.Guid, false);
                Console.WriteLine("Removed snap-in \"" + settings.DisplayName + "\" from HKEY_LOCAL_MACHINE\\" + SnapInsKey + settings.Guid);
            }
        }

        private static SnapInSettingsAttribute Settings(Type type)
        {
            if (!type.IsSubclassOf(typeof(SnapIn))) return null;
            return (SnapInSettingsAttribute)Attribute.GetCustomAttribute(type, typeof(SnapInSettingsAttribute));
        }
    }
}
