namespace QUARORIO.Util.Interfaces
{
    /// <summary>
    /// The path variables a stored path can begin with, written "*Name*".
    /// </summary>
    public enum PathType
    {
        CPAppData,
        FileSystem,
    }
}
