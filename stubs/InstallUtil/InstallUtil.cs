// Stand-in for the .NET Framework's InstallUtil.exe, run by stubs/cmd for the installer: loads the
// assembly named in its arguments and runs each public Installer class that carries
// [RunInstaller(true)]: Install then Commit, or Uninstall where /uninstall is given. It prints each
// phase and the result; the exit code is 0 on success.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

static class InstallUtil
{
    static int Main(string[] args)
    {
        bool uninstall = args.Any(a => a == "/uninstall" || a == "/u");
        string path = Path.GetFullPath(args.First(a => a != "/uninstall" && a != "/u").Replace('\\', Path.DirectorySeparatorChar));
        string job = uninstall ? "Uninstall" : "Install";
        Console.WriteLine("InstallUtil stand-in: " + job + " " + path);
        try
        {
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (type.IsAbstract || !type.IsSubclassOf(typeof(Installer)) || run == null || !run.RunInstaller) continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext(null, args);
                Hashtable state = new Hashtable();
                if (uninstall)
                {
                    installer.Uninstall(state);
                    Console.WriteLine(type.FullName + ": Uninstall done");
                }
                else
                {
                    installer.Install(state);
                    Console.WriteLine(type.FullName + ": Install done");
                    installer.Commit(state);
                    Console.WriteLine(type.FullName + ": Commit done");
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(job + " failed: " + e.GetBaseException().Message);
            return 1;
        }
        Console.WriteLine(job + " finished");
        return 0;
    }
}
