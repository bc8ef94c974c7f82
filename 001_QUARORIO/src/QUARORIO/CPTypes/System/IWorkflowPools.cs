namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The pools the job workflows read, by the names the code reads them under.
    /// </summary>
    public interface IWorkflowPools
    {
        IStandardPool StdPool { get; }
    }
}
