/*
 * Builds multi-color profile tasks for an image against the color service held by the environment,
 * and either runs them to a finished profile or returns a task object for preview. Every path
 * starts with CreateData, which packs the image's CxF data, raster ink settings and XMP metadata
 * into fresh task data; when UseCxf allows, it also imports the CxF into the service. The
 * service's color list is then requested for the image ID when that import succeeded, and for the
 * project ID otherwise. The image's channel color names are matched against that list, filtered
 * through the channel mapping, sorted by print order and validated. RunProfileTask then makes a
 * preview profile in one call, or starts a high-resolution creation and polls it every 500 ms
 * until it finishes, fails or is cancelled. Preparation can rewrite channel and color names in
 * place by adding or removing the "Multi ICC: " prefix.
 */
using QUARORIO.CP;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Image;
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.McpProxy.Definitions;
using QUARORIO.CPTypes.StaticFct;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.SpotColors;
using QUARORIO.CPTypes.Classes;
using QUARORIO.Tools.QuarorioResult;
using System.Xml;
using System.Threading;

namespace QUARORIO.CP
{
    /// <summary>
    /// Keeps no state per call beyond the shared environment; each public call builds its own task
    /// data and task object.
    /// </summary>
    internal class McpTaskFactory : IOpenColorTaskFactory
    {
        #region fields

        /// <summary>
        /// Source of the service connection and the job temp folder, read on every call and never
        /// replaced after construction.
        /// </summary>
        private OpenColorServiceEnv _env;

        #endregion

        #region ctor

        /// <summary>
        /// The environment must not be null, because every task path later reads _env.Service or
        /// _env.JobTempFolder from it.
        /// </summary>
        public McpTaskFactory(OpenColorServiceEnv env)
        {
            _env = env;
        }

        #endregion

        #region IPoolTaskFactory Members
        
        /// <summary>
        /// Runs the shared preparation, then picks the profile kind from taskParams.HighRes, so
        /// taskParams must not be null. Only the high-resolution path uses taskParams.taskFace, for
        /// progress and cancellation.
        /// </summary>
        public MxnProfileResult RunProfileTask(IImage image, Guid projectId, string outputProfile, bool paperTintSimulation, 
            ChannelOrder.Method printOrderRule, bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMapping, ProfileTaskParams taskParams)
        {
            List<string> finalSupportedColorsList;
            // CreateData runs here and again inside the chosen creation method, so when UseCxf
            // holds, InkImport is called once for preparation and once more for creation.
            var result = RunProfileTaskPrepare(image, projectId, outputProfile, paperTintSimulation, printOrderRule
                , isCreateProfileOnlyForMultiICCChannels, channelMapping, out finalSupportedColorsList);
            // The prepared color list is ignored on error; it may be empty or partly filled at
            // that point.
            if (result.IsError)
                return result;

            if (!taskParams.HighRes)
            {
                return CreatePreviewProfile(image, projectId, finalSupportedColorsList, outputProfile, paperTintSimulation, printOrderRule);
            }

            return CreateHighResProfile(image, projectId, finalSupportedColorsList, outputProfile, paperTintSimulation, printOrderRule, taskParams.taskFace);
        }

        /// <summary>
        /// Same preparation as the overload above, but it always produces a preview profile,
        /// because it has no task parameters to request high resolution.
        /// </summary>
        public MxnProfileResult RunProfileTask(IImage image, Guid projectId, string outputProfile, bool paperTintSimulation,                         
                        ChannelOrder.Method printOrderRule, bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMapping)
        {
            List<string> finalSupportedColorsList;
            var result = RunProfileTaskPrepare(image, projectId, outputProfile, paperTintSimulation, printOrderRule
                , isCreateProfileOnlyForMultiICCChannels, channelMapping, out finalSupportedColorsList);
            if (result.IsError)
                return result;

            return CreatePreviewProfile(image, projectId, finalSupportedColorsList, outputProfile, paperTintSimulation, printOrderRule);
            
        }

