namespace RegisterFolderHomePageInstaller
{
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    /// <summary>
    /// The installer.
    /// </summary>
    [RunInstaller(true)]
    public class AddInInstaller : Installer
    {
        /// <summary>
        /// The installation path.
        /// </summary>
        private string installPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddInInstaller"/> class.
        /// </summary>
        public AddInInstaller()
        {
        }

        /// <summary>
        /// Install override.
        /// </summary>
        /// <param name="stateSaver">The state saver object.</param>
        public override void Install(IDictionary stateSaver)
        {
            string path = this.Context.Parameters["targetDir"];

            // The base installers run first; registration follows only if they complete without
            // throwing.
            base.Install(stateSaver);
            // /codebase records the DLL's file location in the registry, so the add-in loads from
            // the install folder rather than the global assembly cache.
            RegAsm("/codebase", path);
        }

        /// <summary>
        /// Uninstall override.
        /// </summary>
        /// <param name="savedState">The state object.</param>
        public override void Uninstall(IDictionary savedState)
        {
            string path = this.Context.Parameters["targetDir"];

            // Unregistration runs before base.Uninstall so the library is still on disk when
            // regasm reads it.
            RegAsm("/u", path);

            base.Uninstall(savedState);
        }
        
        /// <summary>
        /// Registers or unregisters the assembly.
        /// </summary>
        /// <param name="parameters">
        /// Parameters to be sent to RegAsm.exe
        /// </param>
        /// <param name="installPath">
        /// The installation path.
        /// </param>
        private static void RegAsm(string parameters, string installPath)
        {
            // Get the runtime installation path
            string path = Path.GetFullPath(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), @"..\.."));

            // Possible locations of Regasm.exe
            string[] possibleRegasmLocations = new string[]
            {
                path + Path.Combine(@"\Framework", RuntimeEnvironment.GetSystemVersion(), "regasm.exe"),
                path + Path.Combine(@"\Framework64", RuntimeEnvironment.GetSystemVersion(), "regasm.exe")
            };

            // the path to addin dll
            string addInDLLPath = installPath + "FileToWSSOutlookAddIn.dll";

            // Each framework folder where regasm.exe exists gets its own run, so both the 32-bit
            // and 64-bit registry views are written to or cleared, and a missing tool is skipped
            // silently.
            foreach (string regasmPath in possibleRegasmLocations)
            {
                // Check if the file exists
                if (File.Exists(regasmPath))
                {
                    // Register the assembly
                    Process p = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.CreateNoWindow = true;
                    // The DLL path is quoted so spaces in the install folder survive. installPath
                    // is joined by plain concatenation, so targetDir must end with a separator.
                    startInfo.Arguments = string.Format("\"{0}\" {1}", addInDLLPath, parameters);
                    startInfo.UseShellExecute = false;
                    startInfo.FileName = regasmPath;
                    startInfo.ErrorDialog = false;
                    p.StartInfo = startInfo;
                    using (p)
                    {
                        p.Start();
                        // Waiting keeps each regasm run finished before the next starts and before
                        // setup continues. A failed registration stops installation; a failed
                        // unregistration does not stop uninstall, so a removed library can't block it.
                        p.WaitForExit();
                        if (p.ExitCode != 0 && parameters != "/u")
                        {
                            throw new InstallException(string.Format("{0} {1} failed with exit code {2}", regasmPath, startInfo.Arguments, p.ExitCode));
                        }
                    }
                }
            }
        }
    }
}
