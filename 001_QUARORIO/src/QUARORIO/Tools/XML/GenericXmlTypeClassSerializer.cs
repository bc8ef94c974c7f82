using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Writes an object as XML by its run-time type; the root element is named after the type.
    /// </summary>
    public static class GenericXmlTypeClassSerializer
    {
        /// <summary>
        /// The whole XML document, with its declaration.
        /// </summary>
        public static string SaveXmlToString(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The root element alone, without the declaration and the schema namespaces.
        /// </summary>
        public static string SaveXmlToStringWithoutBody(object obj)
        {
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);
            using (StringWriter writer = new StringWriter())
            using (XmlWriter xml = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(obj.GetType()).Serialize(xml, obj, noNamespaces);
                xml.Flush();
                return writer.ToString();
            }
        }
    }
}
