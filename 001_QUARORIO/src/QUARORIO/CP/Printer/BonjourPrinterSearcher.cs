// Stand-in for the Bonjour (mDNS) search for printers on the network, which can't be had here:
// no Bonjour service runs on this machine, so a search finds no printer.
using System;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// Finds the printers of a printer type that announce themselves on the network.
    /// </summary>
    public class BonjourPrinterSearcher
    {
        public ICommsItem[] GetPrinters(Guid printerTypeId)
        {
            return new ICommsItem[0];
        }
    }
}
