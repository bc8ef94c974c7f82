// Stand-in for the Bonjour (mDNS) discovery of printers on the network, which can't be had here:
// no Bonjour service runs on this machine, so no printer announces itself unless a service is
// registered on it with Register (as a test does); a listener sees the services registered.
using System.Collections.Generic;
using System.Net;
using QUARORIO.CP.Zeroconfig.Interfaces;

namespace QUARORIO.CP.Zeroconfig
{
    /// <summary>
    /// Listens for the printer services announced on the network.
    /// </summary>
    public class BonjourPrinters
    {
        private static readonly List<IResolvableService> _announced = new List<IResolvableService>();

        private bool _listening;

        /// <summary>
        /// Announces a printer service on this machine's network.
        /// </summary>
        public static IResolvableService Register(string hostAddress, TxtRecord txtRecord)
        {
            IResolvableService service = new ResolvedService(hostAddress, txtRecord);
            lock (_announced)
            {
                _announced.Add(service);
            }
            return service;
        }

        public static void Unregister(IResolvableService service)
        {
            lock (_announced)
            {
                _announced.Remove(service);
            }
        }

        public void StartListening()
        {
            _listening = true;
        }

        public void StopListening()
        {
            _listening = false;
        }

        /// <summary>
        /// The printer services announced while listening.
        /// </summary>
        public IEnumerable<IResolvableService> GetBonjourPrinters()
        {
            lock (_announced)
            {
                return _listening ? _announced.ToArray() : new IResolvableService[0];
            }
        }

        private class ResolvedService : IResolvableService
        {
            public ResolvedService(string hostAddress, TxtRecord txtRecord)
            {
                HostEntry = new IPHostEntry { AddressList = new[] { IPAddress.Parse(hostAddress) } };
                TxtRecord = txtRecord;
            }

            public IPHostEntry HostEntry { get; private set; }

            public TxtRecord TxtRecord { get; private set; }
        }
    }
}
