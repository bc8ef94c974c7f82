using System.Runtime.Serialization;
using QUARORIO.Cz.Network.Data.Container;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// A request to the CoZone server; the session stamps the CoZone account into every one.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CpGetImageChunkDataObject))]
    [KnownType(typeof(CpContainerFileChunk))]
    [KnownType(typeof(CpStartupDataObject))]
    [KnownType(typeof(CpContainerUploadRequest))]
    [KnownType(typeof(CpContainerUploadContainerRequest))]
    [KnownType(typeof(CpItemCollection))]
    [KnownType(typeof(CpContainerStatus))]
    [KnownType(typeof(CpContainerItemCollection))]
    public class CpDataObject
    {
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
