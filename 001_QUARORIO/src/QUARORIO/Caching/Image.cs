/*
 * Settable image of a proof job. Each new instance gets a fresh random ID and empty Channels and
 * ReadOnlyChildsList lists; the other references stay null until set.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.Caching
{
    /// <summary>
    /// An image of a proof job, with its channels, source description and colour process.
    /// </summary>
    public class Image : IImage
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public CleanupBackupParams ImageFileCleanupBackupParams { get; set; }

        public Sharpening SharpeningParameters { get; set; }

        public IRipProperties RipProperties { get; set; }

        /// <summary>
        /// Get-only, so callers fill this one list in place, in print order, instead of replacing
        /// it.
        /// </summary>
        public IList<IChannel> Channels { get; } = new List<IChannel>();

        /// <summary>
        /// Settable, unlike Channels, so a new list replaces the separation files as a whole.
        /// </summary>
        public IReadOnlyList<IImage> ReadOnlyChildsList { get; set; } = new List<IImage>();

        public ChannelOrder.Method LastChannelOrderCreationMethod { get; set; }

        public ChannelOrder.Method LastChannelOrderCreationMethodSrc { get; set; }

        public ISourceImageDescription SourceImageDescription { get; set; }

        public IColorProcess ColorProcess { get; set; }
    }
}
