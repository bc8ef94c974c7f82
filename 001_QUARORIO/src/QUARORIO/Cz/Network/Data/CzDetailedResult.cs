using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// An answer that tells why the server refused what it was sent.
    /// </summary>
    [DataContract]
    public class CzDetailedResult : CzResultData
    {
        [DataMember]
        public string ErrorDetails { get; set; }
    }
}
