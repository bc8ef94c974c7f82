using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// A container as it is uploaded: its owners, the containers it refers to, its type and its
    /// content file.
    /// </summary>
    [DataContract]
    public class CpContainer
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Collection<Guid> Owner { get; set; }

        [DataMember]
        public Collection<Guid> ReferencedContainers { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public CzFile Content { get; set; }

        /// <summary>
        /// Media, CalibrationSet, Standard, StandardDetail, SpotColor or SpotColorDetail.
        /// </summary>
        [DataMember]
        public string ContainerType { get; set; }
    }
}
