namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// The colour engine used for ICC colour management.
    /// </summary>
    public enum ICCEngine
    {
        GMGICC,
    }
}