        /// <summary>
        /// Validates the input, fetches the service's colors, normalizes the "Multi ICC: " prefix
        /// on channels, collects unique upper-case channel color names, and maps them to supported
        /// names. It then drops the colors the mapping keeps off the server and sorts the rest by
        /// print order. On success it returns a result built without a message, and the usable
        /// names are in finalSupportedColorsList.
        /// </summary>
        private MxnProfileResult RunProfileTaskPrepare(IImage image, Guid projectId, string outputProfile, bool paperTintSimulation,
                        ChannelOrder.Method printOrderRule, bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMapping, out List<string> finalSupportedColorsList)
        {
            // The out list is assigned before any return, so callers get an empty list rather than
            // null on the early error paths.
            finalSupportedColorsList = new List<string>();
            if (image == null || string.IsNullOrEmpty(outputProfile))
            {
                return new MxnProfileResult(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams);
            }

            // Building the task data can import the image's CxF into the service, and
            // cxfData.IsImported then decides which ID the color query uses.
            var mcpTask = CreateData(image, projectId);

            // get colors supported by service

            string errorMessage                     = null;
            // After a successful CxF import, colors are looked up under the image ID, because that
            // is where the imported inks live; otherwise the project ID is used.
            List<string> supportedColorsList        = GetSupportedColors(mcpTask.cxfData.IsImported ? mcpTask.imageId : projectId, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return new MxnProfileResult(errorMessage);
            }

            List<string> profileColorNames          = new List<string>();
            // Channel objects are changed in place inside this loop, so the renamed names stay on
            // the image after this method returns.
            foreach (IChannel ch in image.Channels)
            {
                if (_env.Service.IsOpenAPIV2)
                {
                    bool multiIccChecked = false;
                    if (mcpTask.cxfData.UseCxf && mcpTask.cxfData.IsImported)
                    {
                        // The prefix is added only when the last channel order method is
                        // BeepBeep_v15_x_and_higher, or is QUARORIOGracolData__Usage derived from
                        // a BeepBeep_v15_x_and_higher source.
                        if (image.LastChannelOrderCreationMethod ==
                            QUARORIO.CPTypes.Image.ChannelOrder.Method.BeepBeep_v15_x_and_higher
                            || (image.LastChannelOrderCreationMethodSrc ==
                                QUARORIO.CPTypes.Image.ChannelOrder.Method.BeepBeep_v15_x_and_higher &&
                                image.LastChannelOrderCreationMethod ==
                                QUARORIO.CPTypes.Image.ChannelOrder.Method.QUARORIOGracolData__Usage))
                        {
                            multiIccChecked = true;
                            // Only cmyk or unknown channels whose channel name exactly matches a
                            // service color (case-sensitive) get the prefix, on both the color
                            // name and the channel name. Example: channel "Cyan" with "Cyan" in
                            // the service list becomes "Multi ICC: Cyan".
                            if (ch.ColorDefinition.ColorType == colorType.cmyk ||
                                ch.ColorDefinition.ColorType == colorType.unknown)
                            {
                                bool cxFColorFound = supportedColorsList.Any(i => i.Equals(ch.ChannelName));
                                if (cxFColorFound)
                                {
                                    ch.ColorDefinition.ColorName = "Multi ICC: " + ch.ColorDefinition.ColorName;
                                    ch.ChannelName = "Multi ICC: " + ch.ChannelName;
                                }
                            }
                        }
                    }

                    // In every other case, cmyk or unknown channels lose the prefix when their
                    // unprefixed color name is not in the service list. The comparison is
                    // case-insensitive in the current culture. Example: "Multi ICC: Spot1" with no
                    // "Spot1" on the server reverts to "Spot1".
                    if (!multiIccChecked &&
                        (ch.ColorDefinition.ColorType == colorType.cmyk ||
                        ch.ColorDefinition.ColorType == colorType.unknown))
                    {
                        bool cxFColorFound = supportedColorsList.Any(i => i.Equals(ch.ColorDefinition.ColorName.Replace("Multi ICC: ", string.Empty), StringComparison.CurrentCultureIgnoreCase)); 
                        if (cxFColorFound == false)
                        {
                            ch.ColorDefinition.ColorName = ch.ColorDefinition.ColorName.Replace("Multi ICC: ", string.Empty);
                            ch.ChannelName = ch.ChannelName.Replace("Multi ICC: ", string.Empty);
                        }
                    }
                }

                // This skip comes after the prefix handling above, so non multi-ICC channels are
                // still renamed but are left out of the requested names.
                if (isCreateProfileOnlyForMultiICCChannels && ch.ColorDefinition.IsMultiICC == false)
                    continue;

                // The prefix is stripped for comparison, and names are stored upper-cased without
                // duplicates. Example: "Cyan" and "Multi ICC: CYAN" both become one entry, "CYAN".
                // Empty names are skipped.
                string colorCheck = ch.ColorDefinition.ColorName;
                colorCheck = colorCheck.Replace("Multi ICC: ", string.Empty);

                if (!string.IsNullOrEmpty(colorCheck))
                {
                    // add color only once. condition is case insensitive
                    if (!profileColorNames.Contains(colorCheck.ToUpper()))
                        profileColorNames.Add(colorCheck.ToUpper());
                }
            }

            // The helper fills finalSupportedColorsList from the service list and the requested
            // upper-case names; an empty result is reported as all colors unsupported.
            ColorspaceFromChannels.FillListOfSupportedColorsAndRenameChannelColorNamesIfNeeded(image, channelMapping, supportedColorsList,
                finalSupportedColorsList, profileColorNames);

            // check if res is empty
            if (finalSupportedColorsList.Count == 0)
                return new MxnProfileResult(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_AllColorsNotSupported);

            //select colors by filters set in color mapping

            // Check for missing colors from open color.
            // Conditions
            //      1.  The channel was mapped not to open color server.
            //      2.  The color does not exist on open color server.
            //      3.  A color (spot or CxF color) exists in listOfSupportedColors
            //          (for example, the request had a CxF with "050704 Illustron").
            if (finalSupportedColorsList != null && finalSupportedColorsList.Count > 0)
            {
                // Runs only when the mapping has action types other than the color server. Each
                // selected color is traced back to the first channel whose color name matches it
                // case-insensitively, and the mapping is asked about that channel's unprefixed
                // name, or about the color name itself when no channel matches.
                if (channelMapping.HasNonOpenColorActionTypes())
                {
                    // Removals are collected first and applied after the loop, because changing a
                    // List while enumerating it with foreach throws InvalidOperationException.
                    var colorsToRemove = new List<string>();
                    foreach (string colorName in finalSupportedColorsList)
                    {
                        string channelName = colorName;
                        foreach (IChannel imageChannel in image.Channels)
                        {
                            // ToLower uses the current culture; the break makes the first matching
                            // channel decide the name given to the mapping.
                            if (imageChannel.ColorDefinition.ColorName.ToLower().Equals(colorName.ToLower()))
                            {
                                channelName = imageChannel.ChannelName;
                                if (channelName.StartsWith("Multi ICC: "))
                                {
                                    channelName = channelName.Replace("Multi ICC: ", string.Empty);
                                }
                                break;
                            }
                        }

                        if (channelMapping.PreventSearchingOnOpenColorServer(channelName))
                        {
                            colorsToRemove.Add(colorName);
                        }
                    }

                    if (colorsToRemove.Count > 0)
                    {
                        foreach (var colorName in colorsToRemove)
                        {
                            // List.Remove drops only the first occurrence of an equal string.
                            finalSupportedColorsList.Remove(colorName);
                        }
                    }
                }
            }

            // Sort color names to send them to the OpenColor server in a correct order.
            if (finalSupportedColorsList != null)
            {
                // Sorted in place by the print order of the image's channels, so the server
                // receives colors in that order.
                ColorspaceFromChannels.SortColorNamesByPrintOrder(image.Channels, finalSupportedColorsList);
            }

            // validation check
            if (finalSupportedColorsList == null || 
                finalSupportedColorsList.Count == 0 ||
                finalSupportedColorsList.Exists(c => string.IsNullOrEmpty(c)))
            {
                return new MxnProfileResult(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams);
            }
            return new MxnProfileResult();
        }

