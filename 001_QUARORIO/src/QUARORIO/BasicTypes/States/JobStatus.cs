namespace QUARORIO.BasicTypes.States
{
    /// <summary>
    /// The state of a proof job in the job table. A Ready job waits to be printed.
    /// </summary>
    public enum JobStatus
    {
        New,
        Ready,
        Printing,
        Printed,
        Error,
    }
}
