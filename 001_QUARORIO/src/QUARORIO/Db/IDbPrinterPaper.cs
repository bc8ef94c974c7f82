using System.Collections.Generic;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The table of the printers' paper settings, by ID, each tied to its printer-type and
    /// paper-type assignment.
    /// </summary>
    public interface IDbPrinterPaper
    {
        /// <summary>
        /// The rows whose assignment exists.
        /// </summary>
        PrinterPaper[] Get();

        /// <summary>
        /// Adds or replaces the row, and its assignment with the printer type's settings.
        /// </summary>
        bool Set(PrinterPaper printerPaper);

        bool Set(IEnumerable<PrinterPaper> printerPapers);

        /// <summary>
        /// Removes the rows, and their assignments when asked.
        /// </summary>
        bool Remove(IEnumerable<PrinterPaper> printerPapers, bool removePrinterTypePaper);
    }
}
