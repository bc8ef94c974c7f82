/*
 * Batches several requests into one message. Each element must be a type that CpDataObject
 * declares as known.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// Several items sent in one request.
    /// </summary>
    [DataContract]
    public class CpItemCollection : CpDataObject
    {
        public CpItemCollection()
        {
            // A new collection starts empty, not null.
            DataCollection = new Collection<CpDataObject>();
        }

        [DataMember]
        public Collection<CpDataObject> DataCollection { get; set; }
    }
}
