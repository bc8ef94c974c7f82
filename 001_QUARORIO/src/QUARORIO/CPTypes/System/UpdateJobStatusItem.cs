using System;
using QUARORIO.BasicTypes.States;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// A job's status changed.
    /// </summary>
    public class UpdateJobStatusItem : UpdateItem
    {
        public UpdateJobStatusItem(Guid jobId, JobStatus jobStatus)
            : base(jobId, ActionFlags.JobStatusChange)
        {
            JobStatus = jobStatus;
        }

        public JobStatus JobStatus { get; private set; }
    }
}
