using System.ServiceModel;
using QUARORIO.Cz.Network.Data;

namespace QUARORIO.Cz.Network.Interfaces
{
    /// <summary>
    /// The service contract of the CoZone server: every command is one request object exchanged
    /// for one result object; the request and result classes name the subclasses they carry.
    /// </summary>
    [ServiceContract]
    public interface ICzCloud
    {
        [OperationContract]
        CzResultData ExchangeData(CpDataObject cpData);
    }
}
