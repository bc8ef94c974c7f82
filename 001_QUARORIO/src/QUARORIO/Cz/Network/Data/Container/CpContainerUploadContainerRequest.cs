using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// Asks for the tickets of the containers the server holds, for the upload account.
    /// </summary>
    [DataContract]
    public class CpContainerUploadContainerRequest : CpDataObject
    {
        [DataMember]
        public string UploadUsername { get; set; }

        [DataMember]
        public string UploadPassword { get; set; }
    }
}
