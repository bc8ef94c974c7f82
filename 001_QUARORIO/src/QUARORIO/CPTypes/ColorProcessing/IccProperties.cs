using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The ICC input and output profiles of a standard detail, read from its ICC XML.
    /// </summary>
    public class IccProperties : IProfileBase
    {
        public bool InUse { get; private set; }

        public string InputProfile { get; private set; }

        public string OutputProfile { get; private set; }

        public void SetXml(string xml)
        {
            XElement icc = string.IsNullOrEmpty(xml) ? new XElement("ICC") : XElement.Parse(xml);
            InUse = (bool?)icc.Element("InUse") ?? false;
            InputProfile = (string)icc.Element("InputProfile");
            OutputProfile = (string)icc.Element("OutputProfile");
        }
    }
}
