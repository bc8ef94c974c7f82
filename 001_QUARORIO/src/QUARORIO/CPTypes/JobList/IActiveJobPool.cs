using System;

namespace QUARORIO.CPTypes.JobList
{
    /// <summary>
    /// The jobs being printed.
    /// </summary>
    public interface IActiveJobPool
    {
        event EventHandler<ActiveJobAddedEventArgs> ActiveJobAdded;

        /// <summary>
        /// The job being printed, or null when no print action runs for it.
        /// </summary>
        IActiveJob Get(Guid jobId);
    }
}
