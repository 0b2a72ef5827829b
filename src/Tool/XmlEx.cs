/*
 * Reads an attribute's value, and gives an empty string instead of null when the element lacks it.
 */
using System.Xml.Linq;

namespace InstallationAssistant.Tool
{
    public static class XmlEx
    {
        public static string GetAttributeSafe(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? "" : attribute.Value;
        }
    }
}
