namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// How finished jobs are cleaned up: by the number kept or by their age.
    /// </summary>
    public enum JobCleanupMode
    {
        VALUE_BASED,
        TIME_BASED,
    }
}
