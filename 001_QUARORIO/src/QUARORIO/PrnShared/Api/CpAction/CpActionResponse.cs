using System;
using QUARORIO.PrnShared.Common.CpAction;

namespace QUARORIO.PrnShared.Api.CpAction
{
    /// <summary>
    /// The current response of an action; Changed tells of each new one.
    /// </summary>
    public class CpActionResponse
    {
        public event EventHandler<ChangedEventArgs<IcpResponse>> Changed;

        public IcpResponse Current { get; private set; }

        internal void Set(IcpResponse response)
        {
            Current = response;
            EventHandler<ChangedEventArgs<IcpResponse>> changed = Changed;
            if (changed != null)
                changed(this, new ChangedEventArgs<IcpResponse>(response));
        }
    }
}
