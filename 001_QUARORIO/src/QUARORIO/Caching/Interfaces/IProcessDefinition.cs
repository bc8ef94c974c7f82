namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// How an image is processed, as its hot folder or job ticket defines it.
    /// </summary>
    public interface IProcessDefinition
    {
        /// <summary>
        /// The remote proofing site the image is sent to; null when the image names none.
        /// </summary>
        IRemoteSiteDefinition RemoteSite { get; }
    }
}
