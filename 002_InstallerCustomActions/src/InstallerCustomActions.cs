/*
 * Runs as an installer custom action that writes machine settings and, for Outlook 2007 or 2010,
 * edits the Outlook manifest. Install reads the installer's Context.Parameters into a
 * CoreAPI.OPMMachineConfig, saves it as MachineConfig.xml under targetDir, then backs up
 * Outlook.exe.manifest and adds a Common-Controls dependency to it. Uninstall undoes the manifest
 * part: if the backup file is present it deletes it and strips the dependency that sits under the
 * marker comment Install wrote. Both paths find the Outlook folder through GetRegistryKeyValue,
 * which uses OPMRegistryOperations to read the InstallRoot Path value from the 32-bit registry
 * view first and the 64-bit view next. Uninstall relies on two things Install leaves behind: the
 * backup file and that marker comment.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using CoreAPI = Fenleria.OnePlaceMail.API.Core;

namespace InstallerCustomActions
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and call its Install and Uninstall
    /// overrides.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerCustomActions : System.Configuration.Install.Installer
    {
        public InstallerCustomActions()
        {
        }

        /// <summary>
        /// Each optional parameter changes the config only when its key is present and its value is
        /// non-empty. The config is saved before the manifest step, and every error in that step is
        /// caught and logged. So a manifest problem neither stops MachineConfig.xml from being
        /// written nor stops base.Install from running.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            CoreAPI.OPMMachineConfig opmMachineConfig = new CoreAPI.OPMMachineConfig();
            string licenseLocation = null;
            string settingsLocation = null;
            string outlookVersion = string.Empty;
            // Defaults to true, so the manifest is edited unless the ModifyOutlookManifest
            // parameter reads "false" in any letter case.
            bool modifyOutlookManifest = true;
            int position;

            //Determine OPM Machine Configuration
            //License Server URL
            if (Context.Parameters.ContainsKey("LicenseLocation"))
            {
                licenseLocation = Context.Parameters["LicenseLocation"];
                if (licenseLocation != string.Empty)
                {
                    // Example: "x/_layouts/15/start.aspx#/sites/lic/page.aspx" becomes
                    // "x/sites/lic/page.aspx" here, and the .aspx step below then trims it to
                    // "x/sites/lic".
                    licenseLocation = RemoveMDSUrlFormatting(licenseLocation);

                    // A value ending in .aspx, checked case-insensitively, is cut back to its
                    // folder by dropping everything from the last slash. If there is no slash the
                    // value is kept whole.
                    if (licenseLocation.ToLower().EndsWith(".aspx") == true)
                    {
                        position = licenseLocation.LastIndexOf("/");
                        if (position != -1)
                        {
                            licenseLocation = licenseLocation.Substring(0, position);
                        }
                    }

                    opmMachineConfig.LicenseLocation = licenseLocation;
                }
            }

            // Hide License Server URL
            if (Context.Parameters.ContainsKey("HideLicenseLocation"))
            {
                string hideLicenseLocation = string.Empty;
                // Once the key is present the flag is first set to false. Only an explicit "true",
                // in any case, turns it on, so an empty or other value leaves it false.
                opmMachineConfig.HideLicenseLocation = false;
                hideLicenseLocation = Context.Parameters["HideLicenseLocation"];

                if (hideLicenseLocation != string.Empty && hideLicenseLocation.ToLower() == "true")
                {
                    opmMachineConfig.HideLicenseLocation = true;
                }
            }

            //Modify Outlook addin manifest
            if (Context.Parameters.ContainsKey("ModifyOutlookManifest"))
            {
                string modifyOutlookManifestValue = Context.Parameters["ModifyOutlookManifest"];
                if (modifyOutlookManifestValue != string.Empty && modifyOutlookManifestValue.ToLower() == "false")
                {
                    modifyOutlookManifest = false;
                }
            }

            //Settings Url
            if (Context.Parameters.ContainsKey("SettingsUrl"))
            {
                settingsLocation = Context.Parameters["SettingsUrl"];
                if (settingsLocation != string.Empty)
                {
                    settingsLocation = RemoveMDSUrlFormatting(settingsLocation);
                    // The settings URL gets the same start.aspx# stripping as the license URL but
                    // no .aspx trimming, so a page address is kept as given.
                    opmMachineConfig.SettingsUrl = settingsLocation;
                }
            }

            // Set Default Edition Selected through the Installer
            opmMachineConfig.OnePlaceMailEditionSelectedThroughInstaller = CoreAPI.OPMLicenseType.Standard;

            // The edition stays Standard unless the lower-cased parameter equals "enterprise". Any
            // other value keeps Standard.
            if (Context.Parameters.ContainsKey("InstallEdition"))
            {
                string installEdition = Context.Parameters["InstallEdition"].ToLower();
                if (!string.IsNullOrEmpty(installEdition))
                {
                    if(installEdition.ToLower() == "enterprise")
                    {
                        opmMachineConfig.OnePlaceMailEditionSelectedThroughInstaller = CoreAPI.OPMLicenseType.Enterprise;
                    }
                }
            }

            //OnePlaceMail product Version installed
            if (Context.Parameters.ContainsKey("ProductVersion"))
            {
                string productVersion = Context.Parameters["ProductVersion"];
                if (!string.IsNullOrEmpty(productVersion))
                {
                    opmMachineConfig.ProductVersion = productVersion;
                }
            }

            //OUtlook Version Installed
            if (Context.Parameters.ContainsKey("OutlookVersion"))
            {
                // The version is also kept in a local because the manifest step below keys off it,
                // and only the exact strings "2010" and "2007" trigger that step.
                outlookVersion = Context.Parameters["OutlookVersion"];
                if (outlookVersion != string.Empty)
                {
                    opmMachineConfig.OutlookVersion = outlookVersion;
                }
            }

            //Force Client ONly
            if (Context.Parameters.ContainsKey("ForceClientOnly"))
            {
                string forceClientOnly = string.Empty;
                // Same rule as HideLicenseLocation: a present key resets the flag to false, and
                // only "true" in any case sets it.
                opmMachineConfig.ForceClientOnly = false;
                forceClientOnly = Context.Parameters["ForceClientOnly"];

                if (forceClientOnly != string.Empty && forceClientOnly.ToLower() == "true")
                {
                    opmMachineConfig.ForceClientOnly = true;
                }
            }


            // targetDir comes from the installer context, and the config file is written into that
            // folder.
            string targetDir = Context.Parameters["targetDir"];
            opmMachineConfig.SaveToFile(Path.Combine(targetDir, "MachineConfig.xml"));

            //Modify Oultook manifest specifically for Preview
            if (modifyOutlookManifest == true)
            {
                if (outlookVersion == "2010" || outlookVersion == "2007")
                {
                    try
                    {
                        string officeKeyVersion = string.Empty;
                        // 2010 maps to registry version 14.0 and 2007 to 12.0. The version picks
                        // which InstallRoot key supplies the folder path.
                        if (outlookVersion == "2010")
                        {
                            officeKeyVersion = "14.0";
                        }
                        else
                        {
                            officeKeyVersion = "12.0";
                        }
                        string regKeyName = "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Office\\" + officeKeyVersion + "\\Outlook\\InstallRoot\\";
                        string regKeyValue = GetRegistryKeyValue(regKeyName, "Path");

                        // The Path value is joined by plain concatenation, so it must end with a
                        // backslash for the file name to land inside that folder.
                        string manifestPath = regKeyValue + "Outlook.exe.manifest";

                        if (FileExists(manifestPath) == true)
                        {
                            string manifestPath_backUp = regKeyValue + "OnePlaceMail_BackUp_Outlook.exe.manifest";

                            // If a backup already exists, both the copy and the edit are skipped,
                            // which keeps the first backup. File.Copy without overwrite would
                            // throw if the target were already there.
                            if (FileExists(manifestPath_backUp) == false)
                            {
                                File.Copy(manifestPath, manifestPath_backUp);
                                // Adding Common Controls dependency for Office Preview
                                ModifyOutlookManifestFile(manifestPath, "install");
                            }

                            
                        }
                    }
                    catch (Exception err)
                    {
                        // Failures in the registry lookup, the copy or the XML edit all end up
                        // here and are only logged, so the install carries on.
                        CoreAPI.OPMLog.RecordErrorLogMessage(CoreAPI.OPMLogMessageType.Error, CoreAPI.OPMLogMessageAction.Execute, "Error modifying Outlook manifest", err);
                    }
                }
            }

            base.Install(stateSaver);
        }

        /// <summary>
        /// Wraps File.Exists with logging of entry, argument, result and exit. An exception is
        /// logged and reported as false, so callers treat an unreadable path like a missing one.
        /// </summary>
        public static bool FileExists(string sPathName)
        {
            CoreAPI.OPMLog.RecordLogMessage(CoreAPI.OPMLogMessageType.Information, CoreAPI.OPMLogMessageAction.Function, "FileExists");
            CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "sPathName", sPathName);

            bool fileExists;
            try
            {
                fileExists = File.Exists(sPathName);
            }
            catch (Exception err)
            {
                CoreAPI.OPMLog.RecordErrorLogMessage(CoreAPI.OPMLogMessageType.Error, CoreAPI.OPMLogMessageAction.Execute, "Error checking if file exists", err);
                fileExists = false;
            }
            CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "fileExists", fileExists);
            CoreAPI.OPMLog.RecordLogMessage(CoreAPI.OPMLogMessageType.Information, CoreAPI.OPMLogMessageAction.Exit, "FileExists");
            return fileExists;
        }

        private void ModifyOutlookManifestFile(string manifestPath, string operation)
        {
            //Read Outlook.exe.manifest file
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops Load from fetching external resources, such as a DTD the
            // manifest might reference.
            doc.XmlResolver = null;
            doc.Load(manifestPath);

            // Create an XmlNamespaceManager for resolving namespaces.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The queries use only the asmv1 prefix, so they match dependentAssembly and
            // assemblyIdentity elements in the asm.v1 namespace; elements in no namespace are not
            // found.
            nsmgr.AddNamespace("asmv2", "urn:schemas-microsoft-com:asm.v2");
            nsmgr.AddNamespace("asmv1", "urn:schemas-microsoft-com:asm.v1");

            if (operation == "install")
            {
                //Check if the dependency exists
                string dependencyName = "microsoft.windows.common-controls";
                // XPath 1.0 has no lower-case function, so translate() folds the name attribute to
                // lower case, and "Microsoft.Windows.Common-Controls" then equals the lower-case
                // dependencyName.
                string xPath = "//asmv1:dependentAssembly/asmv1:assemblyIdentity[translate(@name,'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='" + dependencyName + "']";
                XmlNode selectedNode = doc.SelectSingleNode(xPath, nsmgr);

                if (selectedNode == null) //Dependency does not exists
                {
                    //  Add the following dependency
                    XmlNode dependentAssemblyNode = null;

                    XmlElement root = doc.DocumentElement;

                    //Create a new node.
                    XmlComment comment = doc.CreateComment("Added by OnePlaceMail for support of msg preview in Outlook");
                    // The new elements take the root's namespace URI, so the added dependency
                    // shares the manifest's namespace and the asmv1 query can find it later when
                    // the root is in asm.v1.
                    XmlNode elem = doc.CreateElement("dependency", doc.DocumentElement.NamespaceURI);
                    root.AppendChild(elem);
                    // The comment goes directly before the new dependency. Uninstall checks the
                    // dependency's previous sibling for this exact text, so the two must stay
                    // adjacent and the strings must match.
                    root.InsertBefore(comment, elem);

                    dependentAssemblyNode = doc.CreateElement("dependentAssembly", doc.DocumentElement.NamespaceURI);
                    elem.AppendChild(dependentAssemblyNode);
                    // elem now points at dependentAssembly, so the identity below nests inside it.
                    // This gives dependency > dependentAssembly > assemblyIdentity, the shape the
                    // XPath expects.
                    elem = dependentAssemblyNode;

                    dependentAssemblyNode = doc.CreateElement("assemblyIdentity", doc.DocumentElement.NamespaceURI);
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "type", "win32");
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "name", "Microsoft.Windows.Common-Controls");
                    // Uninstall checks for this version value before it removes anything, so
                    // changing it here means changing it there too.
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "version", "6.0.0.0");
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "processorArchitecture", "*");
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "publicKeyToken", "6595b64144ccf1df");
                    CoreAPI.Utilities.SetXmlNodeAttributeValue(dependentAssemblyNode, "language", "*");
                    elem.AppendChild(dependentAssemblyNode);

                    // Saving and returning only in this branch means a manifest that already has
                    // the dependency is left byte-for-byte untouched.
                    doc.Save(manifestPath);
                    return;
                }
            }
            else
            {
                //Check if the dependency exists
                string dependencyName = "microsoft.windows.common-controls";
                string xPath = "//asmv1:dependentAssembly/asmv1:assemblyIdentity[translate(@name,'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='" + dependencyName + "']";
                // All matches are collected because the manifest may hold a dependency it had
                // before install alongside the added one.
                XmlNodeList selectedNodes = doc.SelectNodes(xPath, nsmgr);

                if (selectedNodes.Count > 0)
                {
                    foreach (System.Xml.XmlNode selectedNode in selectedNodes)
                    {
                        string nodeVersion = CoreAPI.Utilities.GetXmlNodeAttributeValue(selectedNode, "version", "");
                        // Only the dependency that install added, right after its marker comment,
                        // is removed; one that the manifest held before install stays.
                        XmlNode marker = selectedNode.ParentNode.ParentNode.PreviousSibling;
                        if (nodeVersion == "6.0.0.0" && marker is XmlComment && marker.Value == "Added by OnePlaceMail for support of msg preview in Outlook")
                        {
                            // The dependency element two levels above assemblyIdentity is removed
                            // from the root. RemoveChild needs it to be a direct child of the
                            // root, which holds for what install appended.
                            XmlNode dependencyNode = selectedNode.ParentNode.ParentNode;
                            dependencyNode.RemoveAll();
                            doc.DocumentElement.RemoveChild(dependencyNode);

                            // After that, root-level comments carrying the marker text are
                            // removed.
                            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                            {
                                if (node.NodeType == XmlNodeType.Comment)
                                {
                                    XmlComment comment = (XmlComment)node;
                                    if (comment.Value == "Added by OnePlaceMail for support of msg preview in Outlook")
                                    {
                                        // This node has a comment in it.
                                        doc.DocumentElement.RemoveChild(node);
                                    }
                                }
                            }

                            doc.Save(manifestPath);
                            // The loop stops after the first removal, so at most one added
                            // dependency is taken out per call.
                            break;
                        }
                    }
                }
            }
        }

        // the second parameter of RegFind is the value name in the regKeyName
        public static string GetRegistryKeyValue(string regKeyName, string regKeyValueName)
        {
            // Tries the 32-bit registry view first and, if that gives null or empty, the 64-bit
            // view. Every failure is logged and swallowed, so the caller gets the value, an empty
            // string or null, but never an exception.
            string regKeyValue = string.Empty;

            try
            {
                // Asserts code-access read permission for the key path before the native registry
                // reads run.
                RegistryPermission regpermOld = new RegistryPermission(RegistryPermissionAccess.Read, regKeyName);
                regpermOld.Assert();

                try
                {
                    OPMRegistryOperations oRegOper = new OPMRegistryOperations();
                    regKeyValue = oRegOper.RegFind(regKeyName, regKeyValueName, 32);
                }
                catch (Exception err)
                {
                    CoreAPI.OPMLog.RecordErrorLogMessage(CoreAPI.OPMLogMessageType.Information, CoreAPI.OPMLogMessageAction.Execute, "Registry key not found", err);
                    CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyName", regKeyName);
                    CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyValueName", regKeyValueName);
                }

                if (string.IsNullOrEmpty(regKeyValue))
                {
                    try
                    {
                        OPMRegistryOperations oRegOper = new OPMRegistryOperations();
                        regKeyValue = oRegOper.RegFind(regKeyName, regKeyValueName, 64);
                    }
                    catch (Exception err)
                    {
                        CoreAPI.OPMLog.RecordErrorLogMessage(CoreAPI.OPMLogMessageType.Information, CoreAPI.OPMLogMessageAction.Execute, "Registry key not found", err);
                        CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyName", regKeyName);
                        CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyValueName", regKeyValueName);
                    }
                }

                regpermOld = null;
            }
            catch (Exception err)
            {
                CoreAPI.OPMLog.RecordErrorLogMessage(CoreAPI.OPMLogMessageType.Information, CoreAPI.OPMLogMessageAction.Execute, "Error reading registry key", err);
                CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyName", regKeyName);
                CoreAPI.OPMLog.RecordVariableLogMessage(CoreAPI.OPMLogMessageType.Information, "regKeyValueName", regKeyValueName);
            }

            return regKeyValue;
        }

        /// <summary>
        /// Removes every occurrence of "/_layouts/15/start.aspx#", so "a/_layouts/15/start.aspx#/b"
        /// becomes "a/b", and a value without it comes back unchanged. A null url throws, since
        /// Replace is called on it.
        /// </summary>
        public static string RemoveMDSUrlFormatting(string url)
        {
            return url.Replace("/_layouts/15/start.aspx#", "");
        }

        /// <summary>
        /// Acts on the manifest only when OutlookVersion is "2010" or "2007", and it resolves the
        /// same folder as Install. Unlike Install, it has no try/catch, so an error while deleting
        /// the backup or editing the manifest propagates before base.Uninstall runs.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            string outlookVersion = string.Empty;

            //OUtlook Version Installed
            if (Context.Parameters.ContainsKey("OutlookVersion"))
            {
                outlookVersion = Context.Parameters["OutlookVersion"];
                if (outlookVersion != string.Empty)
                {
                    //Modify Outlook manifest for Preview during Uninstall. Applicable for Outlook 2007 and 2010 only
                    if (outlookVersion == "2010" || outlookVersion == "2007")
                    {
                        string officeKeyVersion = string.Empty;
                        if (outlookVersion == "2010")
                        {
                            officeKeyVersion = "14.0";
                        }
                        else
                        {
                            officeKeyVersion = "12.0";
                        }
                        string regKeyName = "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Office\\" + officeKeyVersion + "\\Outlook\\InstallRoot\\";
                        string regKeyValue = GetRegistryKeyValue(regKeyName, "Path");
                        string manifestPath_BackUp = regKeyValue + "OnePlaceMail_BackUp_Outlook.exe.manifest";
                        string manifestPath_original = regKeyValue + "Outlook.exe.manifest";
                        // Install backs up the manifest even when it already held the dependency,
                        // so the backup only says install ran; without it the manifest is left alone.
                        if (FileExists(manifestPath_BackUp) == true)
                        {
                            // The backup is deleted, not restored. The manifest is repaired by
                            // removing only the marked dependency, which keeps any other changes
                            // made to it since install.
                            File.Delete(manifestPath_BackUp);
                            //Remove Common Controls dependency from Outlook manifest
                            ModifyOutlookManifestFile(manifestPath_original, "uninstall");
                        }
                    }
                }
            }

            base.Uninstall(savedState);
        }
    }

    /// <summary>
    /// Reads registry keys and values through advapi32, so the caller can pick the 32-bit or 64-bit
    /// view with the WOW64 access flags. A key is given as "HIVE\sub\key", where the first segment
    /// names the hive. hkResult holds the handle of the last key opened.
    /// </summary>
    internal class OPMRegistryOperations
    {
        private UIntPtr hkResult;
        /// <summary>
        /// KEY_READ is added to one WOW64 flag to build the access mask. The bits do not overlap,
        /// so addition acts as OR: 0x20019 + 0x0200 = 0x20219.
        /// </summary>
        int KEY_READ = 0x20019;
        int KEY_WOW64_32KEY = 0x0200;
        int KEY_WOW64_64KEY = 0x0100;
        /// <summary>
        /// These are the predefined hive handles that RegOpenKeyEx accepts as its parent key.
        /// </summary>
        static UIntPtr HKEY_CLASSES_ROOT = new UIntPtr(0x80000000);
        static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001);
        static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002);
        static UIntPtr HKEY_USERS = new UIntPtr(0x80000003);
        static UIntPtr HKEY_PERFORMANCE_DATA = new UIntPtr(0x80000004);
        static UIntPtr HKEY_CURRENT_CONFIG = new UIntPtr(0x80000005);
        static UIntPtr HKEY_DYN_DATA = new UIntPtr(0x80000006);

        /// <summary>
        /// CharSet.Auto picks the Unicode entry point on Windows NT-based systems, so subKey is
        /// marshaled as UTF-16.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(
            UIntPtr hKey,
            string subKey,
            int ulOptions,
            int samDesired,
            out UIntPtr hkResult);

        /// <summary>
        /// Without a CharSet, the default ANSI marshaling applies to this import. lpcbData carries
        /// the buffer size in and the byte count of the data out.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(
            UIntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            System.Text.StringBuilder lpData,
            ref int lpcbData);

        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(UIntPtr hKey);

        /// <summary>
        /// Maps a hive name, matched exactly and case-sensitively, to its handle. Any other name,
        /// including short forms such as "HKLM", falls back to HKEY_LOCAL_MACHINE.
        /// </summary>
        UIntPtr retRegHive(string strHive)
        {
            switch (strHive)
            {
                case "HKEY_CLASSES_ROOT":
                    return HKEY_CLASSES_ROOT;

                case "HKEY_CURRENT_USER":
                    return HKEY_CURRENT_USER;

                case "HKEY_LOCAL_MACHINE":
                    return HKEY_LOCAL_MACHINE;

                case "HKEY_USERS":
                    return HKEY_USERS;

                case "HKEY_PERFORMANCE_DATA":
                    return HKEY_PERFORMANCE_DATA;

                case "HKEY_CURRENT_CONFIG":
                    return HKEY_CURRENT_CONFIG;

                case "HKEY_DYN_DATA":
                    return HKEY_DYN_DATA;

                default:
                    return HKEY_LOCAL_MACHINE;
            }
        }

        /// <summary>
        /// Returns true only when RegOpenKeyEx returns 0 for the key in the chosen view. osBit 32
        /// selects the 32-bit view, and any other number selects the 64-bit view.
        /// </summary>
        public bool RegExist(string strKey, int osBit)
        {
            string[] arrKey;
            string strPath;
            int check, retval;

            // Splitting on backslash puts the hive in the first segment, and removing its length
            // plus one drops the hive and its separator. So "HKEY_LOCAL_MACHINE\Software\x\" gives
            // the path "Software\x\". A key with no backslash makes Remove throw.
            arrKey = strKey.Split(@"\".ToCharArray());
            strPath = strKey.Remove(0, (arrKey[0].Length + 1));

            if (osBit == 32)
            {
                check = KEY_WOW64_32KEY;
            }
            else
            {
                check = KEY_WOW64_64KEY;
            }

            retval = RegOpenKeyEx(retRegHive(arrKey[0]), strPath, 0, KEY_READ + check, out hkResult);
            if (retval == 0)
            {
                //registry entry exists
                return true;
            }
            else
            {
                //cannot find the entry
                return false;
            }
        }

        /// <summary>
        /// Opens the key in the requested view, reads the named value into a 100-character buffer
        /// and closes the key. It returns null when the key cannot be opened. When the key opens
        /// but the value is missing, the buffer stays empty and an empty string comes back, and
        /// GetRegistryKeyValue treats both as not found.
        /// </summary>
        public string RegFind(string strKey, string strValueName, int osBit)
        {
            //For eg: RegFind("HKEY_LOCAL_MACHINE\\Software\\x\\y\\","Locator_FileName")
            //will give the value of the registry entry Locator_FileName - whose path is given

            uint uintType;
            string[] arrKey;
            string strPath;
            StringBuilder strBuilder;
            int check, retval, intLen;

            // Same hive and path split as RegExist, so a key with no backslash throws here as
            // well.
            arrKey = strKey.Split(@"\".ToCharArray());
            strPath = strKey.Remove(0, (arrKey[0].Length + 1));

            // Any osBit other than 32 selects the 64-bit view, which is why GetRegistryKeyValue
            // can pass 64 for its second try.
            if (osBit == 32)
            {
                check = KEY_WOW64_32KEY;
            }
            else
            {
                check = KEY_WOW64_64KEY;
            }

            retval = RegOpenKeyEx(retRegHive(arrKey[0]), strPath, 0, KEY_READ + check, out hkResult);
            if (retval == 0)
            {
                //registry entry exists
                strBuilder = new StringBuilder(100);
                intLen = strBuilder.Capacity;

                RegQueryValueEx(hkResult, strValueName, 0, out uintType, strBuilder, ref intLen);
                // The key is closed before returning, so the handle in hkResult is released once
                // the value is read.
                RegCloseKey(hkResult);
                return strBuilder.ToString();
            }
            else
            {
                //cannot find the entry
                return null;
            }
        }
    }
}
