using System;
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer actions the print service is asked to run.
    /// </summary>
    public interface IDbPrinterAction
    {
        PrinterAction[] Get();

        bool Set(Guid printerId, Guid workQueueId, PrinterActionType action, string actionXml);
    }
}
