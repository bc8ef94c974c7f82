/*
 * Reads a standard detail's MX XML into read-only properties. SetXml parses the text and sets each
 * property from its child element, so every call replaces all six values together, and nothing
 * else can change them.
 */
using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MX profiles of a standard detail and their checksums, read from its MX XML
    /// (&lt;ContoneProfile/&gt;, &lt;DotProofProfile/&gt;, &lt;ICCCharacterizationProfile/&gt;,
    /// &lt;CheckSumContone/&gt;, &lt;CheckSumDotProof/&gt;).
    /// </summary>
    public class MxProperties : IProfileBase
    {
        public bool InUse { get; private set; }

        public string ContoneProfile { get; private set; }

        public string DotProofProfile { get; private set; }

        public string ICCCharacterizationProfile { get; private set; }

        public uint CheckSumContone { get; private set; }

        public uint CheckSumDotProof { get; private set; }

        public void SetXml(string xml)
        {
            // Null or empty text becomes an empty MX element, so every property falls back: InUse
            // is false, profile names are null and checksums are 0.
            XElement mx = string.IsNullOrEmpty(xml) ? new XElement("MX") : XElement.Parse(xml);
            InUse = (bool?)mx.Element("InUse") ?? false;
            ContoneProfile = (string)mx.Element("ContoneProfile");
            DotProofProfile = (string)mx.Element("DotProofProfile");
            ICCCharacterizationProfile = (string)mx.Element("ICCCharacterizationProfile");
            // A missing checksum element gives 0. Text that isn't an unsigned integer makes the
            // cast throw.
            CheckSumContone = (uint?)mx.Element("CheckSumContone") ?? 0;
            CheckSumDotProof = (uint?)mx.Element("CheckSumDotProof") ?? 0;
        }
    }
}
