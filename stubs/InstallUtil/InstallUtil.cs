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
        // Mono's InstallContext keeps the leading "/" in its keys and turns "yes" and "1" into
        // "true"; .NET's drops the "/" and keeps each value as given, so the parameters are set here.
        InstallContext context = new InstallContext();
        foreach (string argument in args.Take(args.Length - 1).Where(a => a != "/u"))
        {
            string[] pair = argument.TrimStart('/').Split(new[] { '=' }, 2);
            context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
        }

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
                installer.Context = context;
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