        /// <summary>
        /// Returns an unstarted preview task, or null with errorMessage set when color lookup
        /// fails; here any message counts as failure.
        /// </summary>
        public ICPMcpProfileTask CreatePreviewTask(IImage image, Guid projectId, string outputGamut, bool paperTintSimulation, bool hasChannelMapping, out string errorMessage)
        {
            var mcpTask = CreateData(image, projectId);
            // The bool overload of GetProfileColors treats any color the service lacks as an
            // error, so colorNames is never partial here.
            mcpTask.colorNames = GetProfileColors(mcpTask.cxfData.IsImported ? mcpTask.imageId : projectId, image, hasChannelMapping, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return null;
            }
            mcpTask.projectId = projectId;
            mcpTask.outputGamut = outputGamut; 
            mcpTask.forPreview = true;
            mcpTask.paperTintSimulation = paperTintSimulation;

            return new CPMcpProfileTask(_env.Service, mcpTask);
        }

        /// <summary>
        /// Unlike the overload above, this one builds the task even when errorMessage is set.
        /// colorNames can then be null, or valid alongside a missing-inks warning, so callers must
        /// inspect both.
        /// </summary>
        public ICPMcpProfileTask CreatePreviewTask(IImage image, Guid projectId, IChannelMappingProvider channelMappingProvider, string outputProfileForPreview, bool paperTintSimulation, bool isOnlyPreviewRequired, out string errorMessage)
        {
            var mcpTask = CreateData(image, projectId);
            mcpTask.colorNames = GetProfileColors(mcpTask.cxfData.IsImported ? mcpTask.imageId : projectId, image, channelMappingProvider, isOnlyPreviewRequired, out errorMessage);
            mcpTask.projectId = projectId;
            mcpTask.outputGamut = outputProfileForPreview;
            mcpTask.forPreview = true;
            mcpTask.paperTintSimulation = paperTintSimulation;

            return new CPMcpProfileTask(_env.Service, mcpTask);
        }

