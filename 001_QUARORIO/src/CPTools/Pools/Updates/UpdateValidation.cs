/*
 * Checks a list of update candidates from a selection dialog and fills in each item's dependency
 * tooltip, update type and error message in place. The list is first sorted so media come before
 * calibration containers, and containers before spot color and standard details. Each item is then
 * handled according to its source. Items from an update file are read from their first referenced
 * file through the inherited Extract and checked against the other pending update-file items.
 * File-system items are fetched from the inherited _env pools, and their references are checked
 * against pending file-system calibration containers already marked Error. The caller's list and
 * its items are changed directly; no result is returned.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CP.Standard;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using Localized = QUARORIO.Localized;

namespace CPTools.Pools.Updates
{
    /// <summary>
    /// Works on SelectUpdatesDialogItem objects in place. It relies on _env, Extract and
    /// GetReferenceDependencies from UpdateImportExtract.
    /// </summary>
    public class UpdateValidation : UpdateImportExtract
    {
        #region constructor
        /// <summary>
        /// The environment is handed to the base class, which holds it as _env for the pool lookups
        /// below.
        /// </summary>
        public UpdateValidation(IFileLoadServiceEnv fileLoadServiceFileEnv)
            : base(fileLoadServiceFileEnv)
        {
        }

        #endregion

        #region public methods
        /// <summary>
        /// Sorts the caller's list in place, so the caller sees the new order. The order matters:
        /// the checks compare an item with items that were marked Error earlier in the same pass. A
        /// container whose check ran first can therefore fail the details that refer to it. Items
        /// with source openColorInstallation go to an empty handler, and any other source is
        /// skipped, so both keep their current state.
        /// </summary>
        public void ValidateFoundUpdates(List<SelectUpdatesDialogItem> updates)
        {
            //perform the sort, that will insure that medias come before containers and containers before spot colors and standards
            updates.Sort(
                (a, b) => CompareBottomUp(a, b));
            
            // Each item's handler receives the whole list and does its own filtering. The list is
            // not modified during the loop, only its items, so the foreach is not invalidated.
            foreach (SelectUpdatesDialogItem updateItem in updates)
            {
                switch (updateItem.Source)
                {
                    case UpdateDataType.fileSystemSource:
                        FillDependablePropertiesForFileSource(updateItem, updates);
                        break;
                    case UpdateDataType.updateFileSource:
                        FillDependablePropertiesForImportSource(updateItem, updates);
                        break;
                    case UpdateDataType.openColorInstallation:
                        FillDependablePropertiesForOpenColorSource(updateItem, updates);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Maps each entity type to a level and returns the difference: Media 1, CalibrationSet 2,
        /// SpotColorDetail and StandardDetail 3. Any other type gets 0 and sorts ahead of media.
        /// For example, Media against StandardDetail gives 1 - 3 = -2, so the media item sorts
        /// first. Because List.Sort is not stable, spot color and standard details (equal level)
        /// may end up in any relative order. Levels are small, so the subtraction cannot overflow.
        /// </summary>
        private static int CompareBottomUp(SelectUpdatesDialogItem a, SelectUpdatesDialogItem b)
        {
            int aLevel = 0;
            int bLevel = 0;
            if (a.EntityType == EntityType.Media)
            {
                aLevel = 1;
            }
            else if (a.EntityType == EntityType.CalibrationSet)
            {
                aLevel = 2;
            }
            else if (a.EntityType == EntityType.SpotColorDetail)
            {
                aLevel = 3;
            }
            else if (a.EntityType == EntityType.StandardDetail)
            {
                aLevel = 3;
            }
            if (b.EntityType == EntityType.Media)
            {
                bLevel = 1;
            }
            else if (b.EntityType == EntityType.CalibrationSet)
            {
                bLevel = 2;
            }
            else if (b.EntityType == EntityType.SpotColorDetail)
            {
                bLevel = 3;
            }
            else if (b.EntityType == EntityType.StandardDetail)
            {
                bLevel = 3;
            }
            return aLevel - bLevel;
        }
        /// <summary>
        /// Unlike the update-file path, every not-installed item is kept as a candidate reference,
        /// whatever its source and even if it is already marked Error. The item itself then goes
        /// through the same extraction and type checks as an update-file item.
        /// </summary>
        public void FillDependablePropertiesForContainerServerSource(SelectUpdatesDialogItem updateItem,
                                                                     List<SelectUpdatesDialogItem> allItems)
        {
            //exclude already installed items
            List<SelectUpdatesDialogItem> pendingUpdates = new List<SelectUpdatesDialogItem>();
            foreach (SelectUpdatesDialogItem item in allItems)
            {
                // Only items not installed yet are passed on as candidate references.
                if (item.InstallationState == InstallationState.NotInstalled)
                {
                    pendingUpdates.Add(item);
                }
            }
            //find all dependant entities for all entities that are not downloaded
            ProcessImportItem(updateItem, pendingUpdates);
        }
        #endregion

        #region private methods
        private void FillDependablePropertiesForOpenColorSource(SelectUpdatesDialogItem updateItem,
            List<SelectUpdatesDialogItem> allItems)
        {
        }
        /// <summary>
        /// Called for items whose source is updateFileSource.
        /// </summary>
        private void FillDependablePropertiesForImportSource(SelectUpdatesDialogItem updateItem,
                                                             List<SelectUpdatesDialogItem> allItems)
        {
            // Candidate references must come from an update file, not be installed yet and
            // not already be marked as Error.
            List<SelectUpdatesDialogItem> updateItemsForImport = new List<SelectUpdatesDialogItem>();
            foreach (SelectUpdatesDialogItem item in allItems)
            {
                if (item.Source == UpdateDataType.updateFileSource
                    && item.InstallationState == InstallationState.NotInstalled
                    && item.UpdateType != EntityUpdateType.Error)
                {
                    updateItemsForImport.Add(item);
                }
            }
            // Items marked Error earlier in the sorted pass have already been dropped from the
            // candidate list. As a result, a container that failed extraction is not offered as a
            // reference to the details processed after it.
            ProcessImportItem(updateItem, updateItemsForImport);
        }
        /// <summary>
        /// Reads the entity from the item's first referenced file and sends it to the
        /// FillDependentProperties overload for that type. Items that are already installed are
        /// left alone. So are items with no referenced files: they return without being marked
        /// Error.
        /// </summary>
        private void ProcessImportItem(SelectUpdatesDialogItem updateItem, List<SelectUpdatesDialogItem> pendingImports)
        {
            //ignore already processed items
            if (updateItem.InstallationState != InstallationState.NotInstalled)
            {
                return;
            }
            if (updateItem.ReferencedFiles.Count <= 0)
            {
                return;
            }
            // Only the first referenced file is read; any further entries in ReferencedFiles are
            // ignored here.
            string temporaryFile = updateItem.ReferencedFiles[0];
            // File.Exists returns false for a null or empty path as well, so such entries are also
            // reported as a failed extraction.
            if (!System.IO.File.Exists(temporaryFile))
            {
                updateItem.UpdateType = EntityUpdateType.Error;
                updateItem.ErrorMessage = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_FailedToExtract;
                return;
            }
            //extract replaced item
            IEntity detail = Extract(temporaryFile, updateItem.EntityType, updateItem);
            // Each case checks that the extracted entity really has the runtime type the item
            // declares. A null result from Extract also fails the `is` test and marks the item
            // Error. Entity types outside these four keep their current state.
            switch (updateItem.EntityType)
            {
                case EntityType.Media:
                    if (detail is PaperTypeClass)
                    {
                        FillDependentProperties((PaperTypeClass)detail, updateItem, pendingImports);
                    }
                    else
                    {
                        updateItem.UpdateType = EntityUpdateType.Error;
                        // A message already set, for example during Extract, is kept; the generic
                        // extraction failure text only fills an empty message.
                        if (String.IsNullOrEmpty(updateItem.ErrorMessage))
                        {
                            updateItem.ErrorMessage = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_FailedToExtract;
                        }
                    }
                    break;

                case EntityType.CalibrationSet:
                    if (detail is CaliContainer)
                    {
                        FillDependentProperties((CaliContainer)detail, updateItem, pendingImports);
                    }
                    else
                    {
                        updateItem.UpdateType = EntityUpdateType.Error;
                        if (String.IsNullOrEmpty(updateItem.ErrorMessage))
                        {
                            updateItem.ErrorMessage = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_FailedToExtract;
                        }
                    }
                    break;

                case EntityType.SpotColorDetail:

                    if (detail is SpotColorDetail)
                    {
                        FillDependentProperties((SpotColorDetail)detail, updateItem, pendingImports);
                    }
                    else
                    {
                        updateItem.UpdateType = EntityUpdateType.Error;
                        if (String.IsNullOrEmpty(updateItem.ErrorMessage))
                        {
                            updateItem.ErrorMessage = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_FailedToExtract;
                        }
                    }
                    break;

                case EntityType.StandardDetail:
                    if (detail is StandardDetail)
                    {
                        FillDependentProperties((StandardDetail)detail, updateItem, pendingImports);
                    }
                    else
                    {
                        updateItem.UpdateType = EntityUpdateType.Error;
                        if (String.IsNullOrEmpty(updateItem.ErrorMessage))
                        {
                            updateItem.ErrorMessage = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_FailedToExtract;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// File-system entities are not extracted from files. They are taken from the environment's
        /// pools by EntityId. Media items fall through the switch and get no tooltip or type change
        /// here.
        /// </summary>
        private void FillDependablePropertiesForFileSource(SelectUpdatesDialogItem updateItem,
                                                           List<SelectUpdatesDialogItem> allItems)
        {
            //exclude already installed items
            List<SelectUpdatesDialogItem> pendingUpdates = new List<SelectUpdatesDialogItem>();
            foreach (SelectUpdatesDialogItem item in allItems)
            {
                // Only calibration containers from the file system that are still not installed
                // are offered as references. Media and other sources are never matched for
                // file-system items.
                if (item.InstallationState == InstallationState.NotInstalled
                    && item.Source == UpdateDataType.fileSystemSource
                    && item.EntityType == EntityType.CalibrationSet)
                {
                    pendingUpdates.Add(item);
                }
            }
            //populate available links for containers and standards
            switch (updateItem.EntityType)
            {
                case EntityType.CalibrationSet:
                    CaliContainer container = _env.CaliPool.Get(updateItem.EntityId);
                    FillDependentProperties(container, updateItem, pendingUpdates);
                    break;
                case EntityType.SpotColorDetail:
                    SpotColorDetail spotColor = _env.SpotPool.GetDetail(updateItem.EntityId);
                    FillDependentProperties(spotColor, updateItem, pendingUpdates);
                    break;
                case EntityType.StandardDetail:
                    StandardDetail standardItem = _env.StdPool.GetDetail(updateItem.EntityId);
                    FillDependentProperties(standardItem, updateItem, pendingUpdates);
                    break;
            }
        }
        /// <summary>
        /// GetReferenceDependencies resolves the detail's CaliContainerIDs against the pending
        /// items. A null result is shown as a missing dependency; otherwise the resolved entities
        /// are formatted into the tooltip. The update type is then set by UpdateImportItemUpdate
        /// for update-file items, or by the reference check for file-system items. Items from any
        /// other source get only the tooltip.
        /// </summary>
        private void FillDependentProperties(StandardDetail notDownloadedDetail,
                                             SelectUpdatesDialogItem item,
                                             List<SelectUpdatesDialogItem> allPendingImports)
        {
            List<IEntity> referenceDependants = GetReferenceDependencies(notDownloadedDetail.CaliContainerIDs,
                                                                              allPendingImports);
            //show dependencies
            if (referenceDependants == null)
            {
                item.DependenciesTooltip = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_DependencieMissing;
            }
            else
            {
                item.DependenciesTooltip = EntityUtils.GetStandardDetailDependenciesString(notDownloadedDetail, referenceDependants);
            }
            if (item.Source == UpdateDataType.updateFileSource)
            {
                //check data
                UpdateImportItemUpdate importHelper = new UpdateImportItemUpdate(_env);
                importHelper.SetImportUpdateType(notDownloadedDetail, item, allPendingImports);
            }
            else if (item.Source == UpdateDataType.fileSystemSource)
            {
                SetFileUpdateType(notDownloadedDetail, item, allPendingImports);
            }
        }
        /// <summary>
        /// Same steps as the standard-detail overload, with one difference: any source other than
        /// updateFileSource goes to the file-system reference check, not only fileSystemSource.
        /// </summary>
        private void FillDependentProperties(SpotColorDetail notDownloadedDetail,
                                             SelectUpdatesDialogItem item,
                                             List<SelectUpdatesDialogItem> allPendingImports)
        {
            List<IEntity> referenceDependants = GetReferenceDependencies(notDownloadedDetail.CaliContainerIDs,
                                                                              allPendingImports);
            //show dependencies
            if (referenceDependants == null)
            {
                item.DependenciesTooltip = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_DependencieMissing;
            }
            else
            {
                item.DependenciesTooltip = EntityUtils.GetSpotColorDetailDependenciesString(notDownloadedDetail, referenceDependants);
            }
            if (item.Source == UpdateDataType.updateFileSource)
            {
                //check data
                UpdateImportItemUpdate importHelper = new UpdateImportItemUpdate(_env);
                importHelper.SetImportUpdateType(notDownloadedDetail, item, allPendingImports);
            }
            else
            {
                SetFileUpdateType(notDownloadedDetail, item, allPendingImports);
            }
        }
        /// <summary>
        /// References are resolved from the container object itself instead of an ID list. For
        /// file-system containers the matching SetFileUpdateType overload does nothing, so such
        /// items keep the UpdateType they arrived with.
        /// </summary>
        private void FillDependentProperties(CaliContainer notDownloadedContainer,
                                             SelectUpdatesDialogItem item,
                                             List<SelectUpdatesDialogItem> allPendingImports)
        {
            List<IEntity> referenceDependants = GetReferenceDependencies(notDownloadedContainer,
                                                                              allPendingImports);
            //show dependencies
            if (referenceDependants == null)
            {
                item.DependenciesTooltip = Localized.Resources.Properties.Resources.SelectUpdatesDialogController_DependencieMissing;
            }
            else
            {
                item.DependenciesTooltip = EntityUtils.GetCaliDependenciesString(notDownloadedContainer, referenceDependants);
            }
            if (item.Source == UpdateDataType.updateFileSource)
            {
                //check data
                UpdateImportItemUpdate importHelper = new UpdateImportItemUpdate(_env);
                importHelper.SetImportUpdateType(notDownloadedContainer, item, allPendingImports);
            }
            else if (item.Source == UpdateDataType.fileSystemSource)
            {
                SetFileUpdateType(notDownloadedContainer, item, allPendingImports);
            }
        }
        /// <summary>
        /// Sets the type from the installed pool alone: Update when a standard with the same ID
        /// exists, Add otherwise. The tooltip is cleared and the pending list is not read.
        /// </summary>
        private void FillDependentProperties(Standard standard,
                                            SelectUpdatesDialogItem item,
                                            List<SelectUpdatesDialogItem> allPendingImports)
        {
            item.DependenciesTooltip = String.Empty;
            //show if is installed or new
            Standard existingItem = _env.StdPool.GetStandard(standard.ID);
            if (existingItem != null)
            {
                item.UpdateType = EntityUpdateType.Update;
            }
            else
            {
                item.UpdateType = EntityUpdateType.Add;
            }
        }
        /// <summary>
        /// Same rule as the Standard overload, using the spot color pool: Update when the ID is
        /// already present, Add otherwise.
        /// </summary>
        private void FillDependentProperties(SpotColor spot,
                                            SelectUpdatesDialogItem item,
                                            List<SelectUpdatesDialogItem> allPendingImports)
        {
            item.DependenciesTooltip = String.Empty;
            //show if is installed or new
            SpotColor existingItem = _env.SpotPool.GetSpotColor(spot.ID);
            if (existingItem != null)
            {
                item.UpdateType = EntityUpdateType.Update;
            }
            else
            {
                item.UpdateType = EntityUpdateType.Add;
            }
        }
        /// <summary>
        /// The media tooltip is built with no dependency list, since media are not linked to other
        /// pending items here. Only update-file items get a type set; other sources keep theirs.
        /// </summary>
        private void FillDependentProperties(PaperTypeClass paperType,
                                             SelectUpdatesDialogItem item,
                                             List<SelectUpdatesDialogItem> allPendingImports)
        {
            item.DependenciesTooltip = EntityUtils.GetMediaDependenciesString(paperType, null);
            if (item.Source == UpdateDataType.updateFileSource)
            {
                //check data
                UpdateImportItemUpdate importHelper = new UpdateImportItemUpdate(_env);
                importHelper.SetImportUpdateType(paperType, item, allPendingImports);
            }
        }
        /// <summary>
        /// Items already in Error are skipped. Otherwise every GUID in ReferencedEntities is looked
        /// up among the pending updates. A match whose UpdateType is Error turns this item into an
        /// Error with the missing-reference message and writes it back to EntityUpdateItemPool. For
        /// example, if an item refers to G1 and G2, and a pending container with EntityId G2 is in
        /// Error, the item becomes Error. The detail argument itself is not read.
        /// </summary>
        private void SetFileUpdateType(StandardDetail notDownloadedDetail,
                                                SelectUpdatesDialogItem item,
                                                List<SelectUpdatesDialogItem> allPendingUpdates)
        {
            //validate references
            if (item.UpdateType != EntityUpdateType.Error)
            {
                foreach (Guid guid in item.ReferencedEntities)
                {
                    foreach (SelectUpdatesDialogItem update in allPendingUpdates)
                    {
                        if (update.EntityId == guid && update.UpdateType == EntityUpdateType.Error)
                        {
                            item.UpdateType = EntityUpdateType.Error;
                            item.ErrorMessage = Localized.Resources.Properties.Resources.FileLoadService_FileEntityReferenceMissing;
                            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
                            // The break only ends the search for the current GUID; the outer loop
                            // still goes on to the remaining referenced GUIDs.
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same reference check as the standard-detail overload: a referenced pending item in Error
        /// marks this item Error and writes it to EntityUpdateItemPool.
        /// </summary>
        private void SetFileUpdateType(SpotColorDetail notDownloadedDetail,
                                       SelectUpdatesDialogItem item,
                                       List<SelectUpdatesDialogItem> allPendingUpdates)
        {
            //validate references
            if (item.UpdateType != EntityUpdateType.Error)
            {
                foreach (Guid guid in item.ReferencedEntities)
                {
                    foreach (SelectUpdatesDialogItem update in allPendingUpdates)
                    {
                        if (update.EntityId == guid && update.UpdateType == EntityUpdateType.Error)
                        {
                            item.UpdateType = EntityUpdateType.Error;
                            item.ErrorMessage = Localized.Resources.Properties.Resources.FileLoadService_FileEntityReferenceMissing;
                            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
                            break;
                        }
                    }
                }
            }
        }
        private void SetFileUpdateType(CaliContainer notDownloadedContainer,
                                             SelectUpdatesDialogItem item,
                                             List<SelectUpdatesDialogItem> allPendingUpdates)
        {
        }
        #endregion
    }
}
