using System.Runtime.Serialization;
using QUARORIO.Cz.Network.Data.Container;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// The CoZone server's answer to a request; the subclasses carry the data asked for.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CzImageChunkResultData))]
    [KnownType(typeof(CzContainerFileChunk))]
    [KnownType(typeof(CzUserVerification))]
    [KnownType(typeof(CzDetailedResult))]
    [KnownType(typeof(CzTicketsResultData))]
    public class CzResultData
    {
        [DataMember]
        public CzResult Result { get; set; }
    }
}
