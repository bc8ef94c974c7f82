/*
 * Decides whether a workflow or inspection job must go to a remote proofing site and, when it
 * must, uploads it through the export/import engine. IsRemoteJob filters by job type and asks
 * IsJobUploadRequired whether the image's process definition, or failing that the frame workflow,
 * requests export. CheckRemoteProofing resolves the target site from the same settings.
 * SendUploadJob then validates and renames the job, and GetExportImportJob builds the upload task.
 * The job is then marked RemoteProofing in the database unless it is printed locally first. Jobs
 * with no stored name get an upload name with a four-digit counter kept in the database.
 */
using System;
using System.Collections.Generic;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Caching.Interfaces;
using QUARORIO.Caching.Managers;
using QUARORIO.CP.Validation;
using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.Db;
using QUARORIO.Interfaces.QuarorioResult;
using QUARORIO.Nesting;
using QUARORIO.Types;
using IQuarorioResult = QUARORIO.Interfaces.QuarorioResult.IQuarorioResult;

namespace QUARORIO.CP.Remote
{
    [Log("RemoteService")]
    public class ColorProofRemoteService : TraceBase<ColorProofRemoteService>, IRemoteService
    {
        /// <summary>
        /// Supplies the database, validation system, remote site pool and export/import engine that
        /// every step uses.
        /// </summary>
        private IExportImportSystem _cpSystem;

        public ColorProofRemoteService(IExportImportSystem CPSystem)
        {
            _cpSystem = CPSystem;
        }

        public bool IsRemoteJob(IJob job, IImage img, IWorkflow frameWf)
        {
            // Only workflow and inspection jobs can be remote; every other job type returns false
            // without looking at the image.
            if (job.JobType != JobType.WorkflowJob && job.JobType != JobType.InspectionJob)
            {
                return false;
            }

            return IsJobUploadRequired(img, frameWf);
        }

