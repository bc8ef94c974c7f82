/*
 * Changes a job's state and reads a job back from the job table under _lock, saving after a change
 * and notifying once the lock is released.
 */
using System;
using QUARORIO.Caching;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.System;
using QUARORIO.Types;

namespace QUARORIO.Db
{
    /// <summary>
    /// A job of the job table and its state.
    /// </summary>
    public partial class CPDatabase
    {
        public bool SetJobState(Guid jobId, int state, string message)
        {
            lock (_lock)
            {
                Tuple<Guid, PrintStatus, string> job;
                if (!_jobs.TryGetValue(jobId, out job))
                    return false;
                // The tuple is immutable, so a new one replaces it with the same printer and name;
                // the int state is cast without a range check.
                _jobs[jobId] = Tuple.Create(job.Item1, (PrintStatus)state, job.Item3);
                Save();
            }
            _updates.OnJob(new UpdateJobStatusItem(jobId, (PrintStatus)state));
            return true;
        }

        public bool ReadJob(Guid jobId, out IJob job)
        {
            lock (_lock)
            {
                Tuple<Guid, PrintStatus, string> row;
                // The returned Job carries the ID, state and name; the job's printer is not part
                // of it, and GetJobPrinterId reads that.
                job = _jobs.TryGetValue(jobId, out row) ? new Job { ID = jobId, State = row.Item2, Name = row.Item3 } : null;
                return job != null;
            }
        }
    }
}
