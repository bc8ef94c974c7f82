using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// The containers an upload account sends to the server; their content follows in chunks.
    /// </summary>
    [DataContract]
    public class CpContainerItemCollection : CpDataObject
    {
        public CpContainerItemCollection()
        {
            DataCollection = new Collection<CpContainer>();
        }

        [DataMember]
        public Collection<CpContainer> DataCollection { get; set; }

        [DataMember]
        public string UploadUsername { get; set; }

        [DataMember]
        public string UploadPassword { get; set; }
    }
}
