using System.Runtime.InteropServices;
using QUARORIO.Cz.Network.Interfaces;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Publisher.Types;

namespace QUARORIO.Cz.Publisher.Interfaces
{
    // Summary:
    //     Interface responsible for creating communication channels to the server
    [ComVisible(false)]
    public interface ICzChannelFactory
    {
        // Summary:
        //     Creates a channel communication for CoZone
        //
        // Parameters:
        //   settings:
        //     The connection settings of the server
        //
        // Returns:
        //     ICzCloud
        ICzCloud CreateChannel(ConnectionSettings settings);
    }
}
