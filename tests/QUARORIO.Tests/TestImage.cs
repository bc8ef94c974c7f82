/*
 * Builds job images for tests: New gives a named image with a default source description and
 * colour process, and Add appends enabled channels and returns the image so calls can be chained.
 */
using QUARORIO.Caching;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.Tests
{
    /// <summary>
    /// Fills a job image as the workflow hands it on: channels, source description and colour process.
    /// </summary>
    public static class TestImage
    {
        /// <summary>
        /// With no process given, the image gets an EventCxF standard called "Standard".
        /// </summary>
        public static Image New(ColorProcess process = null, SourceImageDescription description = null)
        {
            return new Image
            {
                Name = "page.tif", LastChannelOrderCreationMethod = ChannelOrder.Method.BeepBeep_v15_x_and_higher,
                SourceImageDescription = description ?? new SourceImageDescription(),
                ColorProcess = process ?? new ColorProcess { TypeOfStandardDefinition = StandardType.EventCxF, StandardName = "Standard" },
            };
        }

        public static Image Add(this Image image, string name, colorType type)
        {
            // The channel and its colour definition share one name.
            image.Channels.Add(new Channel { ChannelName = name, Enabled = true, ColorDefinition = new ColorDefinition { ColorName = name, ColorType = type } });
            return image;
        }
    }
}
