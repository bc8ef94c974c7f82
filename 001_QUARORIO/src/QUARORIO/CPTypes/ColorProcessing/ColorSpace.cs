namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The colour space of a standard's profile.
    /// </summary>
    public enum ColorSpace
    {
        NotDefined,
        CMYK,
        RGB,
    }
}
