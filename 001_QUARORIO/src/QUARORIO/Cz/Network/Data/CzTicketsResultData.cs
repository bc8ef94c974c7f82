using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// An answer that carries the server's tickets (for the container server, its containers).
    /// </summary>
    [DataContract]
    public class CzTicketsResultData : CzResultData
    {
        [DataMember]
        public Collection<CzCommandTicket> Commands { get; set; }
    }
}
