using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// An image of a job.
    /// </summary>
    public interface IImage : IJobElement
    {
        Guid ID { get; }

        /// <summary>
        /// The image's file name.
        /// </summary>
        string Name { get; }

        CleanupBackupParams ImageFileCleanupBackupParams { get; }

        Sharpening SharpeningParameters { get; }

        IRipProperties RipProperties { get; }

        /// <summary>
        /// The colour channels, in print order.
        /// </summary>
        IList<IChannel> Channels { get; }

        /// <summary>
        /// The separation files of the image, when each channel comes from one.
        /// </summary>
        IReadOnlyList<IImage> ReadOnlyChildsList { get; }

        ChannelOrder.Method LastChannelOrderCreationMethod { get; }

        /// <summary>
        /// The method the last channel order was derived from.
        /// </summary>
        ChannelOrder.Method LastChannelOrderCreationMethodSrc { get; }

        ISourceImageDescription SourceImageDescription { get; }

        IColorProcess ColorProcess { get; }
    }
}
