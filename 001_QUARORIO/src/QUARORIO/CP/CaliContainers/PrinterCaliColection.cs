using System.Collections.Generic;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// Printer calibrations, e.g. those of one printer.
    /// </summary>
    public class PrinterCaliColection : List<PrinterCali>
    {
    }
}
