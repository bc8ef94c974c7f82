using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Marks a class whose objects are stored and compared as XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class QUARORIOXmlSerializableAttribute : Attribute
    {
        /// <summary>
        /// The object as XML without declaration or namespaces, so that equal objects give equal
        /// strings; an empty string for null.
        /// </summary>
        public static string GetXML(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value, noNamespaces);
            }

            return text.ToString();
        }
    }
}
