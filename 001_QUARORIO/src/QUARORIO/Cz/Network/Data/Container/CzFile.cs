using System;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// The content file of a container: its id, name, checksum and size.
    /// </summary>
    [DataContract]
    public class CzFile
    {
        [DataMember]
        public Guid ImageId { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string CheckSum { get; set; }

        [DataMember]
        public long TotalSize { get; set; }
    }
}
