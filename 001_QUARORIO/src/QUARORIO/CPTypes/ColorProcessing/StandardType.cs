namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// Where the proof standard of an image is defined.
    /// </summary>
    public enum StandardType
    {
        OpenColor,
        EventCxF,
    }
}
