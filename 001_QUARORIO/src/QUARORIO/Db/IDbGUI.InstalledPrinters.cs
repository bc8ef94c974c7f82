using System;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// The queue status of every printer.
        /// </summary>
        PrinterProperties[] GetPrinterStatus();

        /// <summary>
        /// The queue status of a printer, or null for an unknown printer.
        /// </summary>
        PrinterProperties GetPrinterStatus(Guid printerId);

        /// <summary>
        /// Writes a printer, given as &lt;Printers&gt; holding its one Printer element. Without
        /// insert only a printer already stored is written.
        /// </summary>
        bool SetPrinter(Guid printerId, Guid printerTypeId, string xml, bool insert);
    }
}
