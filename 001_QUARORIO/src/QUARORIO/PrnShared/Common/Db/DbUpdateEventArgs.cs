using System;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// What changed in the database for the action pool.
    /// </summary>
    public enum DbUpdateEventType
    {
        NewJob,
        JobStatusChanged,
        JobModified,
        JobDeleted,
        CpActionInsert,
        CpActionUpdate,
        CpActionDelete,
        RefreshAll,
    }

    /// <summary>
    /// A change of a job or an action row, queued for the action pool.
    /// </summary>
    public class DbUpdateEventArgs : EventArgs
    {
        public DbUpdateEventArgs(DbUpdateEventType type, Guid id, EssentialJobInfo.States jobState)
        {
            Type = type;
            ID = id;
            JobState = jobState;
        }

        public DbUpdateEventType Type { get; private set; }

        public Guid ID { get; private set; }

        public EssentialJobInfo.States JobState { get; private set; }
    }
}
