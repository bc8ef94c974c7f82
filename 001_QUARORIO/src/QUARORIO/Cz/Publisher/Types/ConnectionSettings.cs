/*
 * Connection data for one exchange with the service: the address, whether a custom proxy is used,
 * and its settings. ProxySettings is created in the constructor, so CzCommunicator can read it
 * without a null check.
 */
using BasicTools.Logging;
using QUARORIO.Cz.Publisher.Dispatcher;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Types
{
    #region ProxyModel
    [ComVisible(false)]
    public class ConnectionSettings
    {
        #region Constructor***

        public ConnectionSettings()
        {
            ProxySettings = new ProxySettings();
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// An empty value makes CzCommunicator return UriAddressEmpty. An "https" prefix makes
        /// CzChannelFactory use Transport security.
        /// </summary>
        public string CoZoneAddress { get; set; }
        public bool IsCustomProxyUsed { get; set; }
        public ProxySettings ProxySettings { get; set; }

        #endregion
    }
    #endregion
}
