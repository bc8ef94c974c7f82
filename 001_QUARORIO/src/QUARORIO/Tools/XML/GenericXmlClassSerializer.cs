using System.IO;
using System.Xml.Serialization;

namespace QUARORIO.Tools.XML
{
    /// <summary>
    /// Reads an object of the class T from XML written by the XML serializer.
    /// </summary>
    public static class GenericXmlClassSerializer<T>
    {
        public static T LoadXmlFromString(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
