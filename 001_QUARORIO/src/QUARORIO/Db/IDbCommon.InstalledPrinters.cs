using System;

namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// All printers as &lt;Printers&gt;&lt;Printer&gt;...&lt;/Printers&gt;.
        /// </summary>
        bool GetPrinters(ref string xml);

        /// <summary>
        /// Sets a printer's queue status (a QueueStatus) and its message.
        /// </summary>
        bool SetOutputStatus(Guid printerId, int status, string message);
    }
}
