namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The unit the system shows screen frequencies in (lines per inch or per centimetre).
    /// </summary>
    public enum ScreenSizeUnit
    {
        INCH,
        CM,
    }
}
