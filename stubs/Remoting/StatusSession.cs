// Stand-in for the remoting session to the server's remote clients (the GUI clients on other
// machines), which can't be had here: no remote client connects, so a signal reaches nobody and
// is only traced.
using BasicTools.Logging;

namespace QUARORIO.ServiceTools.Remoting
{
    /// <summary>
    /// Tells the remote clients of changes on the server.
    /// </summary>
    public class StatusSession
    {
        public void SignalPrinterChanges()
        {
            GenericTrace.StaticTrace("Remoting", TraceLevels.Status, "Printer changes signalled; no remote client is connected.");
        }
    }
}
