using System;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// Asks for the data of a file from a byte offset on (ChunkNumber holds the offset).
    /// </summary>
    [DataContract]
    public class CpGetImageChunkDataObject : CpDataObject
    {
        [DataMember]
        public Guid JobticketId { get; set; }

        [DataMember]
        public Guid FileId { get; set; }

        [DataMember]
        public long ChunkNumber { get; set; }
    }
}