        /// <summary>
        /// jobState changes only on the path that marks the job RemoteProofing; every early return
        /// and every error leaves it as the caller passed it. Exceptions inside the try block come
        /// back as a failed result rather than being thrown.
        /// </summary>
        public IQuarorioResult CheckRemoteProofing(IJob job, IImage img, IWorkflow frameWf, INestingTemplate template, ref PrintStatus jobState)
        {
            this.Trace(TraceLevels.General1, "client: UploadWorkflowJobToRemoteSiteIfNeeded ");

            // PassThrough jobs skip remote proofing entirely and report success.
            if (job.State == PrintStatus.PassThrough)
            {
                return QuarorioResultFactory.GetSuccess();
            }

            if (job.NestingTemplateID != Guid.Empty)
            {
                // Don't start collaboration if this NCT creates several jobs, it should trigger the begining of the collaboration
                return QuarorioResultFactory.GetSuccess();
            }

            try
            {
                // The site identifiers start empty. If no branch below fills one, SendUploadJob
                // fails with the missing-details error. That happens when img or frameWf is null,
                // or when the process site has ExportJobForRemoteProofing turned off.
                Guid remoteSiteID = Guid.Empty;
                string remoteSiteName = string.Empty;
                bool customRemoteSite = false;
                bool isLocalSoftProof = false;
                if (img != null && frameWf != null)
                {
                    if (img.SourceImageDescription != null && img.SourceImageDescription.ProcessDefinition != null && img.SourceImageDescription.ProcessDefinition.RemoteSite != null)
                    {
                        if (img.SourceImageDescription.ProcessDefinition.RemoteSite.ExportJobForRemoteProofing)
                        {
                            // The process definition resolves the site in a fixed order: explicit
                            // ID, then name, then a custom FTP target (URL and user name both
                            // set), then a network location, and only then the frame workflow's
                            // site ID. Custom targets carry no ID or name, only the
                            // customRemoteSite flag.
                            if (img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteID != Guid.Empty)
                            {
                                remoteSiteID = img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteID;
                            }
                            else if (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteName))
                            {
                                remoteSiteName = img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteName;
                            }
                            else if (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.FtpServerUrl)
                                && !string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.FtpUserName))
                            {
                                customRemoteSite = true;
                            }
                            else if (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.NetworkLocation))
                            {
                                customRemoteSite = true;
                            } else
                            {
                                remoteSiteID = frameWf.RemoteSiteId;
                            }
                            // Printing locally before export applies only when the workflow has no
                            // nesting template or the template's strategy places a single image.
                            // Because of the short-circuit, template is read only when a nesting
                            // template is set.
                            isLocalSoftProof = img.SourceImageDescription.ProcessDefinition.RemoteSite.PrintOnLocalPrinterBeforeExporting && (frameWf.NestingTemplate == Guid.Empty || template.Strategy.IsSingleImage);
                            string frameWorkflowName = ((IWorkflowElement)frameWf).Name;
                        }
                    }
                    else if (frameWf.ExportJobForRemoteProofing)
                    {
                        // This branch is reached only when the image has no process-level remote
                        // site, so the workflow's own settings decide; here any nesting template
                        // rules out local printing.
                        remoteSiteID = frameWf.RemoteSiteId;
                        isLocalSoftProof = frameWf.PrintOnLocalPrinterBeforeExporting && frameWf.NestingTemplate == Guid.Empty;
                        string frameWorkflowName = ((IWorkflowElement)frameWf).Name;
                    }
                }
                // A failed upload returns before the job state is touched.
                IQuarorioResult sendResult = this.SendUploadJob(job, remoteSiteID, remoteSiteName, customRemoteSite);
                if (!sendResult.Succeeded)
                {
                    return sendResult;
                }

                // When the job prints locally before export, its state stays as it was. Otherwise
                // it becomes RemoteProofing both in the caller's variable and in the database.
                if (!isLocalSoftProof)
                {
                    jobState = PrintStatus.RemoteProofing;
                    _cpSystem.SystemDB.DBCommon.SetJobState(job.ID, (int)jobState, string.Empty);
                }
            }
            catch (Exception ex)
            {
                return QuarorioResultFactory.GetErrorFromException(ex);
            }
            return QuarorioResultFactory.GetSuccess();
        }

        private IQuarorioResult SendUploadJob(IJob job, Guid remoteSiteID, string remoteSiteName, bool customRemoteSite)
        {
            this.Trace(TraceLevels.General1, "client: SendUploadJob ");
            // With no ID, no name and no custom flag there is no site to target, so the call fails
            // before validation runs.
            if (remoteSiteID == Guid.Empty && string.IsNullOrEmpty(remoteSiteName) && !customRemoteSite)
            {
                return QuarorioResultFactory.GetCustomError("Remote site details are missing.");
            }

            try
            {
                IQuarorioResult result;
                bool isError = false;
                IList<IValidatorResult<IJobElement>> patchRes = new List<IValidatorResult<IJobElement>>();
                IQuarorioResult customResult = QuarorioResultFactory.GetSuccess();

                // Full job validation runs first; the upload goes ahead only if the call itself
                // succeeded and isError stayed false.
                result = JobManager.CompleteValidation(job, false, _cpSystem.ValidationSystem, ref isError, ref patchRes, ref customResult);
                if (result.Succeeded && !isError)
                {
                    IJob jobPreValidation = null;
                    string originalName = string.Empty;
                    // The name comes from the job as stored in the database, not from the
                    // in-memory job. If the job is not found, the empty name makes CreateJobName
                    // generate a numbered one.
                    _cpSystem.SystemDB.DBGUI.ReadJob(job.ID, out jobPreValidation);
                    if (jobPreValidation != null)
                    {
                        originalName = jobPreValidation.Name;
                    }
                    // Renames the in-memory job, which is the same object placed into the upload
                    // task, so the task carries the prefixed name.
                    job.Name = CreateJobName(originalName);
                    IExportImportJob exportImportJob = GetExportImportJob(job, remoteSiteID, remoteSiteName);
                    _cpSystem.ExportImportEngine.UploadTask(exportImportJob);
                }
                else
                {
                    this.Trace(TraceLevels.Errors, "client: SendUploadJob complete validation has error");
                    if (!result.Succeeded) return result;

                    // When the validation call succeeded but flagged an error, the returned error
                    // carries the user message of the first error among customResult's nested
                    // results.
                    return QuarorioResultFactory.GetCustomError(new List<IQuarorioResult>(customResult.NestedResults).Find(r => r.IsError).UserMessage);
                }
            }
            catch (Exception ex)
            {
                this.Trace(TraceLevels.Errors, "client: SendUploadJob exception occured " + ex.Message);
                return QuarorioResultFactory.GetErrorFromException(ex);
            }
            return QuarorioResultFactory.GetSuccess();
        }

        /// <summary>
        /// Looks the site up by ID first, and by name only when no ID is given. A custom FTP or
        /// network target, or a lookup that finds nothing, takes fallback settings: no ID or name,
        /// no password, modification disabled after import, and embedded color management.
        /// </summary>
        private IExportImportJob GetExportImportJob(IJob job, Guid remoteSiteID, string remoteSiteName)
        {
            IGMGRemoteSite remoteSite = null;
            if (remoteSiteID != Guid.Empty)
            {
                remoteSite = _cpSystem.RemoteSitePool.GetRemoteSite(remoteSiteID);
            }
            else if (!string.IsNullOrEmpty(remoteSiteName))
            {
                remoteSite = _cpSystem.RemoteSitePool.GetRemoteSiteByName(remoteSiteName);
            }

            IExportImportJob exportImportJob = _cpSystem.ExportImportEngine.CreateExportImportJob();

            exportImportJob.FullProofProfileRequired = true;

            if (remoteSite != null)
            {
                exportImportJob.RemoteSiteID = remoteSite.ID;
                exportImportJob.RemoteSiteName = remoteSite.Name;
                exportImportJob.UsePasswordProtection = remoteSite.PasswordProtection;
                exportImportJob.DisableModificationAfterJobImport = remoteSite.ReadOnlyJobAndImageSettings;
                // EmbeddedUseCase is true only when the site's color management is Embedded.
                exportImportJob.EmbeddedUseCase = remoteSite.ColorManagement == QUARORIO.CPTypes.ColorManagementType.Embedded ? true : false;
            }
            else
            {
                exportImportJob.RemoteSiteID = Guid.Empty;
                exportImportJob.RemoteSiteName = string.Empty;
                exportImportJob.UsePasswordProtection = false;
                exportImportJob.DisableModificationAfterJobImport = true;
                exportImportJob.EmbeddedUseCase = true;
            }

            exportImportJob.ImportExportJob = job;
            // The job itself gets the same embedded flag as the task, including the fallback value
            // true.
            exportImportJob.ImportExportJob.IsEmbedded = exportImportJob.EmbeddedUseCase;

            // The password is copied only for a resolved site that requires protection; the
            // fallback path never sets one.
            if (exportImportJob.UsePasswordProtection && remoteSite != null)
            {
                exportImportJob.Password = remoteSite.Password;
            }

            return exportImportJob;
        }

        /// <summary>
        /// Resolves the site like CheckRemoteProofing, but an ID or name counts only if the remote
        /// site pool returns a site for it. FTP and network targets count on their strings alone,
        /// and there is no fallback to the workflow's site ID. The workflow flag is consulted only
        /// when the image has no process-level remote site, so a process site with export off
        /// returns false even if the workflow requests export.
        /// </summary>
        private bool IsJobUploadRequired(IImage img, IWorkflow frameWf)
        {
            return
                // validate that in the workflow or process we have an RemoteSite defined even if only one
                (img.SourceImageDescription != null && img.SourceImageDescription.ProcessDefinition != null && img.SourceImageDescription.ProcessDefinition.RemoteSite != null
                    && ((img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteID != Guid.Empty && _cpSystem.RemoteSitePool.GetRemoteSite(img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteID) != null)
                            || (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteName) && _cpSystem.RemoteSitePool.GetRemoteSiteByName(img.SourceImageDescription.ProcessDefinition.RemoteSite.RemoteSiteName) != null)
                            || (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.FtpServerUrl)
                                && !string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.FtpUserName))
                            || (!string.IsNullOrEmpty(img.SourceImageDescription.ProcessDefinition.RemoteSite.NetworkLocation)))
                    && img.SourceImageDescription.ProcessDefinition.RemoteSite.ExportJobForRemoteProofing)
                ||

                ((img.SourceImageDescription == null || img.SourceImageDescription.ProcessDefinition == null || img.SourceImageDescription.ProcessDefinition.RemoteSite == null)
                    && frameWf.ExportJobForRemoteProofing);
        }

        /// <summary>
        /// Prefixes the stored name, so "Brochure" becomes "RemoteWorkflow_Brochure". An empty name
        /// becomes "RemoteWorkflow_Job_" plus the next counter value, such as
        /// "RemoteWorkflow_Job_0042".
        /// </summary>
        private string CreateJobName(string existingJobName)
        {
            if (string.IsNullOrEmpty(existingJobName))
            {
                return "RemoteWorkflow_Job_" + GetNextUniqueUploadJobID();
            }

            return "RemoteWorkflow_" + existingJobName;
        }

        private string GetNextUniqueUploadJobID()
        {
            string sID = string.Empty;
            int iID = 0;
            // The ceiling of 10^4 = 10000 keeps every ID within four digits.
            int maxIDValue = (int)Math.Pow(10, 4);

            // A missing or empty stored value starts the counter from 0, so the first ID issued is
            // 1. A non-numeric value makes Convert.ToInt32 throw, which SendUploadJob turns into
            // an error result.
            if (_cpSystem.SystemDB.DBCommon.ReadDbInfo("UniqueID", "UploadID", out sID) && !string.IsNullOrEmpty(sID))
            {
                iID = Convert.ToInt32(sID);
            }

            iID++;

            // Wraps to 1 rather than 0: a stored 9999 becomes 10000 here and is reset to 1, giving
            // "0001".
            if (iID >= maxIDValue)
            {
                iID = 1;
            }

            // The new value is written back before it is returned, so the next call continues from
            // it.
            _cpSystem.SystemDB.DBCommon.WriteDbInfo("UniqueID", "UploadID", iID.ToString());

            // Pads to four digits, so 42 becomes "0042".
            return iID.ToString().PadLeft(4, '0');
        }
    }
}
