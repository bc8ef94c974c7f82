using System;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data
{
    /// <summary>
    /// The answer to an upload credential check: the owner the upload account stands for.
    /// </summary>
    [DataContract]
    public class CzUserVerification : CzResultData
    {
        [DataMember]
        public Guid OwnerId { get; set; }

        [DataMember]
        public string AccountName { get; set; }
    }
}
