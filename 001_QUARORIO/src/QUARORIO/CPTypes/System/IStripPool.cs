using System;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The catalogue of calibration strips.
    /// </summary>
    public interface IStripPool
    {
        StripCacheItem[] GetStripsForMeasurementDevice(Guid deviceId);
    }
}
