/*
 * Declares two RunProfileTask overloads that return a finished MxnProfileResult directly; the
 * second differs only in lacking the ProfileTaskParams argument. The two CreatePreviewTask
 * overloads instead return an ICPMcpProfileTask for the caller to drive, with an out error
 * message.
 */
using System;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Classes;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;

namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// Makes OpenColor profiles for images, at once or as tasks the caller drives.
    /// </summary>
    public interface IOpenColorTaskFactory
    {
        MxnProfileResult RunProfileTask(IImage image, Guid projectId, string outputProfile, bool paperTintSimulation,
            ChannelOrder.Method printOrderRule, bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMapping, ProfileTaskParams taskParams);

        MxnProfileResult RunProfileTask(IImage image, Guid projectId, string outputProfile, bool paperTintSimulation,
            ChannelOrder.Method printOrderRule, bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMapping);

        /// <summary>
        /// Takes only a flag saying whether there is channel mapping; the other overload takes the
        /// mapping provider itself and an only-preview flag.
        /// </summary>
        ICPMcpProfileTask CreatePreviewTask(IImage image, Guid projectId, string outputGamut, bool paperTintSimulation, bool hasChannelMapping, out string errorMessage);

        ICPMcpProfileTask CreatePreviewTask(IImage image, Guid projectId, IChannelMappingProvider channelMappingProvider, string outputProfileForPreview,
            bool paperTintSimulation, bool isOnlyPreviewRequired, out string errorMessage);
    }
}
