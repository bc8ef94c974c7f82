/*
 * Hands out WCF channels to the ICzCloud service, keeping one ChannelFactory between calls. Before
 * each channel is made, Validate compares the address scheme with the security mode of the cached
 * factory. On a switch between http and https it closes the old factory and builds a new one from
 * BindingFactory.CreateBinding. The channel is then created for the address in ConnectionSettings.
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

namespace QUARORIO.Cz.Publisher.Communicator
{
    [ComVisible(false)]
    [Log("CoZone")]
    public class CzChannelFactory: global::BasicTools.TraceBase<CzChannelFactory>, ICzChannelFactory
    {
        #region Privates
        private Type _typeOfBinding;
        private BasicHttpSecurityMode _currentBasicHttpSecurityMode;

        private System.ServiceModel.Channels.IChannelFactory<ICzCloud> _channelFactory;
        #endregion

        #region Interface***

        /// <summary>
        /// CreateChannel has to go through Validate first, since _channelFactory is null until
        /// Validate has built it once.
        /// </summary>
        public ICzCloud CreateChannel(QUARORIO.Cz.Publisher.Types.ConnectionSettings connSettings)
        {
            Validate(connSettings);
            EndpointAddress address = new EndpointAddress(connSettings.CoZoneAddress);
            return _channelFactory.CreateChannel(address);
        }

        #endregion

        #region Privates***

        private void Validate(QUARORIO.Cz.Publisher.Types.ConnectionSettings connSettings)
        {
            //Initialized the channelFactory with new binding according to the http/https CoZone address. 
            bool isSslUsed = connSettings.CoZoneAddress.ToLower().StartsWith("https");

            if (_channelFactory != null)
            {
                // If the binding is not a BasicHttpBinding, the cached factory is reused whatever
                // the scheme.
                if (_typeOfBinding != typeof(BasicHttpBinding))
                {
                    return;
                }

                if (isSslUsed && _currentBasicHttpSecurityMode == BasicHttpSecurityMode.Transport)
                {
                    return;
                }

                if (!isSslUsed && _currentBasicHttpSecurityMode == BasicHttpSecurityMode.None)
                {
                    return;
                }
                Trace(global::BasicTools.Logging.TraceLevels.TraceInformation, "Communication protocol change. New connection supports https: " + isSslUsed);
                _channelFactory.Close(new TimeSpan(0, 1, 0));
            }

            System.ServiceModel.Channels.Binding binding = QUARORIO.Cz.Network.Bind.BindingFactory.CreateBinding();
            if (binding is BasicHttpBinding)
            {
                BasicHttpBinding basicHttpBinding = (binding as BasicHttpBinding);
                // Transport security is set only for https. For http the binding keeps whatever
                // mode BindingFactory gave it, and that mode is recorded below.
                if (isSslUsed)
                {
                    if (basicHttpBinding != null)
                    {
                        basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
                    }
                }

                _currentBasicHttpSecurityMode = basicHttpBinding.Security.Mode;
            }

            _typeOfBinding = binding.GetType();
            // The type and mode are stored next to the factory, so the next Validate call can tell
            // whether it still fits.
            _channelFactory = new ChannelFactory<ICzCloud>(binding);
        }

        #endregion

        public override string ToString()
        {
            return "ChannelFactory";
        }
    }
}
