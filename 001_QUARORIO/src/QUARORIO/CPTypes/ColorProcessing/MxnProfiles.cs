using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MXN profiles of a standard detail, read from its MXN profile XML, which has the form of
    /// the MX XML plus &lt;OutputProfile/&gt;.
    /// </summary>
    public class MxnProfiles
    {
        public bool InUse { get; set; }

        public string ContoneProfile { get; set; }

        public string DotProofProfile { get; private set; }

        public string OutputProfile { get; set; }

        public void SetXml(string xml)
        {
            XElement mxn = string.IsNullOrEmpty(xml) ? new XElement("MXN") : XElement.Parse(xml);
            InUse = (bool?)mxn.Element("InUse") ?? false;
            ContoneProfile = (string)mxn.Element("ContoneProfile");
            DotProofProfile = (string)mxn.Element("DotProofProfile");
            OutputProfile = (string)mxn.Element("OutputProfile");
        }
    }
}
