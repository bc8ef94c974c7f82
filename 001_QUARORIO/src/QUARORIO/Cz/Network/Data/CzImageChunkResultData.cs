using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// A chunk of a downloaded file; ChunkNumber is the offset just after its data.
    /// </summary>
    [DataContract]
    public class CzImageChunkResultData : CzResultData
    {
        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public long ChunkNumber { get; set; }
    }
}
