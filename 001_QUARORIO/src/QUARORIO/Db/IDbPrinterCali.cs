using System;
using QUARORIO.CP.CaliContainers;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer-calibration table. Each read gives new objects, as a database does.
    /// </summary>
    public interface IDbPrinterCali
    {
        PrinterCali[] Get();

        /// <summary>
        /// Inserts the calibration, or updates the one of its ID.
        /// </summary>
        bool Set(PrinterCali printerCali);

        bool Remove(Guid printerCaliId);
    }
}
