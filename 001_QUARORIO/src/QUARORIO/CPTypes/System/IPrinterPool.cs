using System;
using QUARORIO.CP.CaliContainers;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printers installed on the server.
    /// </summary>
    public interface IPrinterPool
    {
        /// <summary>
        /// The printer type of an installed printer, or Guid.Empty for an unknown printer.
        /// </summary>
        Guid GetPrinterTypeID(Guid printerID);

        /// <summary>
        /// The printer types of the activated printers, as the filter selects them.
        /// </summary>
        Guid[] GetAllActivatedPrinterTypeIDs(PrinterTypeFilter filter);

        /// <summary>
        /// True when an installed printer is of that printer type.
        /// </summary>
        bool IsPrinterTypeInUse(Guid printerTypeID);

        /// <summary>
        /// Gives each printer of a type the set is bound to a printer calibration with the set.
        /// </summary>
        void CreateDefaultPrinterCali(CaliContainer newCaliCont);
    }
}
