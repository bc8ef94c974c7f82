using System;

namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// Sets the state (a PrintStatus) of a job in the job table; false when the job is not
        /// there. The message tells why; the table keeps none.
        /// </summary>
        bool SetJobState(Guid jobId, int state, string message);
    }
}
