using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The checksums of a standard detail's MX profiles, read from its MX XML
    /// (&lt;CheckSumContone/&gt;, &lt;CheckSumDotProof/&gt;).
    /// </summary>
    public class MxProperties
    {
        public bool InUse { get; private set; }

        public uint CheckSumContone { get; private set; }

        public uint CheckSumDotProof { get; private set; }

        public void SetXml(string xml)
        {
            XElement mx = string.IsNullOrEmpty(xml) ? new XElement("MX") : XElement.Parse(xml);
            InUse = (bool?)mx.Element("InUse") ?? false;
            CheckSumContone = (uint?)mx.Element("CheckSumContone") ?? 0;
            CheckSumDotProof = (uint?)mx.Element("CheckSumDotProof") ?? 0;
        }
    }
}
