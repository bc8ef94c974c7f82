using System;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// One change notification of the database: the row's ID and what happened to it; collector
    /// tasks carry them in batches.
    /// </summary>
    public class UpdateItem
    {
        /// <summary>
        /// What happened to a row; a change may set several.
        /// </summary>
        [Flags]
        public enum ActionFlags : uint
        {
            Insert = 1,
            Delete = 2,
            Update = 4,
            StatusChange = 8,
            JobStatusChange = 16,
            JobModified = 32,
        }

        public UpdateItem(Guid id, ActionFlags action)
        {
            ID = id;
            Action = (uint)action;
        }

        public Guid ID { get; private set; }

        public uint Action { get; private set; }

        public bool IsActionDelete
        {
            get { return (Action & (uint)ActionFlags.Delete) != 0; }
        }

        public bool IsActionUpdateParameters
        {
            get { return (Action & (uint)ActionFlags.Update) != 0; }
        }

        public bool IsActionUpdateStatus
        {
            get { return (Action & (uint)ActionFlags.StatusChange) != 0; }
        }
    }
}
