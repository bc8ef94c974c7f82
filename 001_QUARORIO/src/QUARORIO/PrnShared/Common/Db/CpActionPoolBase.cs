using System;
using QUARORIO.PrnShared.Api.CpAction;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// A pool of the print actions a process tracks; Attached tells of each action it takes up.
    /// </summary>
    public abstract class CpActionPoolBase
    {
        /// <summary>
        /// An action of the pool.
        /// </summary>
        public class NotificationEventArgs : EventArgs
        {
            public NotificationEventArgs(IcpAction action)
            {
                Action = action;
            }

            public IcpAction Action { get; private set; }
        }

        public event EventHandler<NotificationEventArgs> Attached;

        /// <summary>
        /// True when no database change waits to be handled.
        /// </summary>
        public abstract bool IsEmpty();

        protected void OnAttached(IcpAction action)
        {
            EventHandler<NotificationEventArgs> attached = Attached;
            if (attached != null)
                attached(this, new NotificationEventArgs(action));
        }
    }
}
