using System;
using System.Collections.Generic;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printers' calibrations, kept in the database.
    /// </summary>
    public interface IPrinterCalibrationPool
    {
        /// <summary>
        /// The calibrations of a printer (an empty collection when it has none).
        /// </summary>
        IQuarorioResult GetPrinterCaliForPrinter(Guid printerId, out PrinterCaliColection printerCalis);

        /// <summary>
        /// The printer calibration of that ID; an error when there is none.
        /// </summary>
        IQuarorioResult GetPrinterCaliOrCustom(Guid printerCaliId, out PrinterCali printerCali);

        /// <summary>
        /// Removes every calibration of a printer.
        /// </summary>
        IQuarorioResult RemovePrinterCalibrationsForPrinter(Guid printerId);

        /// <summary>
        /// The printer calibrations made from the details of a calibration set.
        /// </summary>
        List<PrinterCali> Get(CaliContainer caliContainer);
    }
}
