using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class InstallerCustomActionsTests
{
    readonly string targetDir = Host.NewFolder();
    readonly string outlook = Host.NewFolder();
    readonly string registry;

    public InstallerCustomActionsTests()
    {
        // The registry file lives in the target folder, so each test has its own.
        registry = targetDir + "registry.reg";
        // The manifest root starts empty, so later checks can expect exactly one added element, or
        // none after uninstall.
        File.WriteAllText(outlook + "Outlook.exe.manifest", "<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\" />");
        Registry(InstallRoot("WOW6432Node\\", outlook));
    }

    static string InstallRoot(string view, string path)
    {
        // For example, view "WOW6432Node\\" and path "/tmp/a/" give a key under
        // Software\WOW6432Node\Microsoft\Office\14.0\Outlook\InstallRoot with "Path"="/tmp/a/".
        return "[HKEY_LOCAL_MACHINE\\Software\\" + view + "Microsoft\\Office\\14.0\\Outlook\\InstallRoot\\]\n\"Path\"=\"" + path + "\"\n";
    }

    void Registry(string keys)
    {
        // Each call replaces the whole file, so keys written earlier, such as the constructor's,
        // are dropped.
        File.WriteAllText(registry, "Windows Registry Editor Version 5.00\n\n" + keys);
    }

    void Run(params string[] args)
    {
        // /targetDir is appended after the test's own parameters, and the host adds the assembly
        // path last.
        Host.Run(registry, "InstallerCustomActions.dll", args.Concat(new[] { "/targetDir=" + targetDir }).ToArray());
    }

    XElement Config()
    {
        return XDocument.Load(targetDir + "MachineConfig.xml").Root;
    }

    static bool HasCommonControls(string folder)
    {
        return File.ReadAllText(folder + "Outlook.exe.manifest").Contains("Microsoft.Windows.Common-Controls");
    }

    [Fact]
    public void InstallWritesMachineConfigFromParameters()
    {
        // The URLs carry "/_layouts/15/start.aspx#" and, for the license, a trailing
        // "/Default.ASPX".
        Run("/LicenseLocation=https://sp.example.com/_layouts/15/start.aspx#/sites/licence/Default.ASPX", "/HideLicenseLocation=true",
            "/SettingsUrl=https://sp.example.com/_layouts/15/start.aspx#/sites/settings", "/InstallEdition=Enterprise",
            "/ProductVersion=7.1", "/OutlookVersion=2013", "/ForceClientOnly=True");

        XElement config = Config();
        Assert.Equal("https://sp.example.com/sites/licence", (string)config.Element("LicenseLocation"));
        Assert.Equal("https://sp.example.com/sites/settings", (string)config.Element("SettingsUrl"));
        Assert.Equal("Enterprise", (string)config.Element("OnePlaceMailEditionSelectedThroughInstaller"));
        Assert.Equal("7.1", (string)config.Element("ProductVersion"));
        Assert.Equal("2013", (string)config.Element("OutlookVersion"));
        Assert.True((bool)config.Element("HideLicenseLocation"));
        Assert.True((bool)config.Element("ForceClientOnly"));
    }

    [Fact]
    public void InstallParameterRules()
    {
        // These are edge values: an empty string, "yes", "1", and an upper-case edition name.
        Run("/LicenseLocation=", "/HideLicenseLocation=yes", "/InstallEdition=ENTERPRISE", "/ForceClientOnly=1");

        XElement config = Config();
        // An empty license location leaves the property null, and XmlSerializer writes no element
        // for a null string.
        Assert.Null(config.Element("LicenseLocation"));
        // The edition name is matched regardless of case.
        Assert.Equal("Enterprise", (string)config.Element("OnePlaceMailEditionSelectedThroughInstaller"));
        // Only "true" in any case counts as true, so "yes" and "1" give false.
        Assert.False((bool)config.Element("HideLicenseLocation"));
        Assert.False((bool)config.Element("ForceClientOnly"));

        // With no edition parameter, the edition falls back to Standard.
        Run();
        Assert.Equal("Standard", (string)Config().Element("OnePlaceMailEditionSelectedThroughInstaller"));
    }

    [Fact]
    public void InstallBacksUpAndAddsCommonControlsToManifest()
    {
        // The manifest's content before install is kept to compare with the backup.
        string original = File.ReadAllText(outlook + "Outlook.exe.manifest");

        Run("/OutlookVersion=2010");

        Assert.Equal(original, File.ReadAllText(outlook + "OnePlaceMail_BackUp_Outlook.exe.manifest"));
        // The root was empty, so the added dependency is its only element, and it follows the
        // marker comment.
        XElement dependency = XDocument.Load(outlook + "Outlook.exe.manifest").Root.Elements().Single();
        Assert.Equal("Added by OnePlaceMail for support of msg preview in Outlook", ((XComment)dependency.PreviousNode).Value);
        // The last descendant is the assemblyIdentity inside dependentAssembly.
        XElement identity = dependency.Descendants().Last();
        Assert.Equal("Microsoft.Windows.Common-Controls", (string)identity.Attribute("name"));
        Assert.Equal("6.0.0.0", (string)identity.Attribute("version"));
    }

    [Fact]
    public void UninstallRemovesBackupAndCommonControls()
    {
        Run("/OutlookVersion=2010");

        Run("/u", "/OutlookVersion=2010");

        Assert.False(File.Exists(outlook + "OnePlaceMail_BackUp_Outlook.exe.manifest"));
        XElement root = XDocument.Load(outlook + "Outlook.exe.manifest").Root;
        // Uninstall removes both the dependency and its comment, leaving the root as bare as
        // before install.
        Assert.Empty(root.Nodes());
    }

    [Fact]
    public void UninstallKeepsCommonControlsThatTheManifestHadBeforeInstall()
    {
        // This manifest already declares Common-Controls before install.
        File.WriteAllText(outlook + "Outlook.exe.manifest", "<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\"><dependency><dependentAssembly>"
            + "<assemblyIdentity name=\"Microsoft.Windows.Common-Controls\" version=\"6.0.0.0\" /></dependentAssembly></dependency></assembly>");

        Run("/OutlookVersion=2010");
        Run("/u", "/OutlookVersion=2010");

        // Uninstall must not remove a dependency that install did not add.
        Assert.True(HasCommonControls(outlook));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InstallRootIsRead32BitViewFirstThen64Bit(bool in32BitView)
    {
        string other = Host.NewFolder();
        File.Copy(outlook + "Outlook.exe.manifest", other + "Outlook.exe.manifest");
        // When in32BitView is true, the 64-bit view key points at the other folder and the
        // WOW6432Node key at the Outlook folder. When it is false, only the 64-bit view key
        // exists, and it points at the Outlook folder. Either way only the Outlook folder may
        // change.
        Registry(InstallRoot("", in32BitView ? other : outlook) + (in32BitView ? InstallRoot("WOW6432Node\\", outlook) : ""));

        Run("/OutlookVersion=2010");

        Assert.True(HasCommonControls(outlook));
        Assert.False(HasCommonControls(other));
    }

    [Theory]
    [InlineData("/ModifyOutlookManifest=FALSE", "2010", false)]
    [InlineData("/ModifyOutlookManifest=true", "2013", false)]
    [InlineData("/ModifyOutlookManifest=true", "2007", true)]
    public void InstallLeavesManifestAlone(string modify, string version, bool backedUp)
    {
        // Keys for both 12.0 and 14.0 point at the same folder.
        Registry(InstallRoot("WOW6432Node\\", outlook).Replace("14.0", "12.0") + InstallRoot("WOW6432Node\\", outlook));
        // The last case pre-creates a backup file, even though it is empty.
        if (backedUp)
        {
            File.WriteAllText(outlook + "OnePlaceMail_BackUp_Outlook.exe.manifest", "");
        }

        Run(modify, "/OutlookVersion=" + version);

        // In all three cases, install leaves the manifest without Common-Controls: the option is
        // false, the version is 2013, or a backup already exists.
        Assert.False(HasCommonControls(outlook));
    }
}
