namespace QUARORIO.CPTypes
{
    /// <summary>
    /// How a job strip is printed.
    /// </summary>
    public enum StripProcessingType
    {
        FullWidthMono,
    }
}
