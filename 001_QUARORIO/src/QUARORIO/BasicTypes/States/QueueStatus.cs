namespace QUARORIO.BasicTypes.States
{
    /// <summary>
    /// The state of a printer's output queue, as the database keeps it. Ready holds a queue while
    /// its errors are being cleared; Deleted marks a printer being removed.
    /// </summary>
    public enum QueueStatus
    {
        Ready,
        Running,
        Error,
        Deleted,
    }

    /// <summary>
    /// How far a printer's connection to its device has come.
    /// </summary>
    public enum PrinterInitStatus
    {
        NotInitialized,
        InProgress,
    }

    /// <summary>
    /// How well a network printer answers.
    /// </summary>
    public enum NetworkQuality
    {
        NoProblems,
        Slow,
        NotReachable,
    }
}
