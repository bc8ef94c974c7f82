/*
 * Holds the settings for one server session and applies them to each exchange. ExchangeData copies
 * the user credentials and server address into the request and into a new ConnectionSettings,
 * adding the proxy details when a custom proxy is enabled, then passes both to the communicator.
 * ResetSettings swaps the settings used by later exchanges. The session also keeps a wait time for
 * keep-alive errors. It doubles on each call to IncrementAliveErrorWaitingTime up to a cap and is
 * set back through ResetAliveErrorWaitingTime.
 */
using QUARORIO.Cz.Publisher.Types;
using QUARORIO.Cz.Network.Data;
using BasicTools.Logging;
using BasicTools;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.Cz.Publisher.Interfaces;
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Controller
{
    [Log("CoZone")]
    [ComVisible(false)]
    public class VirtualSession : TraceBase<VirtualSession>, ICommunicationSession
    {
       
        #region Members

        private ICzCommunicator _communicator;
        /// <summary>
        /// Starts at 1000; IncrementAliveErrorWaitingTime shows how it grows.
        /// </summary>
        private int _aliveErrorWaitingTime;
        private bool _isConnectionBroken;
        private CoZoneSettings _czAutenticationData;

        #endregion


        #region Properties

        public int AliveErrorWaitingTime
        {
            get { return _aliveErrorWaitingTime; }
            set { _aliveErrorWaitingTime = value; }
        }


        public bool IsConnectionBroken
        {
            get { return _isConnectionBroken; }
            set { _isConnectionBroken = value; }
        } 

        public CoZoneSettings CzAutenticationData
        {
            get { return _czAutenticationData; }
        }
        
        #endregion



        public VirtualSession(ICzCommunicator communicator, CoZoneSettings settings)
        {
            _communicator = communicator;
            _czAutenticationData = settings;
            _aliveErrorWaitingTime = 1000;
        }

        public CzResultData ExchangeData(CpDataObject cpData)
        {
            // With the connection disabled, no request is sent and null is returned, so callers
            // must handle a null result.
            if (!CzAutenticationData.CoZoneConnectionEnabled)
            {
                return null;
            }

            cpData.Username = CzAutenticationData.CoZoneServerUserName;
            cpData.Password = CzAutenticationData.CoZoneServerPassword;

            // Built fresh on each call, so a ResetSettings between calls takes effect on the next
            // exchange.
            ConnectionSettings settings = new ConnectionSettings();
            settings.CoZoneAddress = CzAutenticationData.CoZoneServerName;
            settings.IsCustomProxyUsed = CzAutenticationData.CoZoneUseProxy;
            // Proxy fields are copied only when a custom proxy is on; otherwise they keep whatever
            // values ConnectionSettings gives them.
            if (settings.IsCustomProxyUsed)
            {
                settings.ProxySettings.Address = CzAutenticationData.CoZoneProxyServerAddress;
                settings.ProxySettings.Port = CzAutenticationData.CoZoneProxyServerPort;
                settings.ProxySettings.Username = CzAutenticationData.CoZoneProxyServerUserName;
                settings.ProxySettings.Password = CzAutenticationData.CoZoneProxyServerPassword;
            }
            return _communicator.ExchangeData(cpData, settings);
        }

        public void ResetSettings(CoZoneSettings settings)
        {
            Trace(TraceLevels.Debug, "ResetSettings");
            _czAutenticationData = settings; 
        }

        public void ResetAliveErrorWaitingTime(int aliveErrorWaitingTime)
        {
            Trace(TraceLevels.Debug, "ResetAliveErrorWaitingTime");
            _aliveErrorWaitingTime = aliveErrorWaitingTime;
        }


        /// <summary>
        /// Doubles the wait only while it is at most 1,000,000. From 1000 it goes 2000, 4000, …
        /// 512000, 1024000 and then stays there, so from a positive start the largest reachable
        /// value is below 2,000,000. A wait of zero stays zero.
        /// </summary>
        public void IncrementAliveErrorWaitingTime()
        {
            if ( _aliveErrorWaitingTime > 1000000)
            {
                return;
            }

            _aliveErrorWaitingTime *= 2;

            Trace(TraceLevels.Debug, "IncrementAliveErrorWaitingTime: " + _aliveErrorWaitingTime);
        }


        public override string ToString()
        {
            return "Session";
        }


    }

}
