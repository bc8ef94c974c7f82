using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// The OpenColor service of the job workflow: profiles for a job's images, reports, and
    /// whether an image's OpenColor standard changed online.
    /// </summary>
    public interface IJobOpenColorService : IOpenColorService
    {
        void StartProfileCreatorsForImage(IJob job, IImage image, ChannelOrder.Method printOrderMethod,
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule);

        void StartHighResProfileCreatorsForImage(IJob job, IImage image, ChannelOrder.Method printOrderMethod,
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule, IProgress taskFace);

        string SendReportToOpenColorService(IJob job);

        void VisitJob(IJob job, IImage image, MxnProfileResult profileResult, IChannelMappingProvider cmp);

        bool IsThereLastChangeOfOpenColorStandard(IImage image, out string errorMessage);
    }
}
