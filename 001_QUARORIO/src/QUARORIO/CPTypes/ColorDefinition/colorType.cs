namespace QUARORIO.CPTypes.ColorDefinition
{
    /// <summary>
    /// The kind of colour a channel prints.
    /// </summary>
    public enum colorType
    {
        unknown,
        cmyk,
        spot,
    }
}
