namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// The kind of a measurement device, stored by name in the database's device list.
    /// Spectro_Baybe stands for every device whose stored type is none of the others.
    /// </summary>
    public enum MeasurementDeviceType
    {
        Spectro_Baybe,
    }
}
