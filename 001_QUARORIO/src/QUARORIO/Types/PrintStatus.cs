namespace QUARORIO.Types
{
    /// <summary>
    /// The state of a proof job in the job table. A Ready job waits to be printed; a job at a
    /// remote proofing site is RemoteProofing; a PassThrough job is printed as it comes.
    /// </summary>
    public enum PrintStatus
    {
        New,
        Ready,
        Printing,
        Printed,
        Error,
        PassThrough,
        RemoteProofing,
    }
}
