using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// Asks for what the server holds for this installation, named by its serial number and
    /// product version.
    /// </summary>
    [DataContract]
    public class CpStartupDataObject : CpDataObject
    {
        [DataMember]
        public string ColorProofSerialNumber { get; set; }

        [DataMember]
        public string ColorProofVersion { get; set; }
    }
}
