using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// One chunk of an uploaded file, with the chunk count and the checksum of the whole file.
    /// </summary>
    [DataContract]
    public abstract class CpFileChunk : CpDataObject
    {
        [DataMember]
        public int ChunksCount { get; set; }

        [DataMember]
        public string FileChecksum { get; set; }
    }
}
