/*
 * Runs an export/import task for an update item and then classifies the item from the task's
 * compare results. Import runs or resumes the task, gathers error text from its events, and caches
 * the extracted folder on the item. A later call on the same item then calls ContinueWithImport
 * instead of extracting again. SetErrorMessage takes the text Import returned and sets DoImport
 * flags through CanSomethingBeImported. When nothing can be imported, it picks a message and an
 * update type, and it checks non-Invalid items for a name clash with the pools.
 */
namespace CPTools.Pools.Updates
{
    using System;
    using System.IO;
    using BasicTools.Logging;
    using QUARORIO.CPTypes;
    using QUARORIO.CPTypes.ExportImport;
    using QUARORIO.CPTypes.FileLoadService;
    using QUARORIO.CPTypes.Interfaces.ExportImport;
    using QUARORIO.CPTypes.Interfaces.FileLoadService;
    using Properties = QUARORIO.Localized.Resources.Properties;

    public class UpdateImportBase : FileLoadServiceBase<UpdateImportBase>
    {

        public UpdateImportBase(IFileLoadServiceEnv fileLoadServiceFileEnv) : base(fileLoadServiceFileEnv)
        {
        }

        /// <summary>
        /// Returns an empty string when no error was raised. Otherwise it returns the last message
        /// from an error event, a failed job-finished event, or an exception thrown by
        /// ContinueWithImport.
        /// </summary>
        protected string Import(IExportImportTask exportImportItem, string path, Version cpversion, SelectUpdatesDialogItem item)
        {
            string errorMessage = string.Empty;
            exportImportItem.CP05Version = cpversion;
            exportImportItem.FileName = new FileInfo(path);

            // Both handlers write the captured errorMessage, so whichever event fires last decides
            // the returned text.
            EventHandler<QuarorioExportImportErrorOcuredEventArgs> errorOccurHandler = (obj, args) =>
            {
                errorMessage = args.Message;
            };

            EventHandler<QuarorioExportImportJobFinishedEventArgs> jobFinishedHandler = (obj, args) =>
            {
                if (args.ErrorType != QuarorioExportImportConstantsEnums.QuarorioExportImportError.None)
                {
                    errorMessage = args.Message;
                }
            };

            exportImportItem.ErrorOcured += errorOccurHandler;
            exportImportItem.JobFinished += jobFinishedHandler;

            // With no usable extracted folder, a full Import runs and its OutputFolder is saved on
            // the item for later calls.
            if (string.IsNullOrEmpty(item.ExtractedFilesFolder) || !Directory.Exists(item.ExtractedFilesFolder))
            {
                exportImportItem.Import();

                item.ExtractedFilesFolder = exportImportItem.OutputFolder;
            }
            else
            {
                try
                {
                    exportImportItem.ContinueWithImport(item.ExtractedFilesFolder);
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    Logging.LogException(e);
                }
            }

            // Removing the handlers stops later events on a reused task from writing into this
            // call's captured variable.
            exportImportItem.ErrorOcured -= errorOccurHandler;
            exportImportItem.JobFinished -= jobFinishedHandler;

            TraceIf(!string.IsNullOrEmpty(errorMessage), BasicTools.Logging.TraceLevels.Error, path + ": " + errorMessage);

            return errorMessage;
        }

        /// <summary>
        /// With no errorMessage, UpdateType stays as it was if something can be imported; otherwise
        /// the item becomes AllIdentical or Invalid. A non-empty errorMessage makes the item
        /// Invalid. Any item not Invalid is then checked for a name conflict.
        /// </summary>
        protected void SetErrorMessage(IExportImportTask task, SelectUpdatesDialogItem item, string errorMessage)
        {
            item.ErrorMessage = string.Empty;
            if (string.IsNullOrEmpty(errorMessage))
            {
                // This call also recomputes every DoImport flag in the compare tree, overwriting
                // earlier values.
                if (!CanSomethingBeImported(task))
                {
                    // The message comes from the first detail of the first compare result that
                    // will not be imported. If that result has no details, its own message is
                    // used.
                    if (task.QuarorioImportCompareResults.Count > 0 && task.QuarorioImportCompareResults[0].DetailsDifferences.Count > 0)
                    {
                        foreach (IQuarorioImportCompareResult details in task.QuarorioImportCompareResults[0].DetailsDifferences)
                        {
                            if (!details.DoImport)
                            {
                                item.ErrorMessage = details.ImportMessage;
                                break;
                            }
                        }
                    }
                    else if (task.QuarorioImportCompareResults.Count > 0)
                    {
                        item.ErrorMessage = task.QuarorioImportCompareResults[0].ImportMessage;
                    }

                    if (IsAllIdentical(task))
                    {
                        item.UpdateType = EntityUpdateType.AllIdentical;
                    }
                    else
                    {
                        item.UpdateType = EntityUpdateType.Invalid;
                    }
                }
            }
            else
            {
                item.ErrorMessage = errorMessage;
                item.UpdateType = EntityUpdateType.Invalid;
            }

            if (item.UpdateType != EntityUpdateType.Invalid)
            {
                ValidateForConflicts(task, item);
            }
        }

