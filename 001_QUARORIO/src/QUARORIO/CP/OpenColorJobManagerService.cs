/*
 * Exposes OpenColor job operations by forwarding them to a job manager that is handed this
 * service. It also checks whether an image's OpenColor profile lags behind its project on the
 * server. The profile-creator and report calls pass their arguments through unchanged, and the
 * creator calls add the reserved OpenColor profiles folder from the system defaults as the target
 * path. The check walks from the image's color process to its standard detail, connects with that
 * detail's database connection, loads the project and compares change dates.
 */
using System;
using QUARORIO.Caching;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.Dialogs;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Classes;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.QuarorioResult;
using static QUARORIO.CPTypes.Image.ChannelOrder;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.System;
using QUARORIO.McpProxy;

namespace QUARORIO.CP
{
	public class OpenColorJobManagerService : OpenColorService, IJobOpenColorService
	{
		#region Fields

		/// <summary>
		/// OpenColor Job Manager.
		/// </summary>
		private QUARORIO.Caching.Managers.JobOpenColorManager _jobOpenColorManager;

		protected IWorkflowSystem _wfSystem;

		#endregion

		#region Constructors
		/// <summary>
		/// The base service receives the product serial number as its dongle id and the workflow
		/// system's common database, so connections built here read and write service info through
		/// that database.
		/// </summary>
		public OpenColorJobManagerService(IWorkflowSystem wfSystem, ICPSystemDefaults systemDefaults) 
            : base(systemDefaults, wfSystem.ProductInfo.UintSerNumber, wfSystem.SystemDB.DBCommon)
		{
			_wfSystem = wfSystem;
            // Created after _wfSystem is assigned, because it receives both the workflow system
            // and this service instance.
            _jobOpenColorManager = new QUARORIO.Caching.Managers.JobOpenColorManager(_wfSystem, this);
        }
		#endregion

		#region IOpenColorService methods
		public void StartProfileCreatorsForImage(IJob job, IImage image, Method printOrderMethod,
		bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule)
		{
			_jobOpenColorManager.StartProfileCreatorsForImage(job, 
				image, 
				_systemDefaults.OpenColorProfilesReservedFolderPath, 
				printOrderMethod,
				isCreateProfileOnlyForMultiICCChannels,
				channelMappingRule);
		}

        public void StartHighResProfileCreatorsForImage(IJob job, IImage image, Method printOrderMethod, 
            bool isCreateProfileOnlyForMultiICCChannels, IChannelMappingProvider channelMappingRule,
            IProgress taskFace)
        {
            _jobOpenColorManager.StartHighResProfileCreatorsForImage(job,
                image,
                _systemDefaults.OpenColorProfilesReservedFolderPath,
                printOrderMethod,
                isCreateProfileOnlyForMultiICCChannels,
                channelMappingRule,
                taskFace);
        }

        public string SendReportToOpenColorService(IJob job)
		{
			return _jobOpenColorManager.SendReportToOpenColorService(job);
		}

		public void VisitJob(IJob job, IImage image, MxnProfileResult profileResult, IChannelMappingProvider cmp)
		{
			_jobOpenColorManager.VisitJob(job, image, profileResult, cmp);
		}

		#endregion

        /// <summary>
        /// Returns true only when every step succeeds: the image uses an OpenColor standard with an
        /// MXN profile, its standard detail exists and has MXN data, the connection test passes,
        /// the project is found, the dates differ, and UseCxf is false for the image. Any earlier
        /// failure returns false, and errorMessage is filled only by a failed connection or by
        /// GetProject.
        /// </summary>
        public bool IsThereLastChangeOfOpenColorStandard(IImage image, out string errorMessage)
		{
			errorMessage = string.Empty;

			if (image.ColorProcess.TypeOfStandardDefinition != StandardType.OpenColor) {
				return false;
			}

			var mxnProfile = image.ColorProcess.UsedProfile as IMXN;

			if (mxnProfile == null) {
				return false;
			}

			if (image.ColorProcess.StandardDetailID == Guid.Empty) {
				return false;
			}

			var standarDetail = _wfSystem.WorkflowPools.StdPool.GetStandardDetail(image.ColorProcess.StandardDetailID);

			if (standarDetail == null) {
				return false;
			}

			if (String.IsNullOrEmpty(standarDetail.MXN)) {
				return false;
			}

            IOpenColorConnection connection;
            // TryConnect also tests the connection, so a service that can be built but does not
            // answer correctly ends here with its user message.
            var result = TryConnect(standarDetail.MXNProperties.DatabaseConnection, out connection);

            if (!result.Succeeded)
            {
                errorMessage = result.UserMessage;
                return false;
            }

            var standardOpenColorProject = connection.GetProject(standarDetail.MXNProperties.OpenColorProjectId, out errorMessage);

			if (standardOpenColorProject == null) {
				return false;
			}

            // Bridges the MCP service's database requests to _dbCommon: dbReadInfo returns the
            // stored value or an empty string, dbWriteInfo stores a non-null token, and any other
            // action returns an empty string.
            var refs = new McpService.DbOperationDelegate((action, id, key, token) =>
            {
                if (action == "dbReadInfo")
                {
                    _dbCommon.ReadDbInfo(id, key, out token);
                    return token ?? String.Empty;
                }
                else if (action == "dbWriteInfo")
                {
                    if (token != null)
                    {
                        _dbCommon.WriteDbInfo(id, key, token);
                    }
                }
                return String.Empty;
            });

            var isCxf = new McpTaskFactory(new OpenColorServiceEnv(
                    new McpService(standarDetail.MXNProperties.DatabaseConnection, _dongleId, refs), 
                    _systemDefaults.OpenColorProfilesReservedFolderPath))
                .UseCxf(image);

			// Example: the project's LastChange differs from the profile's LastChangeDate and
			// UseCxf is false, so the result is true; if UseCxf is true, the result is false even
			// though the dates differ.
			return standardOpenColorProject.LastChange != mxnProfile.LastChangeDate && !isCxf;
		}
	}
}
