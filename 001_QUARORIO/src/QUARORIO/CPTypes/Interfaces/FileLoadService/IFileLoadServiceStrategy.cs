namespace QUARORIO.CPTypes.Interfaces.FileLoadService
{
    /// <summary>
    /// A source of updates.
    /// </summary>
    public interface IFileLoadServiceStrategy
    {
        /// <summary>
        /// The folder searched when no other is given.
        /// </summary>
        string GetDefaultSource();
    }
}
