using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorProcessing;

namespace QUARORIO.CPTypes.StaticFct
{
    /// <summary>
    /// Matches the colours of an image's channels with the colours an OpenColor server supports.
    /// </summary>
    public static class ColorspaceFromChannels
    {
        private const string MultiIccPrefix = "Multi ICC: ";

        /// <summary>
        /// Adds to the result, once each, the server's spelling of every wanted colour it supports
        /// (compared ignoring case), and gives the channels of that colour the server's spelling,
        /// except channels the mapping keeps off the server.
        /// </summary>
        public static void FillListOfSupportedColorsAndRenameChannelColorNamesIfNeeded(IImage image, IChannelMappingProvider channelMapping,
            List<string> supportedColors, List<string> result, List<string> wantedColors)
        {
            foreach (string wanted in wantedColors)
            {
                string supported = supportedColors.Find(s => string.Equals(s, wanted, StringComparison.OrdinalIgnoreCase));
                if (supported == null || result.Contains(supported))
                {
                    continue;
                }

                result.Add(supported);
                foreach (IChannel channel in image.Channels)
                {
                    string name = channel.ColorDefinition == null ? null : channel.ColorDefinition.ColorName;
                    bool prefixed = name != null && name.StartsWith(MultiIccPrefix);
                    if (name != null && string.Equals(prefixed ? name.Substring(MultiIccPrefix.Length) : name, supported, StringComparison.OrdinalIgnoreCase)
                        && (channelMapping == null || !channelMapping.PreventSearchingOnOpenColorServer(channel.ChannelName)))
                    {
                        channel.ColorDefinition.ColorName = (prefixed ? MultiIccPrefix : string.Empty) + supported;
                    }
                }
            }
        }

        /// <summary>
        /// Orders the colour names as the channels of those colours print; names no channel has
        /// go last, in their order.
        /// </summary>
        public static void SortColorNamesByPrintOrder(IList<IChannel> channels, List<string> colorNames)
        {
            List<string> plainNames = channels.Select(c => c.ColorDefinition == null || c.ColorDefinition.ColorName == null ? string.Empty
                : c.ColorDefinition.ColorName.Replace(MultiIccPrefix, string.Empty).ToUpperInvariant()).ToList();
            List<string> sorted = colorNames.OrderBy(n =>
            {
                int index = plainNames.IndexOf(n.Replace(MultiIccPrefix, string.Empty).ToUpperInvariant());
                return index < 0 ? int.MaxValue : index;
            }).ToList();
            colorNames.Clear();
            colorNames.AddRange(sorted);
        }
    }
}
