/*
 * Runs the add-in installer through the host, once to install and once with /u. It checks that the
 * output has a regasm line for the add-in DLL under both the 32-bit and the 64-bit framework
 * folder.
 */
using System.IO;
using Xunit;

public class AddInInstallerTests
{
    [Theory]
    [InlineData("", "/codebase")]
    [InlineData("/u", "/u")]
    public void RegasmRunsInEachFrameworkFolder(string uninstall, string option)
    {
        string targetDir = Host.NewFolder();
        File.WriteAllText(targetDir + "FileToWSSOutlookAddIn.dll", "");

        // A null registry file leaves REGISTRY_FILE unset for the child process.
        string output = Host.Run(null, "RegisterFolderHomePageInstaller.dll", uninstall, "/targetDir=" + targetDir);

        foreach (string framework in new[] { "Framework", "Framework64" })
        {
            // The expected option is /codebase on install and /u on uninstall.
            Assert.Contains("regasm /usr/lib/" + framework + "/v4.0.30319: " + targetDir + "FileToWSSOutlookAddIn.dll " + option, output);
        }
    }
}
