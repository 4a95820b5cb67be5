/*
 * Starts InstallUtil.exe from the test output folder under mono, with the given parameters and
 * then the assembly path. It returns the combined standard output and error and fails the test on
 * a nonzero exit code. It also makes fresh temporary folders.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the installer host stand-in as setup runs it, in a child process, and returns its output.
static class Host
{
    public static string Run(string registryFile, string assembly, params string[] args)
    {
        string here = System.AppDomain.CurrentDomain.BaseDirectory;
        ProcessStartInfo start = new ProcessStartInfo("mono",
            "\"" + Path.Combine(here, "InstallUtil.exe") + "\" " + string.Join(" ", args) + " \"" + Path.Combine(here, assembly) + "\"");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        // MONO_IOMAP=all makes Mono resolve Windows-style paths, with backslashes and any letter
        // case.
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        if (registryFile != null)
        {
            start.EnvironmentVariables["REGISTRY_FILE"] = registryFile;
        }
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            // The output is the failure message, so a failed run shows what the host printed.
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }

    public static string NewFolder()
    {
        // The trailing slash lets callers append file names directly.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        Directory.CreateDirectory(folder);
        return folder;
    }
}
