using System;

namespace QUARORIO.PrnShared.Common.CpAction
{
    /// <summary>
    /// A value changed; Current is the new one.
    /// </summary>
    public class ChangedEventArgs<T> : EventArgs
    {
        public ChangedEventArgs(T current)
        {
            Current = current;
        }

        public T Current { get; private set; }
    }

    /// <summary>
    /// A state changed; Current is the new one.
    /// </summary>
    public class StateChangedEventArgs<T> : EventArgs
    {
        public StateChangedEventArgs(T current)
        {
            Current = current;
        }

        public T Current { get; private set; }
    }
}
