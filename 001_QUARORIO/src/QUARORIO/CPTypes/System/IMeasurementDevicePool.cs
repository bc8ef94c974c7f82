/*
 * Declares lookups over measurement devices: moving between a device's name, Guid and type, asking
 * whether it is internal or has a software filter, and getting registry-wide dictionaries keyed by
 * device Guid.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The registry of measurement devices read from the database's device list.
    /// </summary>
    public interface IMeasurementDevicePool
    {
        Guid GetMeasurementDeviceID(string name);

        string GetMeasurementDeviceName(Guid id);

        bool IsInternalMeasurementDevice(Guid id);

        bool HasSoftwareFilter(string deviceName);

        bool HasSoftwareFilter(Guid id);

        bool HasSoftwareFilter(MeasurementDeviceType deviceType);

        MeasurementDeviceInfo GetDefaultMeasurementDevice();

        Dictionary<Guid, MeasurementDeviceInfo> GetAllMeasurementDevices();

        Dictionary<Guid, MeasurementDeviceInfo> GetMeasurementDevices(List<MeasurementDeviceType> internalDevices);

        /// <summary>
        /// Takes the strip pool as an argument, because no member here supplies one; the result
        /// maps each device Guid to a list of strings.
        /// </summary>
        Dictionary<Guid, IList<string>> GetMeasDevicesForPrinterWithCaliStrip(MeasurementDeviceType internalDevice, IStripPool stripPool);

        Guid GetID(MeasurementDeviceType deviceType);

        MeasurementDeviceInfo GetMeasurementDevice(Guid id);
    }
}
