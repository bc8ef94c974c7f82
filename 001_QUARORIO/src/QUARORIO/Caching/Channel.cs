/*
 * Settable implementation of IChannel; where the interface only reads a property, this class adds
 * the setter.
 */
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorDefinition;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A colour channel of an image.
    /// </summary>
    public class Channel : IChannel
    {
        public string ChannelName { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Left null for a channel without a screen.
        /// </summary>
        public ScreenInfo ScreenInfo { get; set; }

        public string CxFColorDefinition { get; set; }

        public ColorDefinition ColorDefinition { get; set; }
    }
}
