namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// State of the record of a file that is uploaded to or downloaded from CoZone.
    /// </summary>
    public enum TransferState
    {
        NotRunning,
        Waiting,
        Running,
        Completed,
        Failed,
        Canceled,
    }
}
