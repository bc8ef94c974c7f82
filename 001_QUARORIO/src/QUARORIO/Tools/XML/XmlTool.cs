using System.Xml;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Reads child elements of an XML node.
    /// </summary>
    public static class XmlTool
    {
        /// <summary>
        /// The first child element of that name, or null. A name of the form "Job|Label" walks
        /// down one child element per part.
        /// </summary>
        public static XmlNode GetXmlNode(this XmlNode parent, string name)
        {
            foreach (string part in name.Split('|'))
            {
                parent = parent == null ? null : parent.SelectSingleNode(part);
            }
            return parent;
        }

        /// <summary>
        /// The text of the first child element of that name, or an empty string.
        /// </summary>
        public static string ReadXmlNode(this XmlNode node, string name)
        {
            XmlNode child = GetXmlNode(node, name);
            return child == null ? string.Empty : child.InnerText;
        }
    }
}
