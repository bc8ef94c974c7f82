namespace QUARORIO.BasicTypes.Types
{
    /// <summary>
    /// How job report entries are cleaned up: by their number or by their age.
    /// </summary>
    public enum EntriesMethod
    {
        NUMBER_BASED,
        TIME_BASED,
    }
}
