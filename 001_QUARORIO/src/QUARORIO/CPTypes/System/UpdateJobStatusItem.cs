/*
 * Carries a job's new status in a change notification; its action is JobStatusChange alone, so the
 * delete, update and status-change tests all read false.
 */
using System;
using QUARORIO.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// A job's status changed.
    /// </summary>
    public class UpdateJobStatusItem : UpdateItem
    {
        public UpdateJobStatusItem(Guid jobId, PrintStatus jobStatus)
            : base(jobId, ActionFlags.JobStatusChange)
        {
            JobStatus = jobStatus;
        }

        public PrintStatus JobStatus { get; private set; }
    }
}
