using System;
using System.Runtime.Serialization;
using QUARORIO.Cz.Network.Data.Container;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// A ticket the server hands out; JobticketId names what it is about.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CzContainerTicket))]
    public class CzCommandTicket
    {
        [DataMember]
        public Guid JobticketId { get; set; }
    }
}
