using QUARORIO.CPTypes.ColorDefinition;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A colour channel of an image.
    /// </summary>
    public interface IChannel
    {
        string ChannelName { get; set; }

        bool Enabled { get; }

        /// <summary>
        /// The screen of the channel in a raster proof; null when it has none.
        /// </summary>
        ScreenInfo ScreenInfo { get; }

        /// <summary>
        /// The CxF document of the channel's colour; null when the image has none for it.
        /// </summary>
        string CxFColorDefinition { get; }

        ColorDefinition ColorDefinition { get; }
    }
}
