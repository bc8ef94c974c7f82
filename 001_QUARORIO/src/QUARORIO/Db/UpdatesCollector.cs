using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// Hands on the change notifications that other clients of a shared database cause. This
    /// server's database is its own and in memory, so none come; the pools change their own
    /// contents as they write.
    /// </summary>
    public class UpdatesCollector : ISpotUpdatesCollector
    {
        public event UpdatesDelegate UpdatesSpotColorEvent;

        public event UpdatesDelegate UpdatesSpotColorDetailEvent;
    }
}
