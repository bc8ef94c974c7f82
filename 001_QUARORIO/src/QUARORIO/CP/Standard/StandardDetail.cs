using System;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// One version of a proof standard for one calibration set, with its profiles as XML (MX,
    /// ICC, MXN profile) and its proof style.
    /// </summary>
    public class StandardDetail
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
        }

        public Guid ID { get; set; }

        public Standard ParentStandard { get; set; }

        public string Version { get; set; }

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

        public bool IsQUARORIO
        {
            get { return Creator == Standard.QUARORIOCreatorID; }
        }
    }
}
