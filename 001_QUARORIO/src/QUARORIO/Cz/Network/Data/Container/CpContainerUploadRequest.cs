/*
 * Carries this installation's serial number and product version along with the upload account's
 * name and password. These upload credentials are separate from the Username and Password
 * inherited from CpDataObject.
 */
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// Checks the upload account of this installation.
    /// </summary>
    [DataContract]
    public class CpContainerUploadRequest : CpDataObject
    {
        [DataMember]
        public string ColorProofSerialNumber { get; set; }

        [DataMember]
        public string ColorProofVersion { get; set; }

        [DataMember]
        public string UploadUsername { get; set; }

        [DataMember]
        public string UploadPassword { get; set; }
    }
}