        /// <summary>
        /// A conflict is a pool entity with the same ID but a different name, and it makes the item
        /// Invalid. Only the first standard or spot color in the task is checked, and an entity not
        /// yet in a pool never conflicts.
        /// </summary>
        private void ValidateForConflicts(IExportImportTask task, SelectUpdatesDialogItem item)
        {
            if (task is IExportImportStandard)
            {
                IExportImportStandard t = task as IExportImportStandard;
                if (t.Standards.Count > 0)
                {
                    //Did changed only the Standard name by updating
                    QUARORIO.CP.Standard.Standard st = t.Standards[0];

                    var temp = _env.StdPool.GetStandard(st.ID);

                    if (temp != null && temp.Name != st.Name)
                    {
                        item.UpdateType = EntityUpdateType.Invalid;
                        item.ErrorMessage = Properties.Resources.FileLoadServiceFileBase_ConflictingName;
                        return;
                    }

                }
            }
            else if (task is IExportImportSpot)
            {
                IExportImportSpot t = task as IExportImportSpot;
                if (t.SpotColors.Count > 0)
                {
                    QUARORIO.CP.SpotColors.SpotColor sc = t.SpotColors[0];

                    var temp = _env.SpotPool.GetSpotColor(sc.ID);

                    if (temp != null && temp.Name != sc.Name)
                    {
                        item.UpdateType = EntityUpdateType.Invalid;
                        item.ErrorMessage = Properties.Resources.FileLoadServiceFileBase_ConflictingName;
                        return;
                    }

                }
            }
            else if (task is IExportImportCaliSets)
            {
                IExportImportCaliSets t = task as IExportImportCaliSets;
                if (t.CaliContainer != null)
                {
                    QUARORIO.CP.CaliContainers.CaliContainer cc = t.CaliContainer;

                    var temp = _env.CaliPool.Get(cc.ID);
                    if (temp != null && temp.Name != cc.Name)
                    {
                        item.UpdateType = EntityUpdateType.Invalid;
                        item.ErrorMessage = Properties.Resources.FileLoadServiceFileBase_ConflictingName;
                    }
                }
            }
            else if (task is IExportImportMedia)
            {
                IExportImportMedia t = task as IExportImportMedia;
                if (t.Media != null)
                {
                    QUARORIO.CPTypes.PaperSettings.PaperTypeClass pt = t.Media;

                    var temp = _env.PaperPool.GetPaperType(pt.ID);
                    if (temp != null && temp.Name != pt.Name)
                    {
                        item.UpdateType = EntityUpdateType.Invalid;
                        item.ErrorMessage = Properties.Resources.FileLoadServiceFileBase_ConflictingName;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first compare result is examined. If it has no details, its message must equal
        /// the task's identical-item message; if it has details, every detail's message must. No
        /// results at all counts as not identical.
        /// </summary>
        private bool IsAllIdentical(IExportImportTask task)
        {
            bool result = true;

            if (task.QuarorioImportCompareResults.Count == 0)
            {
                result = false;
            }
            else if (task.QuarorioImportCompareResults[0].DetailsDifferences.Count == 0)
            {
                if (task.QuarorioImportCompareResults[0].ImportMessage != task.CreateIdenticalItemMessage())
                {
                    result = false;
                }
            }
            else
            {
                foreach (IQuarorioImportCompareResult details in task.QuarorioImportCompareResults[0].DetailsDifferences)
                {
                    if (details.ImportMessage != task.CreateIdenticalItemMessage())
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True if any top-level result can be imported. A result with details counts only if one
        /// of its details has DoImport; a result without details counts by its own DoImport.
        /// Example: a result with DoImport true whose details are all false is skipped.
        /// </summary>
        protected bool CanSomethingBeImported(IExportImportTask iExportImportTask)
        {
            SetDoImportWherePossible(iExportImportTask.QuarorioImportCompareResults);

            bool result = false;
            if (iExportImportTask != null && iExportImportTask.QuarorioImportCompareResults != null && iExportImportTask.QuarorioImportCompareResults.Count > 0)
            {
                foreach (IQuarorioImportCompareResult res in iExportImportTask.QuarorioImportCompareResults)
                {
                    if (res.DetailsDifferences != null && res.DetailsDifferences.Count > 0)
                    {
                        if (!res.DetailsDifferences.Exists(r => r.DoImport))
                        {
                            continue;
                        }

                        result = true;
                        break;
                    }
                    else if (res.DoImport)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets DoImport to (ImportPossible or ActivatePossible) and not ImportForbidden on each
        /// result, then recurses into its details; a null list ends that branch. Example:
        /// ImportPossible false, ActivatePossible true and ImportForbidden false give true.
        /// </summary>
        private void SetDoImportWherePossible(System.Collections.Generic.List<IQuarorioImportCompareResult> quarorioImportCompareResults)
        {
            if (quarorioImportCompareResults == null)
            {
                return;
            }

            foreach (IQuarorioImportCompareResult res in quarorioImportCompareResults)
            {
                if ((!res.ImportPossible && !res.ActivatePossible) || res.ImportForbidden)
                {
                    res.DoImport = false;
                }
                else
                {
                    res.DoImport = true;
                }

                SetDoImportWherePossible(res.DetailsDifferences);
            }
        }
    }
}
