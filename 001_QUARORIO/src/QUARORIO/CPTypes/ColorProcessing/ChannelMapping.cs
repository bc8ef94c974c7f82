using System.Collections.Generic;

namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// The channel mapping of a job: the names of the channels its rules send elsewhere than to
    /// the OpenColor server.
    /// </summary>
    public class ChannelMapping : IChannelMappingProvider
    {
        public List<string> NonOpenColorChannels { get; } = new List<string>();

        public bool HasNonOpenColorActionTypes()
        {
            return NonOpenColorChannels.Count > 0;
        }

        public bool PreventSearchingOnOpenColorServer(string channelName)
        {
            return NonOpenColorChannels.Contains(channelName);
        }
    }
}
