namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The colour space an MX profile converts from.
    /// </summary>
    public enum MxProfileType
    {
        CMYK,
        RGB,
    }
}
