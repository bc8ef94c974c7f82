using System;
using System.Linq;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// Finds the printers that announce themselves on the network, as the printer pool matches
    /// them to their printer types.
    /// </summary>
    public class BonjourPrinterSearcher
    {
        private readonly PrinterTypePoolEnvironment _environment;

        public BonjourPrinterSearcher(PrinterTypePoolEnvironment environment)
        {
            _environment = environment;
        }

        public ICommsItem[] GetPrinters()
        {
            return _environment.PrinterPool.GetNetworkDiscoveredPrinters().Cast<ICommsItem>().ToArray();
        }

        public ICommsItem[] GetPrinters(Guid printerTypeId)
        {
            return _environment.PrinterPool.GetNetworkDiscoveredPrinters().Where(printer => printer.PrinterTypeID == printerTypeId).Cast<ICommsItem>().ToArray();
        }
    }
}
