/*
 * Contract for a single data exchange with the server, where the connection settings are passed
 * with each call instead of held by a session.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using QUARORIO.Cz.Network.Interfaces;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Types;
using QUARORIO.Cz.Network.Data;
using System.ServiceModel;
using QUARORIO.CPTypes.CoZone;

namespace QUARORIO.Cz.Publisher.Interfaces
{
    [ComVisible(false)]
    public interface ICzCommunicator
    {
        CzResultData ExchangeData(CpDataObject cpData, ConnectionSettings connSettings);
    }
}
