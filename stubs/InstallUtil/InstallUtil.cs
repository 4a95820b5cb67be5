// Stand-in for the .NET Framework's InstallUtil.exe, the installer host that setup runs: it creates
// each [RunInstaller(true)] class of an assembly, sets its Context from the /name=value parameters
// and calls Install, or Uninstall with /u. Mono's own installutil passes no parameters.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

public static class InstallUtil
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: InstallUtil.exe [/u] [/name=value ...] <assembly path>");
            return 1;
        }

        bool uninstall = args.Contains("/u");
        // Mono's InstallContext keeps the leading "/" in its keys, where .NET's drops it.
        string[] parameters = args.Take(args.Length - 1).Where(a => a != "/u")
            .Select(a => a.StartsWith("/") ? a.Substring(1) : a).ToArray();
        try
        {
            foreach (Type type in Assembly.LoadFrom(args[args.Length - 1]).GetTypes())
            {
                RunInstallerAttribute run = type.GetCustomAttribute<RunInstallerAttribute>();
                if (!typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                {
                    continue;
                }

                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext(null, parameters);
                if (uninstall)
                {
                    installer.Uninstall(new Hashtable());
                }
                else
                {
                    installer.Install(new Hashtable());
                }
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            return 2;
        }

        return 0;
    }
}
