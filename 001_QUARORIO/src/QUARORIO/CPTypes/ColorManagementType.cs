namespace QUARORIO.CPTypes
{
    /// <summary>
    /// A remote site's colour management: its own (None), or the one embedded in the job.
    /// </summary>
    public enum ColorManagementType
    {
        None,
        Embedded,
    }
}
