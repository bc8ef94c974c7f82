using System;
using System.Runtime.InteropServices;
using QUARORIO.Cz.Publisher.Dispatcher;

namespace QUARORIO.Cz.Publisher.Interfaces
{
    // Summary:
    //     Transfer contract type for a CoZone file
    public interface ITransfer : IEquatable<ITransfer>
    {
        /// <summary>
        /// Equality through IEquatable lets a queue find duplicate transfers and look them up by
        /// FileId.
        /// </summary>
        Guid FileId { get; }
        /// <summary>
        /// Sets the file and the retry count before Process is called.
        /// </summary>
        void Init(Guid coZoneFileId, int currentRetry);
        // Summary:
        //     Processes the Transfer Request
        //
        // Returns:
        //     Task result of the transfer
        TaskResult Process();
        void Cancel();
    }
}
