using System;
using QUARORIO.BasicTypes.States;

namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// A printer's queue status and its message, as the database keeps them.
    /// </summary>
    public class PrinterProperties
    {
        public Guid id;

        public QueueStatus status;

        public string message;
    }
}
