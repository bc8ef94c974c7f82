using System;
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Interfaces
{
    // Summary:
    //     Generic interface for managing the transfers
    [ComVisible(false)]
    public interface ITransferQueue
    {
        // Summary:
        //     Registers a new transfer into the queue
        //
        // Parameters:
        //   item:
        //     The transfer that should be registered
        void Register(ITransfer item);
        void Stop();
        /// <summary>
        /// Stops only the transfer whose FileId matches id; the overload without an id stops the
        /// whole queue.
        /// </summary>
        void Stop(Guid id);
    }
}