        /// <summary>
        /// Returns the service's color names with errorMessage set to empty, or null with a
        /// localized message. The failure order is: empty ID, no service, no connection, no color
        /// reply, empty reply, then no colors in any group.
        /// </summary>
        private List<string> GetSupportedColors(Guid ocProject, out string errorMessage)
        {
            if (ocProject == Guid.Empty)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            // get colors supported by service
            if (_env.Service == null)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            // An empty or null reply to a project query with an empty filter is treated as no
            // connection to the service.
            if (string.IsNullOrEmpty(_env.Service.GetProjects(String.Empty)))
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_NoServiceConnection;
                return null;
            }

            // Asks for the colors available in the given project, which is the image ID after a
            // CxF import (see callers).
            McpColors mcpColors = _env.Service.GetColors(ocProject);
            if (mcpColors == null)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            // A null reply is reported as wrong parameters, while an empty reply is reported as no
            // service connection.
            if (mcpColors.IsEmpty)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_NoServiceConnection;
                return null;
            }

            // validate response
            List<McpColor> listOfSupportedColors = new List<McpColor>();
            // Names are combined in the order exact matches, then alternatives, then raster
            // fallbacks; duplicates across the groups are kept.
            listOfSupportedColors.AddRange(mcpColors.ColorsExactMatch);
            listOfSupportedColors.AddRange(mcpColors.ColorsAlternative);
            listOfSupportedColors.AddRange(mcpColors.ColorsRasterFallback);

            if (listOfSupportedColors.Count <= 0)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            List<string> response = new List<string>();
            foreach (McpColor color in listOfSupportedColors)
            {
                response.Add(color.Name);
            }

