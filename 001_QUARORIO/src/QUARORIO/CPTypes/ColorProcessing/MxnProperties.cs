using System;
using System.Xml.Linq;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The MXN profiles of a standard detail with their checksums, read from its MXN profile XML.
    /// </summary>
    public class MxnProperties : IProfileBase
    {
        public bool InUse { get; set; }

        public string ContoneProfile { get; set; }

        public string OutputProfile { get; set; }

        public string DotProofProfile { get; private set; }

        public string ICCCharacterizationProfile { get; private set; }

        public uint CheckSumContone { get; private set; }

        public uint CheckSumDotProof { get; private set; }

        /// <summary>
        /// The address of the OpenColor server of an OpenColor standard.
        /// </summary>
        public string DatabaseConnection { get; private set; }

        /// <summary>
        /// The project of that server that defines the standard.
        /// </summary>
        public Guid OpenColorProjectId { get; private set; }

        public void SetXml(string xml)
        {
            XElement mxn = string.IsNullOrEmpty(xml) ? new XElement("MXN") : XElement.Parse(xml);
            InUse = (bool?)mxn.Element("InUse") ?? false;
            ContoneProfile = (string)mxn.Element("ContoneProfile");
            OutputProfile = (string)mxn.Element("OutputProfile");
            DotProofProfile = (string)mxn.Element("DotProofProfile");
            ICCCharacterizationProfile = (string)mxn.Element("ICCCharacterizationProfile");
            CheckSumContone = (uint?)mxn.Element("CheckSumContone") ?? 0;
            CheckSumDotProof = (uint?)mxn.Element("CheckSumDotProof") ?? 0;
            DatabaseConnection = (string)mxn.Element("DatabaseConnection");
            OpenColorProjectId = (Guid?)mxn.Element("OpenColorProjectId") ?? Guid.Empty;
        }
    }
}
