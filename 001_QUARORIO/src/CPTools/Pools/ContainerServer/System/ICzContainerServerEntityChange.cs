using System;
using QUARORIO.CPTypes.CoZone;

namespace CPTools.Pools.ContainerServer.System
{
    /// <summary>
    /// Checks the account under which a shared entity is to be changed.
    /// </summary>
    public interface ICzContainerServerEntityChange
    {
        event EventHandler<UploadOwnerIdConfirmedEventArgs> EntityChangeOwnerIdConfirmed;

        void CheckEntityChangeCredentials(string uploadUsername, string uploadPassword);
    }
}
