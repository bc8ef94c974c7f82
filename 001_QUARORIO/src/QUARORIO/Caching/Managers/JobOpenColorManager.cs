using System;
using System.Collections.Generic;
using System.Linq;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.Classes;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.SpotColors;
using QUARORIO.CPTypes.System;
using QUARORIO.McpProxy;

namespace QUARORIO.Caching.Managers
{
    /// <summary>
    /// Makes the OpenColor profiles of job images on the OpenColor server of their standard,
    /// applies them to the images and sends job reports to the standard's project.
    /// </summary>
    [Log("OpenColor")]
    public class JobOpenColorManager : TraceBase<JobOpenColorManager>
    {
        private readonly IWorkflowSystem _wfSystem;

        private readonly IJobOpenColorService _service;

        public JobOpenColorManager(IWorkflowSystem wfSystem, IJobOpenColorService service)
        {
            _wfSystem = wfSystem;
            _service = service;
        }

        public void StartProfileCreatorsForImage(IJob job, IImage image, string reservedFolder, ChannelOrder.Method printOrderMethod,
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule)
        {
            StartProfileCreators(job, image, reservedFolder, printOrderMethod, isCreateProfileOnlyForMultiICCChannels, channelMappingRule, new ProfileTaskParams());
        }

        public void StartHighResProfileCreatorsForImage(IJob job, IImage image, string reservedFolder, ChannelOrder.Method printOrderMethod,
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule, IProgress taskFace)
        {
            StartProfileCreators(job, image, reservedFolder, printOrderMethod, isCreateProfileOnlyForMultiICCChannels, channelMappingRule,
                new ProfileTaskParams { HighRes = true, taskFace = taskFace });
        }

        /// <summary>
        /// Sends the job's verification report to the project of each OpenColor image; the
        /// server's answers, empty when all were taken.
        /// </summary>
        public string SendReportToOpenColorService(IJob job)
        {
            List<string> answers = new List<string>();
            foreach (IImage image in job.Images)
            {
                StandardDetail detail = GetOpenColorStandard(image);
                if (detail == null)
                {
                    continue;
                }

                string errorMessage;
                IOpenColorConnection connection = _service.Connect(detail.MXNProperties.DatabaseConnection, out errorMessage);
                answers.Add(connection == null ? errorMessage
                    : connection.SendReportToOpenColorService(detail.MXNProperties.OpenColorProjectId, image.ID, job.VerificationReport));
            }

            return string.Join(Environment.NewLine, answers.Where(a => !string.IsNullOrEmpty(a)));
        }

        /// <summary>
        /// The image is proofed with a finished profile, and each channel of one of its CxF spot
        /// colours with the spot-colour database made for it (unless the mapping keeps the
        /// channel off the server). A failed result changes nothing.
        /// </summary>
        public void VisitJob(IJob job, IImage image, MxnProfileResult profileResult, IChannelMappingProvider cmp)
        {
            if (profileResult.IsError || profileResult.ProfilePath == null)
            {
                Trace(TraceLevels.Error, "No OpenColor profile for image " + image.Name + " of job " + job.ID + ": " + profileResult.ErrorMessage);
                return;
            }

            image.ColorProcess.UsedProfile = profileResult;
            if (profileResult.HasCxFError)
            {
                return;
            }

            foreach (SpotColorDbCalculateData spot in profileResult.SpotData)
            {
                foreach (IChannel channel in image.Channels.Where(c => string.Equals(c.ColorDefinition.ColorName, spot.Name, StringComparison.OrdinalIgnoreCase)
                    && (cmp == null || !cmp.PreventSearchingOnOpenColorServer(c.ChannelName))))
                {
                    channel.ColorDefinition.FoundInDB = true;
                    channel.ColorDefinition.SpotColorDbType = SpotDbType.CxF;
                    channel.ColorDefinition.SpotColorDbPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(profileResult.ProfilePath), spot.SpotColorDb3File);
                    channel.ColorDefinition.SpotColorDbSetName = spot.Name;
                }
            }
        }

        /// <summary>
        /// Makes the profile of an image of an OpenColor standard (in the reserved folder the
        /// service's connections use) and applies it to the image.
        /// </summary>
        private void StartProfileCreators(IJob job, IImage image, string reservedFolder, ChannelOrder.Method printOrderMethod,
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule, ProfileTaskParams taskParams)
        {
            StandardDetail detail = GetOpenColorStandard(image);
            if (detail == null)
            {
                return;
            }

            string errorMessage;
            IOpenColorConnection connection = _service.Connect(detail.MXNProperties.DatabaseConnection, out errorMessage);
            if (connection == null)
            {
                Trace(TraceLevels.Error, "No connection for image " + image.Name + " of job " + job.ID + ": " + errorMessage);
                return;
            }

            Trace(TraceLevels.Information, "Profile for image " + image.Name + " of job " + job.ID + " in " + reservedFolder);
            MxnProfileResult result = connection.Tasks.RunProfileTask(image, detail.MXNProperties.OpenColorProjectId, detail.MXNProperties.OutputProfile,
                image.ColorProcess.PaperTintSimulation, printOrderMethod, isCreateProfileOnlyForMultiICCChannels, channelMappingRule, taskParams);
            _service.VisitJob(job, image, result, channelMappingRule);
        }

        /// <summary>
        /// The standard detail of an image whose standard OpenColor defines; null for others.
        /// </summary>
        private StandardDetail GetOpenColorStandard(IImage image)
        {
            if (image.ColorProcess.TypeOfStandardDefinition != StandardType.OpenColor)
            {
                return null;
            }

            StandardDetail detail = _wfSystem.WorkflowPools.StdPool.GetStandardDetail(image.ColorProcess.StandardDetailID);
            return detail == null || string.IsNullOrEmpty(detail.MXN) ? null : detail;
        }
    }
}
