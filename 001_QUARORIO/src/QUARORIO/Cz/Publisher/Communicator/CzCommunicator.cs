/*
 * Sends one CpDataObject to the CoZone service and returns its CzResultData. Connection problems
 * become CzResult codes instead of exceptions. Each call gets a new channel from the injected
 * ICzChannelFactory, which is closed or aborted in the finally block. A custom proxy is installed
 * as the process-wide WebRequest.DefaultWebProxy for the call, then reset to the system proxy.
 * Other requests running at the same time in the process see that proxy too.
 */
using System;
using BasicTools.Logging;
using QUARORIO.Cz.Network.Interfaces;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Network.Data;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Net;

namespace QUARORIO.Cz.Publisher.Communicator
{
    [ComVisible(false)]
    [Log("CoZone")]
    public class CzCommunicator : global::BasicTools.TraceBase<CzCommunicator>, ICzCommunicator
    {
        #region Privates
        private ICzChannelFactory _channelFactory;
        #endregion

        /// <summary>
        /// Throws ArgumentNullException for a null factory, so every instance starts with a channel
        /// factory.
        /// </summary>
        public CzCommunicator(ICzChannelFactory channelFactory)
        {
            if (channelFactory == null)
            {
                throw new ArgumentNullException();
            }

            _channelFactory = channelFactory;
        }

        #region Interface***

        /// <summary>
        /// An empty address returns UriAddressEmpty before any proxy or channel is touched. After
        /// that, each failure maps to a code: TimeoutException gives Timeout and ProtocolException
        /// gives ServiceNotAvailable. Other CommunicationExceptions give ConnectionFailed,
        /// UriFormatException gives UriAddressWrong, and anything else gives UnspecifiedError.
        /// </summary>
        public CzResultData ExchangeData(CpDataObject cpData, QUARORIO.Cz.Publisher.Types.ConnectionSettings connSettings)
        {
            ICzCloud channel = null;

            try
            {
                if (String.IsNullOrEmpty(connSettings.CoZoneAddress))
                {
                    Trace(TraceLevels.TraceErrors, "ExchangeData: UriAddressEmpty");
                    return CreateCzResult(CzResult.UriAddressEmpty);
                }

                if (connSettings.IsCustomProxyUsed)
                {
                    WebRequest.DefaultWebProxy = new System.Net.WebProxy(connSettings.ProxySettings.Address, connSettings.ProxySettings.Port)
                    {
                        Credentials = new NetworkCredential(connSettings.ProxySettings.Username,
                                                                                connSettings.ProxySettings.Password)
                    };
                }
                
                // This CommunicationException is caught below and returned as ConnectionFailed.
                if (_channelFactory == null)
                {
                    throw new CommunicationException();
                }

                channel = _channelFactory.CreateChannel(connSettings);

                CzResultData result = channel.ExchangeData(cpData);

                return result;
            }
            catch (TimeoutException tmEx)
            {
                Trace(tmEx);
                return CreateCzResult(CzResult.Timeout);
            }
            catch (ProtocolException prEx)
            {
                Trace(prEx);
                return CreateCzResult(CzResult.ServiceNotAvailable);
            }
            catch (CommunicationException ex)
            {
                Trace(ex);
                return CreateCzResult(CzResult.ConnectionFailed); ;
            }
            catch (UriFormatException ex)
            {
                Trace(ex);
                return CreateCzResult(CzResult.UriAddressWrong);
            }
            catch (Exception ex)
            {
                Trace(ex);
                return CreateCzResult(CzResult.UnspecifiedError);
            }
            finally
            {
                // This also runs on the early UriAddressEmpty return. channel is still null then,
                // and DoChannelCleanup skips it.
                DoChannelCleanup(channel);
                if (connSettings.IsCustomProxyUsed)
                {
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                }
            }
        }
       
        #endregion

        #region To String
        public override string ToString()
        {
            return "Communicator";
        }

        private void Trace(System.Exception ex)
        {
            Trace(ex, ToString());
        }
        #endregion

        #region Privates
        protected CzResultData CreateCzResult(CzResult result)
        {
            return new CzResultData() { Result = result };
        }

        /// <summary>
        /// An opened channel is closed gracefully, and one in any other state, such as Faulted, is
        /// aborted. Exceptions are traced rather than thrown, so cleanup inside finally cannot
        /// replace the result ExchangeData returns.
        /// </summary>
        private void DoChannelCleanup(ICzCloud czCloudChannel)
        {
            try
            {
                if (czCloudChannel != null)
                {
                    if (((ICommunicationObject)czCloudChannel).State == CommunicationState.Opened)
                    {
                        ((ICommunicationObject)czCloudChannel).Close();
                    }
                    else
                    {
                        ((ICommunicationObject)czCloudChannel).Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace(ex, "DoChannelCleanup");
            }
        }
        #endregion

    }
}
