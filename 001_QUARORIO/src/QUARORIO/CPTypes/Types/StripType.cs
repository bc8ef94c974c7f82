namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// What a calibration strip is measured for.
    /// </summary>
    public enum StripType
    {
        profileLinearization,
    }
}
