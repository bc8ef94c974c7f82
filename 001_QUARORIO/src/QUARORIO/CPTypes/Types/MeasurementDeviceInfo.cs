/*
 * Holds one measurement device's name, default flag and kind, set only by the constructor.
 */
using System;

namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// One measurement device of the device list.
    /// </summary>
    public class MeasurementDeviceInfo
    {
        public MeasurementDeviceInfo(Guid id, string name, bool isInternal, bool isDefault, MeasurementDeviceType type)
        {
            Name = name;
            IsDefault = isDefault;
            // Unknown stored kinds arrive here as Spectro_Baybe.
            DevType = type;
        }

        public string Name { get; private set; }

        /// <summary>
        /// True for the device the list marks as default.
        /// </summary>
        public bool IsDefault { get; private set; }

        public MeasurementDeviceType DevType { get; private set; }
    }
}
