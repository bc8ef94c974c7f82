using System;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// One chunk of a container's content file sent to the container server, by chunk index.
    /// </summary>
    [DataContract]
    public class CpContainerFileChunk : CpFileChunk
    {
        [DataMember]
        public string UploadUsername { get; set; }

        [DataMember]
        public string UploadPassword { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int ChunkNumber { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
