using System;
using System.Collections.Generic;
using System.Xml;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.System;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// One version of a proof standard for one calibration set, with its profiles as XML (MX,
    /// ICC, MXN profile) and its proof style.
    /// </summary>
    public class StandardDetail : IEntity
    {
        public StandardDetail()
        {
        }

        /// <summary>
        /// A copy; it keeps the parent standard when keepParent is true, else it has none.
        /// </summary>
        public StandardDetail(StandardDetail other, bool keepParent)
        {
            ID = other.ID;
            ParentStandard = keepParent ? other.ParentStandard : null;
            Version = other.Version;
            ActivationStatus = other.ActivationStatus;
            MX = other.MX;
            ICC = other.ICC;
            MXNProfile = other.MXNProfile;
            MXN = other.MXN;
            ProofStyle = other.ProofStyle;
            Creator = other.Creator;
            DefaultCaliContainerID = other.DefaultCaliContainerID;
            InstallationVersion = other.InstallationVersion;
            AccountName = other.AccountName;
        }

        public Guid ID { get; set; }

        public Standard ParentStandard { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The version of the package the detail was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }

        public ActivationStatus ActivationStatus { get; set; }

        public string MX { get; set; }

        public string ICC { get; set; }

        public string MXNProfile { get; set; }

        public string MXN { get; set; }

        /// <summary>
        /// The OpenColor server, project and output profile the MXN XML names.
        /// </summary>
        public MxnProperties MXNProperties
        {
            get
            {
                MxnProperties properties = new MxnProperties();
                properties.SetXml(MXN);
                return properties;
            }
        }

        /// <summary>
        /// A ProofStyles value.
        /// </summary>
        public int ProofStyle { get; set; }

        public Guid Creator { get; set; }

        public Guid DefaultCaliContainerID { get; set; }

        /// <summary>
        /// The calibration set of the detail as a list: empty when it has none.
        /// </summary>
        public List<Guid> CaliContainerIDs
        {
            get { return DefaultCaliContainerID == Guid.Empty ? new List<Guid>() : new List<Guid> { DefaultCaliContainerID }; }
        }

        /// <summary>
        /// The detail's calibration set as the pool has it (none when the pool has not).
        /// </summary>
        public ICaliContainerCollection GetCaliContainerCollection(ICaliContainerPool caliContainerPool)
        {
            List<CaliContainer> caliContainers = new List<CaliContainer>();
            CaliContainer caliContainer = caliContainerPool == null || DefaultCaliContainerID == Guid.Empty ? null : caliContainerPool.Get(DefaultCaliContainerID);
            if (caliContainer != null)
            {
                caliContainers.Add(caliContainer);
            }

            return new CaliContainerCollection(caliContainers);
        }

        /// <summary>
        /// Reads the detail from a StandardDetail element (ID, Version, InstallationVersion,
        /// AccountName, Creator, ActivationStatus, MX, ICC, MXNProfile, MXN, ProofStyle,
        /// DefaultCaliContainerID), as the standards' export packages hold it.
        /// </summary>
        public void SetXml(XmlElement detail)
        {
            ID = new Guid(XmlTool.ReadXmlNode(detail, "ID"));
            Version = XmlTool.ReadXmlNode(detail, "Version");
            InstallationVersion = XmlTool.ReadXmlNode(detail, "InstallationVersion");
            AccountName = XmlTool.ReadXmlNode(detail, "AccountName");
            Creator = new Guid(XmlTool.ReadXmlNode(detail, "Creator"));
            ActivationStatus = (ActivationStatus)Enum.Parse(typeof(ActivationStatus), XmlTool.ReadXmlNode(detail, "ActivationStatus"));
            MX = XmlTool.ReadXmlNode(detail, "MX");
            ICC = XmlTool.ReadXmlNode(detail, "ICC");
            MXNProfile = XmlTool.ReadXmlNode(detail, "MXNProfile");
            MXN = XmlTool.ReadXmlNode(detail, "MXN");
            ProofStyle = int.Parse(XmlTool.ReadXmlNode(detail, "ProofStyle"));
            DefaultCaliContainerID = new Guid(XmlTool.ReadXmlNode(detail, "DefaultCaliContainerID"));
        }

        public bool IsQUARORIO
        {
            get { return Creator == Standard.QUARORIOCreatorID; }
        }
    }
}
