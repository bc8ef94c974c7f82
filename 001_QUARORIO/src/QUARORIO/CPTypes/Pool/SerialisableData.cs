/*
 * Serialises a T with XmlSerializer into a string; the StringWriter is disposed after its text is
 * taken.
 */
using System.IO;
using System.Xml.Serialization;

namespace QUARORIO.CPTypes.Pool
{
    /// <summary>
    /// Writes a data object as XML.
    /// </summary>
    public static class SerialisableData<T>
    {
        public static string GetXml(T data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                // The XML declaration names utf-16, the StringWriter's encoding.
                serializer.Serialize(writer, data);
                return writer.ToString();
            }
        }
    }
}
