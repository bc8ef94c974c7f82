namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The unit of the time after which job report entries are cleaned up.
    /// </summary>
    public enum TimeUnits
    {
        Days,
        Weeks,
        Months,
    }
}
