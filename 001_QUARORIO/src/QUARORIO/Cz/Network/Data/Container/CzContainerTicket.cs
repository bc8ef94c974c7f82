using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// A container the server holds (JobticketId is its id): its type, version, owners, the
    /// containers it refers to and its content file.
    /// </summary>
    [DataContract]
    public class CzContainerTicket : CzCommandTicket
    {
        [DataMember]
        public string ContainerType { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public CzFile Content { get; set; }

        [DataMember]
        public Collection<Guid> ReferencedContainers { get; set; }

        [DataMember]
        public Collection<Guid> Owner { get; set; }

        [DataMember]
        public string AccountName { get; set; }
    }
}
