using System;
using System.Collections.Generic;
using QUARORIO.BasicTypes.States;

namespace QUARORIO.Db
{
    /// <summary>
    /// The job table: each proof job with its printer and status.
    /// </summary>
    public interface IDbJobAccessManaged
    {
        /// <summary>
        /// The jobs that wait to be printed.
        /// </summary>
        List<Guid> GetAllReadyJobIds();

        /// <summary>
        /// Inserts the job or changes its printer and status.
        /// </summary>
        bool SetJob(Guid jobId, Guid printerId, JobStatus status);
    }
}
