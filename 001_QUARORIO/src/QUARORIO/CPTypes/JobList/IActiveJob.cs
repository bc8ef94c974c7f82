using System;

namespace QUARORIO.CPTypes.JobList
{
    /// <summary>
    /// A job being printed, as the job list shows it: Changed on each progress of its print
    /// action, Completed once when the action ends.
    /// </summary>
    public interface IActiveJob
    {
        event EventHandler<ChangedEventArgs> Changed;

        event EventHandler<ChangedEventArgs> Completed;
    }
}
