using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MX profiles of a standard detail, read from its MX XML:
    /// &lt;MX&gt;&lt;InUse/&gt;&lt;ContoneProfile/&gt;&lt;DotProofProfile/&gt;...&lt;/MX&gt;.
    /// </summary>
    public class MxProfiles
    {
        public bool InUse { get; private set; }

        public string ContoneProfile { get; private set; }

        public string DotProofProfile { get; private set; }

        public void SetXml(string xml)
        {
            XElement mx = string.IsNullOrEmpty(xml) ? new XElement("MX") : XElement.Parse(xml);
            InUse = (bool?)mx.Element("InUse") ?? false;
            ContoneProfile = (string)mx.Element("ContoneProfile");
            DotProofProfile = (string)mx.Element("DotProofProfile");
        }
    }
}
