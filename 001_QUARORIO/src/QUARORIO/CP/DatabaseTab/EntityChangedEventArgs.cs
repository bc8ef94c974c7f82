using System;

namespace QUARORIO.CP.DatabaseTab
{
    /// <summary>
    /// Tells listeners which entities of a pool changed.
    /// </summary>
    public class EntityChangedEventArgs : EventArgs
    {
        public EntityChangedEventArgs(params Guid[] ids)
        {
            IDs = ids;
        }

        public Guid[] IDs { get; private set; }
    }
}
