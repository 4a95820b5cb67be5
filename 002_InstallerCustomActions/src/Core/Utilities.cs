using System.Xml;

namespace Fenleria.OnePlaceMail.API.Core
{
    public static class Utilities
    {
        // Sets the attribute, adding it when the element has none of that name
        public static void SetXmlNodeAttributeValue(XmlNode node, string name, string value)
        {
            ((XmlElement)node).SetAttribute(name, value);
        }

        public static string GetXmlNodeAttributeValue(XmlNode node, string name, string defaultValue)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? defaultValue : attribute.Value;
        }
    }
}
