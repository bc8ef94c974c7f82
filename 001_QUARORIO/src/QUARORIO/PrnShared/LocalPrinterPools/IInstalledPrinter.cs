using System;

namespace QUARORIO.PrnShared.LocalPrinterPools
{
    /// <summary>
    /// A printer installed on this server, which print actions are run on.
    /// </summary>
    public interface IInstalledPrinter
    {
        Guid PrinterID { get; }

        string PrinterName { get; }

        /// <summary>
        /// The printer's errors (among them the missing printer licence) and its queue's message.
        /// </summary>
        string PrinterErrorMessagesString { get; }
    }
}
