using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// A chunk of a container's content file, with the checksum the server holds for the file.
    /// </summary>
    [DataContract]
    public class CzContainerFileChunk : CzImageChunkResultData
    {
        [DataMember]
        public string FileChecksum { get; set; }
    }
}
