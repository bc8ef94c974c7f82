namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The area unit that goes with the system's length unit.
    /// </summary>
    public enum AreaUnit
    {
        CM,
        INCH,
    }
}
