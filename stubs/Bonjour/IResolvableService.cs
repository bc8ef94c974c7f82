// Stand-in for the Bonjour (mDNS) discovery library, which can't be had here: a service that
// announces itself on the network, with its host and its TXT record.
using System.Net;

namespace QUARORIO.CP.Zeroconfig.Interfaces
{
    /// <summary>
    /// A resolved network service.
    /// </summary>
    public interface IResolvableService
    {
        IPHostEntry HostEntry { get; }

        TxtRecord TxtRecord { get; }
    }
}
