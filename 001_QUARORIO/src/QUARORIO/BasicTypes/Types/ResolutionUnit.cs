namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The unit the system shows resolutions in (dots per inch or per centimetre).
    /// </summary>
    public enum ResolutionUnit
    {
        INCH,
        CM,
    }
}
