using System;

namespace QUARORIO.CPTypes.Activation
{
    /// <summary>
    /// Progress of an activation, or of the file resolving it waits for, in percent (0 to 100).
    /// </summary>
    public class ActivationProgressChangedEventArgs : EventArgs
    {
        public ActivationProgressChangedEventArgs(int percent)
        {
            ProgressPercent = percent;
        }

        public int ProgressPercent { get; private set; }
    }
}