            errorMessage = string.Empty;
            return response;
        }


        /// <summary>
        /// Check connector server version if cxfData can be used ...
        /// </summary>
        public bool UseCxf(IImage image)
        {
            // Returns true only when the image has CxF definitions and is not a raster proof. Its
            // cxfData must also be non-empty XML that is not a childless cxfData root, and the
            // service and channel order method must qualify below.
            if (image.SourceImageDescription.CxFColorDefinitions.Count == 0)
                return false;

            string imageCxfData = image.SourceImageDescription.cxfData;

            if (image.ColorProcess.ProofType == ProofingType.RasterProof)
                return false;

            if (!String.IsNullOrEmpty(imageCxfData))
            {
                var xmlDoc = new XmlDocument();
                // Setting InnerXml parses the string, so malformed CxF data throws XmlException
                // out of UseCxf and out of CreateData.
                xmlDoc.InnerXml = imageCxfData;
                // A root named "cxfData" with no child nodes counts as no data. Example:
                // "<cxfData/>" returns false.
                if (xmlDoc.DocumentElement?.Name == "cxfData" &&
                    !new XmlDocument { InnerXml = imageCxfData }.DocumentElement.HasChildNodes)
                    return false;
            }
            else
                return false;

            // if Service is OpenApiV_2 check last ChannelOrder Method
            if (!_env.Service.IsOpenAPIV2 || (image.LastChannelOrderCreationMethod != ChannelOrder.Method.BeepBeep_v15_x_and_higher
                     && (image.LastChannelOrderCreationMethod != ChannelOrder.Method.QUARORIOGracolData__Usage ||
                image.LastChannelOrderCreationMethodSrc != ChannelOrder.Method.BeepBeep_v15_x_and_higher)
                     && (image.LastChannelOrderCreationMethod != ChannelOrder.Method.QUARORIOGracolData__Usage ||
                image.LastChannelOrderCreationMethodSrc != ChannelOrder.Method.QUARORIOGracolData__Generic_Data)))
            {
                // The service must be OpenAPIV2. The last method must be
                // BeepBeep_v15_x_and_higher, or QUARORIOGracolData__Usage with a source of
                // BeepBeep_v15_x_and_higher or QUARORIOGracolData__Generic_Data; any other
                // combination returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates fresh task data on every call; taskHash is taken from the new object's
        /// GetHashCode before any other field is set.
        /// </summary>
        private CPMcpProfileTaskData CreateData(IImage image, Guid projectId)
        {
            CPMcpProfileTaskData mcpTask = new CPMcpProfileTaskData();
            mcpTask.taskHash = mcpTask.GetHashCode();
            string imageCxfData = image.SourceImageDescription.cxfData;
            // Image ID and raw CxF data are always copied, but UseCxf and IsImported are set only
            // in the branch below.
            mcpTask.cxfData.ImageId = image.ID;
            mcpTask.cxfData.Data = imageCxfData;

            if (UseCxf(image))
            {
                mcpTask.cxfData.UseCxf = true;
                // The CxF is imported under the project ID string, and the boolean reply becomes
                // IsImported, which later redirects color lookups to the image ID.
                mcpTask.cxfData.IsImported = _env.Service.InkImport(mcpTask.cxfData, projectId.ToString());
            }

            mcpTask.jobTempFolderRoot = _env.JobTempFolder;
            
            // Set from the image's last channel order method; CreatePreviewProfile and
            // CreateHighResProfile overwrite it from their printOrderRule.
            mcpTask.preserveColorOrder = ChannelOrder.GetPreserveColorOrder4Val(image.LastChannelOrderCreationMethod);
            mcpTask.proofType = image.ColorProcess.ProofType;
            mcpTask.imageId = image.ID;

            // set inkconfigs
            InkConfigs inkConfigs = new InkConfigs
            {
                inkconfig = new List<InkConfig>()
            };
            // Ink configs are attached only for raster proofs. Channels without ScreenInfo are
            // left out, and ink names lose the "Multi ICC: " prefix. For other proof types,
            // inkConfigs is not assigned here.
            if (image.ColorProcess.ProofType == ProofingType.RasterProof)
            {
                foreach (IChannel ch in image.Channels)
                {
                    if (ch.ScreenInfo != null)
                    {
                        inkConfigs.inkconfig.Add(new InkConfig
                        {
                            RasterAngle = ch.ScreenInfo.ScreenAngle,
                            Name = ch.ColorDefinition.ColorName.Replace("Multi ICC: ", string.Empty),
                            RasterValue = ch.ScreenInfo.ScreenFreq
                        });
                    }
                }
                mcpTask.inkConfigs = inkConfigs;
            }

            // Only XMP-capable source descriptions supply profile creation metadata, which is
            // copied onto the task.
            if (image.SourceImageDescription is IXMPSourceImageDescription)
            {
                IDictionary<ImageXMPUtilities.XMPVendor, IDictionary<string, string>> cxfDefinitions;
                string profileCreationMetadata;
                ImageXMPUtilities.GetXmpColorDefinition(image.SourceImageDescription as IXMPSourceImageDescription, out cxfDefinitions, out profileCreationMetadata);
                mcpTask.creationMeatadata = profileCreationMetadata;
            }
                

            return mcpTask;
        }

        /// <summary>
        /// Collects the image's mapped channel colors, matches them to the service list, and sorts
        /// the result by print order. Unless only a preview is needed, it also builds a
        /// missing-inks message, which is returned together with a non-null list, so a set
        /// errorMessage does not always mean failure here.
        /// </summary>
        private List<string> GetProfileColors(Guid openColorProjectId, IImage image, IChannelMappingProvider channelMappingProvider, bool isOnlyPreviewRequired, out string errorMessage)
        {
            List<string> listOfSupportedColors = GetSupportedColors(openColorProjectId, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            if (listOfSupportedColors.Count <= 0)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            if (image == null)
            {
                errorMessage = QuarorioResultFactory.GetError(QuarorioResultType.CorruptedJob).UserMessage;
                return null;
            }

            if(image.Channels == null)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            Dictionary<string, IChannel> colorChannels = new Dictionary<string, IChannel>();
            List<string> spotColors = new List<string>();

            // When the child list and the channel list have the same non-zero count, channels are
            // indexed and the mapping is asked by color name. Otherwise the mapping is asked by
            // channel name, and channels without one are skipped.
            if (image.ReadOnlyChildsList.Count == image.Channels.Count && image.ReadOnlyChildsList.Count > 0)
            {
                for (int i = 0; i < image.Channels.Count; i++)
                {
                    IChannel currentChannel = image.Channels[i];

                    if (!currentChannel.Enabled || currentChannel.ColorDefinition == null)
                        continue;

                    string colorCheck = currentChannel.ColorDefinition.ColorName;

                    if (string.IsNullOrEmpty(colorCheck))
                        continue;

                    // The first channel wins for each upper-case color name, and later channels
                    // with the same name are ignored. The spot list may hold duplicates, which is
                    // harmless because it is only searched with Contains.
                    if (!channelMappingProvider.PreventSearchingOnOpenColorServer(colorCheck) && !colorChannels.ContainsKey(colorCheck.ToUpper()))
                        colorChannels.Add(colorCheck.ToUpper(), currentChannel);

                    // Spot colors are CxF database entries with both a path and a set name, or an
                    // exact "Custom" color not found in the database. These are exempt from the
                    // missing-inks warning.
                    if (currentChannel.ColorDefinition.FoundInDB &&
                        currentChannel.ColorDefinition.SpotColorDbType == SpotDbType.CxF &&
                        !String.IsNullOrEmpty(currentChannel.ColorDefinition.SpotColorDbPath) &&
                        !String.IsNullOrEmpty(currentChannel.ColorDefinition.SpotColorDbSetName))
                    {
                        spotColors.Add(colorCheck.ToUpper());
                    }
                    else if (!currentChannel.ColorDefinition.FoundInDB && colorCheck == "Custom")
                    {
                        spotColors.Add(colorCheck.ToUpper());
                    }
                }
            }
            else
            {
                // Same collection as the branch above, except that the mapping is asked about the
                // channel name, while keys and spot entries still use the upper-case color name.
                foreach (var channel in image.Channels)
                {
                    if (!channel.Enabled || channel.ColorDefinition == null ||
                        string.IsNullOrEmpty(channel.ColorDefinition.ColorName) ||
                        string.IsNullOrEmpty(channel.ChannelName))
                        continue;

                    if (!channelMappingProvider.PreventSearchingOnOpenColorServer(channel.ChannelName) && !colorChannels.ContainsKey(channel.ColorDefinition.ColorName.ToUpper()))
                        colorChannels.Add(channel.ColorDefinition.ColorName.ToUpper(), channel);


                    if (channel.ColorDefinition.FoundInDB &&
                        channel.ColorDefinition.SpotColorDbType == SpotDbType.CxF &&
                        !String.IsNullOrEmpty(channel.ColorDefinition.SpotColorDbPath) &&
                        !String.IsNullOrEmpty(channel.ColorDefinition.SpotColorDbSetName))
                    {
                        spotColors.Add(channel.ColorDefinition.ColorName.ToUpper());
                    }
                    else if (!channel.ColorDefinition.FoundInDB && channel.ColorDefinition.ColorName == "Custom")
                    {
                        spotColors.Add(channel.ColorDefinition.ColorName.ToUpper());
                    }
                }
            }

            List<string> finalSupportedColorsList = new List<string>();

            // Only the upper-case keys are requested from the helper, which fills
            // finalSupportedColorsList.
            ColorspaceFromChannels.FillListOfSupportedColorsAndRenameChannelColorNamesIfNeeded(image, channelMappingProvider, listOfSupportedColors,
                finalSupportedColorsList, new List<string>(colorChannels.Keys));


            // The missing-inks warning is built only when a full profile is needed; preview-only
            // calls skip it.
            if (!isOnlyPreviewRequired)
            {
                // A channel counts as unsupported when its current color name has no
                // case-insensitive invariant match in the final list.
                var unsupportedColors = colorChannels.Where(item =>
                !finalSupportedColorsList.Any(supportedColor => (String.Compare(supportedColor, item.Value.ColorDefinition.ColorName, StringComparison.InvariantCultureIgnoreCase) == 0 ))).ToArray();
                List<string> listOfAlertNotSupportedColor = new List<string>();
                foreach (var item in unsupportedColors)
                {
                    string colorName = item.Value.ColorDefinition.ColorName;
                    if (!spotColors.Contains(colorName.ToUpper()))
                    {
                        // A missing ink is kept out of the alert only when all three hold: the
                        // service is OpenAPIV2, the channel has a CxF definition, and the standard
                        // type is EventCxF.
                        if (!_env.Service.IsOpenAPIV2 || item.Value.CxFColorDefinition == null || image.ColorProcess.TypeOfStandardDefinition != StandardType.EventCxF)
                        {
                            listOfAlertNotSupportedColor.Add(colorName);
                        }
                    }
                }

                // One ink goes into the message directly, and several are joined with ", ".
                // Example: ["Orange", "Green"] gives "Orange, Green".
                if (listOfAlertNotSupportedColor.Count() == 1)
                {
                    errorMessage = String.Format(Localized.Resources.Properties.Resources.MCP_OpenColorProfileMissingInks, listOfAlertNotSupportedColor[0]);
                }
                else if (listOfAlertNotSupportedColor.Count() > 1)
                {
                    // Builds the same text as string.Join(", ", listOfAlertNotSupportedColor),
                    // with no separator after the last name.
                    string inks = string.Empty;
                    int count = listOfAlertNotSupportedColor.Count();
                    int i = 1;
                    foreach (var item in listOfAlertNotSupportedColor)
                    {
                        inks += item;
                        if (i < count)
                        {
                            inks += ", ";
                        }
                        i++;
                    }
                    errorMessage = String.Format(Localized.Resources.Properties.Resources.MCP_OpenColorProfileMissingInks, inks);
                }
            }

            // Sort color names to send them to the ColorPerfect server in a correct order.
            ColorspaceFromChannels.SortColorNamesByPrintOrder(image.Channels, finalSupportedColorsList);

            // An empty or invalid final list replaces any missing-inks message with WrongParams,
            // and null is returned.
            if (finalSupportedColorsList == null || finalSupportedColorsList.Count == 0)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }
            else if (finalSupportedColorsList.Exists(c => string.IsNullOrEmpty(c)))
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            return finalSupportedColorsList;
        }

        /// <summary>
        /// Stricter overload: if any requested color is missing from the service result, it returns
        /// null with that color named in errorMessage.
        /// </summary>
        private List<string> GetProfileColors(Guid openColorProjectId, IImage image, bool hasChannelMapping, out string errorMessage)
        {
            List<string> listOfSupportedColors = GetSupportedColors(openColorProjectId, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            if (image == null)
            {
                errorMessage = QuarorioResultFactory.GetError(QuarorioResultType.CorruptedJob).UserMessage;
                return null;
            }

            if(image.Channels == null)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            Dictionary<string, string> profileColorNames = new Dictionary<string, string>();
            foreach (IChannel ch in image.Channels)
            {
                if (!ch.Enabled || ch.ColorDefinition == null)
                    continue;

                string colorCheck = ch.ColorDefinition.ColorName;

                // With a channel mapping, only names carrying the "Multi ICC: " prefix are
                // requested, and the prefix is stripped; all other names are blanked and skipped.
                // Example: "Multi ICC: Violet" becomes "Violet", and "Cyan" is dropped. Without a
                // mapping, names are taken as they are.
                if (hasChannelMapping&&!String.IsNullOrEmpty(colorCheck))
                {
                    if (colorCheck.IndexOf("Multi ICC: ") == 0)
                        colorCheck = colorCheck.Substring("Multi ICC: ".Length, colorCheck.Length - "Multi ICC: ".Length);
                    else
                        { colorCheck = string.Empty; }
                }
                // The key is upper-cased for matching, and the value keeps the original casing for
                // the error message.
                if (!string.IsNullOrEmpty(colorCheck) && !profileColorNames.ContainsKey(colorCheck.ToUpper()))
                    profileColorNames.Add(colorCheck.ToUpper(), colorCheck);
            }

            List<string> finalSupportedColorsList = new List<string>();

            // No mapping provider is passed, so the helper matches only against the requested
            // names and the service list.
            ColorspaceFromChannels.FillListOfSupportedColorsAndRenameChannelColorNamesIfNeeded(image, null, 
                listOfSupportedColors, finalSupportedColorsList, new List<string>(profileColorNames.Keys));

            // A count mismatch means some requested color was not matched. Example: requested CYAN
            // and VIOLET, with final list ["Cyan"], gives counts 2 and 1; VIOLET is not found, so
            // "Violet" goes into the message.
            if (profileColorNames.Count != finalSupportedColorsList.Count)
            {
                // determine no supported color name and create error message
                string noSupportedColorName = string.Empty;
                foreach (string colorUpper in profileColorNames.Keys)
                {
                    // Find returns null when nothing matches, and IsNullOrEmpty treats that as
                    // unsupported; only the first missing name in key enumeration order is
                    // reported.
                    if (string.IsNullOrEmpty(finalSupportedColorsList.Find(s => s.ToUpper() == colorUpper)))
                    {
                        noSupportedColorName = profileColorNames[colorUpper];
                        break;
                    }
                }
                errorMessage = String.Format(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_ColorIsMissing, noSupportedColorName);
                return null;
            }

            // Sort color names to send them to the ColorPerfect server in a correct order.
            ColorspaceFromChannels.SortColorNamesByPrintOrder(image.Channels, finalSupportedColorsList);

            if (finalSupportedColorsList == null || finalSupportedColorsList.Count == 0)
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }
            else if (finalSupportedColorsList.Exists(c => string.IsNullOrEmpty(c)))
            {
                errorMessage = Localized.Resources.Properties.Resources.ErrMsg_McpCreate_WrongParams;
                return null;
            }

            return finalSupportedColorsList;
        }

        /// <summary>
        /// Builds fresh task data with the prepared names and creates the preview profile in a
        /// single synchronous call. It returns the service's user message on failure, or otherwise
        /// the finished profile.
        /// </summary>
        private MxnProfileResult CreatePreviewProfile(IImage image, Guid projectId, List<string> colorNames, string outputGamut, bool paperTintSimulation, ChannelOrder.Method printOrderRule)
        {
            CPMcpProfileTaskData mcpTask = CreateData(image, projectId);
            // Overrides the order value CreateData took from the image, so the caller's
            // printOrderRule decides color ordering.
            mcpTask.preserveColorOrder = ChannelOrder.GetPreserveColorOrder4Val(printOrderRule);
            mcpTask.colorNames = colorNames;
            mcpTask.projectId = projectId;
            mcpTask.outputGamut = outputGamut;
            mcpTask.forPreview = true;
            mcpTask.paperTintSimulation = paperTintSimulation;
            mcpTask.proofType = image.ColorProcess.ProofType;

            ICPMcpProfileTask mcpProfileTask = new CPMcpProfileTask(_env.Service, mcpTask);
            IQuarorioResult quarorioResult = mcpProfileTask.CreatePreviewProfile();
            if (!quarorioResult.Succeeded)
            {
                return new MxnProfileResult(quarorioResult.UserMessage);
            }

            return mcpProfileTask.FinishProfileCreation();
        }

        /// <summary>
        /// Starts a full-resolution profile creation on the service, then polls its status and
        /// reports progress through taskFace until the profile finishes, fails or the user aborts.
        /// </summary>
        private MxnProfileResult CreateHighResProfile(IImage image, Guid projectId, List<string> colorNames,
            string outputGamut, bool paperTintSimulation, ChannelOrder.Method printOrderRule, IProgress taskFace)
        {
            string imageName = image.Name;
            // The image's standard name serves as the initial progress text.
            string outputIntent = image.ColorProcess.StandardName;

            CPMcpProfileTaskData mcpTask = CreateData(image, projectId);

            mcpTask.preserveColorOrder = ChannelOrder.GetPreserveColorOrder4Val(printOrderRule);
            mcpTask.colorNames = colorNames;
            mcpTask.projectId = projectId;
            mcpTask.outputGamut = outputGamut;
            mcpTask.forPreview = false;
            mcpTask.paperTintSimulation = paperTintSimulation;

            ICPMcpProfileTask mcpProfileTask = new CPMcpProfileTask(_env.Service, mcpTask);

            // The progress value stays 0 throughout; only the text changes while polling.
            taskFace.ShowProgress(0, outputIntent);

            // A failed start returns at once with the service message, before any polling begins.
            IQuarorioResult quarorioResult = mcpProfileTask.StartProfileCreation();
            if (!quarorioResult.Succeeded)  //something wrong, no need to get checked
            {
                return new MxnProfileResult(quarorioResult.UserMessage);
            }

            bool running = true;

            // The loop ends only when the status reports completion, reports failure, or the user
            // aborts; it has no time limit.
            while (running)
            {
                // Waits 500 ms between status queries, so the service is polled about twice per
                // second.
                Thread.Sleep(500);

                string message = string.Empty;
                bool result = false;
                // check if profile creation is finished
                if (!mcpProfileTask.GetProfileCreationStatus(ref message, ref result, out string errorMsg))
                {
                    // A false status return means failure; an empty error text is replaced by the
                    // generic processing error.
                    if (string.IsNullOrEmpty(errorMsg))
                        return new MxnProfileResult(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_ProcessingError);

                    return new MxnProfileResult(errorMsg);
                }

                // result is filled by the status call and becomes true once creation is complete.
                if (result == true)
                    break;

                // if profile creation is not done yet
                bool aborted = false;

                // Shows the service message and any error text; the progress sink sets aborted
                // through the ref argument.
                taskFace.ShowProgress(0, message + errorMsg, ref aborted);
                if (aborted)
                {

                    // The service task is cancelled before the cancellation message is shown and
                    // returned as an error result.
                    mcpProfileTask.Cancel();

                    taskFace.ShowProgress(0, Localized.Resources.Properties.Resources.MCP_ServiceMessage_ProfileCalculationCancelled);
                    return new MxnProfileResult(Localized.Resources.Properties.Resources.MCP_ServiceMessage_ProfileCalculationCancelled);
                }
            }

            // Reached only after the status reports completion; FinishProfileCreation supplies the
            // final result.
            return mcpProfileTask.FinishProfileCreation();
        }

        #endregion
    }
}
