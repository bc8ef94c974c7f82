using System;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// The stored job (its ID, name and state); null and false when the job is not stored.
        /// </summary>
        bool ReadJob(Guid jobId, out IJob job);
    }
}
