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
    public class CpDataObject
    {
        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
