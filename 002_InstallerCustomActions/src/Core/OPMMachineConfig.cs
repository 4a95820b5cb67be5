/*
 * Holds the machine-wide settings from setup and writes them to a file as XML with XmlSerializer.
 * Each public property becomes an element of the same name, and enum values are written by name,
 * such as "Enterprise".
 */
using System.IO;
using System.Xml.Serialization;

namespace Fenleria.OnePlaceMail.API.Core
{
    public enum OPMLicenseType
    {
        Standard,
        Enterprise
    }

    // The machine-wide settings that setup gives the add-in, saved as XML
    public class OPMMachineConfig
    {
        public string LicenseLocation { get; set; }
        public bool HideLicenseLocation { get; set; }
        public string SettingsUrl { get; set; }
        public OPMLicenseType OnePlaceMailEditionSelectedThroughInstaller { get; set; }
        public string ProductVersion { get; set; }
        public string OutlookVersion { get; set; }
        public bool ForceClientOnly { get; set; }

        public void SaveToFile(string path)
        {
            // StreamWriter creates the file or overwrites an existing one, and disposing it
            // flushes the XML to disk.
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(OPMMachineConfig)).Serialize(writer, this);
            }
        }
    }
}
