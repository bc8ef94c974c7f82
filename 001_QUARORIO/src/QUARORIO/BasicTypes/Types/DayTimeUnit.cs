namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// The unit of the time after which finished jobs are cleaned up.
    /// </summary>
    public enum DayTimeUnit
    {
        DAY,
        WEEK,
        MONTH,
    }
}
