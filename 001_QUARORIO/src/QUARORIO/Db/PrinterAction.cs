using System;
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Db
{
    /// <summary>
    /// A row of the printer-action table.
    /// </summary>
    public class PrinterAction
    {
        public Guid ID { get; set; }

        public Guid PrinterId { get; set; }

        public Guid WorkQueueId { get; set; }

        public PrinterActionType Action { get; set; }

        public string ActionXml { get; set; }
    }
}
