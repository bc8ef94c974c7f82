using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace QUARORIO.Cz.Network.Bind
{
    /// <summary>
    /// The binding of the CoZone endpoint: plain SOAP over http, sized for 5 MB file chunks.
    /// </summary>
    public static class BindingFactory
    {
        public static Binding CreateBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            return binding;
        }
    }
}
