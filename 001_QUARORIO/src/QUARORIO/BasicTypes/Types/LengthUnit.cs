namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The length unit the system shows sizes and positions in.
    /// </summary>
    public enum LengthUnit
    {
        CM,
        INCH,
    }
}
