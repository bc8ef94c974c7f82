using System.Xml;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Reads child elements of an XML node.
    /// </summary>
    public static class XmlTool
    {
        /// <summary>
        /// The first child element of that name, or null.
        /// </summary>
        public static XmlNode GetXmlNode(this XmlNode parent, string name)
        {
            return parent == null ? null : parent.SelectSingleNode(name);
        }

        /// <summary>
        /// The text of the first child element of that name, or an empty string.
        /// </summary>
        public static string ReadXmlNode(XmlNode node, string name)
        {
            XmlNode child = GetXmlNode(node, name);
            return child == null ? string.Empty : child.InnerText;
        }
    }
}
