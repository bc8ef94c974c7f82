using System;
using System.Collections.Generic;
using QUARORIO.Types;

namespace QUARORIO.Db
{
    /// <summary>
    /// The job table: each proof job with its printer, status and name.
    /// </summary>
    public interface IDbJobAccessManaged
    {
        /// <summary>
        /// The jobs that wait to be printed.
        /// </summary>
        List<Guid> GetAllReadyJobIds();

        /// <summary>
        /// Inserts the job or changes its printer, status and name.
        /// </summary>
        bool SetJob(Guid jobId, Guid printerId, PrintStatus status, string name);
    }
}
