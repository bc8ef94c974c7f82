using System;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// The state a container (of a version) has reached here, with a message.
    /// </summary>
    [DataContract]
    public class CpContainerStatus : CpDataObject
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public ContainerStatusEnum ContainerStatus { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
