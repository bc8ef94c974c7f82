using System.Collections.Generic;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The table of printer-type and paper-type assignments, by assignment ID.
    /// </summary>
    public interface IDbPrinterTypePaper
    {
        PrinterTypePaperAssignment[] Get();

        /// <summary>
        /// Adds or replaces assignments by ID.
        /// </summary>
        bool Set(IEnumerable<PrinterTypePaperAssignment> assignments);

        bool Remove(IEnumerable<PrinterTypePaperAssignment> assignments);
    }
}
