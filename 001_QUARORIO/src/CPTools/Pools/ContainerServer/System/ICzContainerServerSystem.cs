using System;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Cz.Publisher.Interfaces;

namespace CPTools.Pools.ContainerServer.System
{
    /// <summary>
    /// The client of the CoZone container server: set up once with its communicator, then asked
    /// to download, register and upload containers; Dispose stops it.
    /// </summary>
    public interface ICzContainerServerSystem : ICzContainerServerUpload, ICzContainerServerDownload, ICzContainerServerEntityChange, IDisposable
    {
        void Init(ICzCommunicator communicator, IProductInfo productInfo, ICPSystemDefaults defaults, IUpdatesCollector updatesCollector);

        CoZoneSettings GetCoZoneSettings();
    }
}
