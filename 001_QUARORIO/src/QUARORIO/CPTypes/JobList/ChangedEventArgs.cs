using System;

namespace QUARORIO.CPTypes.JobList
{
    /// <summary>
    /// An active job changed.
    /// </summary>
    public class ChangedEventArgs : EventArgs
    {
        public ChangedEventArgs(IActiveJob job)
        {
            Job = job;
        }

        public IActiveJob Job { get; private set; }
    }

    /// <summary>
    /// A job started printing.
    /// </summary>
    public class ActiveJobAddedEventArgs : EventArgs
    {
        public ActiveJobAddedEventArgs(Guid jobId)
        {
            JobId = jobId;
        }

        public Guid JobId { get; private set; }
    }
}
