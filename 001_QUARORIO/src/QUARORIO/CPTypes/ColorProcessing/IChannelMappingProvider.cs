namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The channel mapping rules of a job: which channels are not looked up on the OpenColor
    /// server.
    /// </summary>
    public interface IChannelMappingProvider
    {
        /// <summary>
        /// True when some rule maps a channel elsewhere than to the OpenColor server.
        /// </summary>
        bool HasNonOpenColorActionTypes();

        bool PreventSearchingOnOpenColorServer(string channelName);
    }
}
