using QUARORIO.CPTypes.Image;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// An image of a job.
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// The image's file name.
        /// </summary>
        string Name { get; }

        CleanupBackupParams ImageFileCleanupBackupParams { get; }

        Sharpening SharpeningParameters { get; }

        IRipProperties RipProperties { get; }
    }
}
