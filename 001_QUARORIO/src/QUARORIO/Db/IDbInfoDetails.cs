using System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The version of the database, and the version the stored model media were last brought up
    /// to (null when never).
    /// </summary>
    public interface IDbInfoDetails
    {
        Version DbVersion { get; }

        Version DbWfSyncVersion { get; }
    }
}
