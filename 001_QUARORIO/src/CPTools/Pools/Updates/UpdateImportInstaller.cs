/*
 * Turns exported entity files found on disk into update dialog items, and later installs the items
 * the user picked. ColllectAllExportedEntities gathers .media, .caliSet, .standard and .spot files
 * from folders. CreateImportItems runs a trial Import on each file to fill an item with name, ids,
 * version, account, update type and dependency tooltip. InstallImportItems sorts the chosen items
 * so that other types come first, then media, then calibration sets, then spot color and standard
 * details, and installs each one through DeserializeSaveInColorProof. The _canceled flag set by
 * Cancel is read between files and between items, and both loops report progress through the
 * caller's handler using a counter passed by reference.
 */
using BasicTools.Logging;
using QUARORIO.CP;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Standard;
using QUARORIO.CP.SpotColors;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.ExportImport;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.Localized.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CPTools.Pools.Updates
{
    public class UpdateImportInstaller : UpdateImportExtract
    {
        /// <summary>
        /// Set through Cancel and polled only at the top of each loop iteration, so a file or item
        /// already being processed finishes before the loop stops.
        /// </summary>
        private bool _canceled;

        /// <summary>
        /// Passing false clears the flag again. Neither loop resets it, so after a cancel every
        /// later call on this instance stops at once until Cancel(false) is called.
        /// </summary>
        public void Cancel(bool value)
        {
            this._canceled = value;
        }

        public bool IsCanceled
        {
            get
            {
                return this._canceled;
            }
        }

        public List<Guid> ReferencedItems = new List<Guid>();

        public UpdateImportInstaller(IFileLoadServiceEnv fileLoadServiceFileEnv)
            : base(fileLoadServiceFileEnv) { }

        /// <summary>
        /// Sorts data in place, then installs each item. It reports 0 first, then ++i/all*100 after
        /// every item. Because i is shared by reference, a caller can spread one counter over
        /// several calls; with all = 4 and i starting at 0, the first item reports 25 and the
        /// fourth reports 100. The progress handler may be null, and a null reference list is
        /// treated as empty. A failed item is logged inside InstallImportItem and does not stop the
        /// loop.
        /// </summary>
        public void InstallImportItems(List<SelectUpdatesDialogItem> data, EventHandler<DownloadProgressChangedEventArgs> progressHandler, ref double i, List<SelectUpdatesDialogItem> referencesNeededByOtherMainTickets = null, double all = 1)
        {
            if (referencesNeededByOtherMainTickets == null)
            {
                referencesNeededByOtherMainTickets = new List<SelectUpdatesDialogItem>();
            }

            // Orders by ascending priority, so a calibration set (2) compared with a media item
            // (1) gives 1 and the media item sorts first. List.Sort is not stable, so items of
            // equal priority may change their relative order.
            data.Sort(delegate(SelectUpdatesDialogItem
                       a, SelectUpdatesDialogItem
                       b)
            {
                // Types not listed here (Standard, SpotColor and any other) get priority 0 and
                // therefore sort before media.
                int aPriority = 0;
                int bPriority = 0;
                if (a.EntityType == EntityType.Media)
                {
                    aPriority = 1;
                }
                else if (a.EntityType == EntityType.CalibrationSet)
                {
                    aPriority = 2;
                }
                else if (a.EntityType == EntityType.SpotColorDetail || a.EntityType == EntityType.StandardDetail)
                {
                    aPriority = 3;
                }
                if (b.EntityType == EntityType.Media)
                {
                    bPriority = 1;
                }
                else if (b.EntityType == EntityType.CalibrationSet)
                {
                    bPriority = 2;
                }
                else if (b.EntityType == EntityType.SpotColorDetail || b.EntityType == EntityType.StandardDetail)
                {
                    bPriority = 3;
                }

                return aPriority - bPriority;
            });

            if (progressHandler != null)
            {
                progressHandler(this, new DownloadProgressChangedEventArgs(0));
            }

            foreach (SelectUpdatesDialogItem item in data)
            {
                // Returns before the next item. Items already installed stay installed, and i
                // keeps the count finished so far.
                if (this._canceled)
                {
                    return;
                }

                // i is passed by value, so the progress reported during this item's import is
                // based on the count before this item; the increment happens only afterwards.
                InstallImportItem(item, progressHandler, i, all, referencesNeededByOtherMainTickets);
                // Skips reporting when all is 0, where the division would not give a finite
                // percent.
                if (progressHandler != null && all != 0)
                {
                    progressHandler(this, new DownloadProgressChangedEventArgs((int)(++i / all * 100)));
                }
            }
        }

        /// <summary>
        /// Builds one dialog item per file, choosing the builder by extension, and reports progress
        /// only in the range 0 to 50 as i/all*50, measured before i is incremented; with all = 10
        /// and i = 4 on entry it reports 20, then i becomes 5. Items built earlier in this call are
        /// passed to the calibration set, standard and spot builders as pending updates, so file
        /// order decides which earlier entries each builder sees. A cancel returns the items built
        /// so far.
        /// </summary>
        public List<SelectUpdatesDialogItem> CreateImportItems(EventHandler<DownloadProgressChangedEventArgs> progressHandler, List<String> files, ref float i, float all)
        {
            List<SelectUpdatesDialogItem> importItems = new List<SelectUpdatesDialogItem>();
            foreach (String fileToImport in files)
            {
                if (this._canceled)
                {
                    break;
                }
                if (progressHandler != null && all != 0)
                {
                    progressHandler(this, new DownloadProgressChangedEventArgs((int)(i / all * 50)));
                }
                i++;

                SelectUpdatesDialogItem item = null;

                // Extension checks ignore case here, as in the install step in
                // DeserializeSaveInColorProof.
                if (fileToImport.ToLower().EndsWith(".media"))
                {
                    item = CreateImportItemMedia(fileToImport);
                }
                else if (fileToImport.ToLower().EndsWith(".caliset"))
                {
                    item = CreateImportItemCaliSets(fileToImport, importItems);
                }
                else if (fileToImport.ToLower().EndsWith(".standard"))
                {
                    item = CreateImportItemStandards(fileToImport, importItems);
                }
                else if (fileToImport.ToLower().EndsWith(".spot"))
                {
                    item = CreateImportItemSpotColor(fileToImport, importItems);
                }
                else
                {
                    // No item is added for this file, but i was already advanced, so progress
                    // still counts it.
                    Trace(TraceLevels.ErrorsOnly, "Unknown export file type for update " + fileToImport);
                }


                if (item != null)
                {
                    importItems.Add(item);
                }
            }

            return importItems;
        }

        /// <summary>
        /// Searches all exported .media/caliset/... files in the given
        /// folders.
        /// </summary>
        /// <param name="searchFolders">The folders in which to search for import files</param>
        /// <returns>Returns a list of all found files</returns>
        public List<String> ColllectAllExportedEntities(List<String> searchFolders)
        {
            List<String> files = new List<string>();
            // Results are concatenated in folder order without removing duplicates. If a folder
            // and one of its subfolders are both listed, the files in the subfolder appear twice,
            // because the search covers all subdirectories.
            searchFolders.ForEach(delegate(String s)
            {
                List<String> found = ColllectAllExportedEntities(s);
                files.AddRange(found);
            });
            return files;
        }

        /// <summary>
        /// Returns an empty list for a missing folder instead of throwing. Files are grouped by
        /// type: all media first, then calibration sets, standards and spot colors, each searched
        /// in every subfolder. CreateImportItems later receives them in this order, so media items
        /// already exist as pending updates when the other builders run.
        /// </summary>
        public List<String> ColllectAllExportedEntities(String searchFolder)
        {
            List<String> toReturn = new List<string>();

            if (!Directory.Exists(searchFolder))
            {
                return toReturn;
            }
            String[] foundMedia = Directory.GetFiles(searchFolder, "*.media", SearchOption.AllDirectories);
            toReturn.AddRange(foundMedia);

            String[] foundCaliset = Directory.GetFiles(searchFolder, "*.caliSet", SearchOption.AllDirectories);
            toReturn.AddRange(foundCaliset);

            String[] foundStandard = Directory.GetFiles(searchFolder, "*.standard", SearchOption.AllDirectories);
            toReturn.AddRange(foundStandard);

            String[] foundSpot = Directory.GetFiles(searchFolder, "*.spot", SearchOption.AllDirectories);
            toReturn.AddRange(foundSpot);

            return toReturn;
        }

        /// <summary>
        /// Runs a trial Import of the media file into a fresh media import object and copies the
        /// media's properties into a new dialog item. UpdateType is Reinstall when the paper pool
        /// already has a paper type with the media ID and InstallNew otherwise, but it is set only
        /// when no error message is on the item. If the import yields no media, the item still gets
        /// the file name and a new random entity id so it can be listed, and it is marked
        /// CannotBeImported.
        /// </summary>
        private SelectUpdatesDialogItem CreateImportItemMedia(String mediaFile)
        {
            SelectUpdatesDialogItem importDialogItem = new SelectUpdatesDialogItem();
            // Id identifies the dialog item itself. EntityId is set separately, either from the
            // imported media or, on failure, to another new GUID.
            importDialogItem.Id = Guid.NewGuid();
            IExportImportMedia mediaToImport = _env.ExportImportEngine.CreateExportImportMedia();
            String errorMessageMedia = Import(mediaToImport, mediaFile, _env.ExportImportEngine.CP05Version, importDialogItem);

            SetErrorMessage(mediaToImport, importDialogItem, errorMessageMedia);
            if (mediaToImport.Media != null)
            {
                importDialogItem.EntityName = mediaToImport.Media.Name;
                importDialogItem.EntityId = mediaToImport.Media.ID;
                importDialogItem.Version = mediaToImport.Media.InstallationVersion;
                importDialogItem.Account = CalculateAccount(mediaToImport.Media.AccountName, mediaToImport.Media.Creator);

                // An item that carries an error message is not given an UpdateType here.
                if (String.IsNullOrEmpty(importDialogItem.ErrorMessage))
                {
                    if (_env.PaperPool.GetPaperType(mediaToImport.Media.ID) != null)
                    {
                        importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                    }
                    else
                    {
                        importDialogItem.UpdateType = EntityUpdateType.InstallNew;
                    }
                }

                importDialogItem.DependenciesTooltip = EntityUtils.GetMediaDependenciesString(mediaToImport.Media, null);
            }
            else
            {
                importDialogItem.EntityId = Guid.NewGuid();
                importDialogItem.EntityName = Path.GetFileName(mediaFile);
                importDialogItem.Version = String.Empty;
                importDialogItem.Account = "";
                importDialogItem.UpdateType = EntityUpdateType.CannotBeImported;
            }
            // These fields are set on both branches. The file path becomes the first referenced
            // file, which is the one InstallImportItem later installs from. Source onlyImport is
            // the value the other builders filter pending updates on.
            importDialogItem.Date = DateTime.Now;
            importDialogItem.EntityType = EntityType.Media;
            importDialogItem.ReferencedFiles.Add(mediaFile);
            importDialogItem.Source = UpdateDataType.onlyImport;
            importDialogItem.InstallationState = InstallationState.NotInstalled;

            return importDialogItem;
        }

        /// <summary>
        /// Works like the media builder, but first collects the entity ids of the onlyImport items
        /// already built and passes them to the import object as pending keys before the trial
        /// Import. It also records every paper type the container supports in ReferencedEntities.
        /// The dependency tooltip is built against a copy of the pending items.
        /// </summary>
        private SelectUpdatesDialogItem CreateImportItemCaliSets(String caliFile, List<SelectUpdatesDialogItem> pendingUpdates)
        {
            // This copy, not the caller's list, is what GetReferenceDependencies receives.
            List<SelectUpdatesDialogItem> updateData = new List<SelectUpdatesDialogItem>();
            updateData.AddRange(pendingUpdates);
            SelectUpdatesDialogItem importDialogItem = new SelectUpdatesDialogItem();
            importDialogItem.Id = Guid.NewGuid();

            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in pendingUpdates)
            {
                // Only onlyImport items are counted. Every item built by CreateImportItems has
                // this source, including items marked CannotBeImported, whose entity ids are
                // random.
                if (currentPendingUpdate.Source == UpdateDataType.onlyImport)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }

            IExportImportCaliSets calibrationSetToImport = _env.ExportImportEngine.CreateExportImportCaliSets();
            calibrationSetToImport.SetPendingImportKeys(alreadyPendingUpdateIds);
            String errorMessageCaliSet = Import(calibrationSetToImport, caliFile, _env.ExportImportEngine.CP05Version, importDialogItem);

            SetErrorMessage(calibrationSetToImport, importDialogItem, errorMessageCaliSet);
            if (calibrationSetToImport.CaliContainer != null)
            {
                importDialogItem.EntityName = calibrationSetToImport.CaliContainer.Name;
                importDialogItem.EntityId = calibrationSetToImport.CaliContainer.ID;
                importDialogItem.Version = calibrationSetToImport.CaliContainer.InstallationVersion;
                importDialogItem.Account = CalculateAccount(calibrationSetToImport.CaliContainer.AccountName, calibrationSetToImport.CaliContainer.Creator);

                foreach (Guid supportedID in calibrationSetToImport.CaliContainer.GetSupportedPaperTypes())
                {
                    importDialogItem.ReferencedEntities.Add(supportedID);
                }

                if (String.IsNullOrEmpty(importDialogItem.ErrorMessage))
                {
                    if (_env.CaliPool.Get(calibrationSetToImport.CaliContainer.ID) != null)
                    {
                        importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                    }
                    else
                    {
                        importDialogItem.UpdateType = EntityUpdateType.InstallNew;
                    }
                }

                List<IEntity> deps = GetReferenceDependencies(calibrationSetToImport.CaliContainer, updateData);
                // A null result is taken to mean that a dependency could not be resolved, so the
                // tooltip shows the missing-dependency text instead of a dependency list.
                if (deps == null)
                {
                    importDialogItem.DependenciesTooltip = Resources.SelectUpdatesDialogController_DependencieMissing;
                }
                else
                {
                    importDialogItem.DependenciesTooltip = EntityUtils.GetCaliDependenciesString(calibrationSetToImport.CaliContainer, deps);
                }
            }
            else
            {
                importDialogItem.EntityId = Guid.NewGuid();
                importDialogItem.EntityName = Path.GetFileName(caliFile);
                importDialogItem.Version = String.Empty;
                importDialogItem.Account = String.Empty;
                importDialogItem.UpdateType = EntityUpdateType.CannotBeImported;
            }
            importDialogItem.Date = DateTime.Now;
            importDialogItem.EntityType = EntityType.CalibrationSet;
            importDialogItem.ReferencedFiles.Add(caliFile);
            importDialogItem.InstallationState = InstallationState.NotInstalled;
            importDialogItem.Source = UpdateDataType.onlyImport;
            
            return importDialogItem;
        }

        /// <summary>
        /// Uses only the first standard in the file and only that standard's first detail. With a
        /// detail, the item stands for that detail: its name is the standard name, a colon and the
        /// detail version; its referenced entities are the detail's calibration container ids; and
        /// Reinstall or InstallNew comes from the standard pool's detail lookup. Without details,
        /// the item stands for the whole standard and is always marked Reinstall, with no error
        /// check and no dependency tooltip. If no standard was read, the item is typed as a
        /// standard detail and marked CannotBeImported.
        /// </summary>
        private SelectUpdatesDialogItem CreateImportItemStandards(String standardFile, List<SelectUpdatesDialogItem> pendingUpdates)
        {
            List<SelectUpdatesDialogItem> updateData = new List<SelectUpdatesDialogItem>();
            updateData.AddRange(pendingUpdates);
            SelectUpdatesDialogItem importDialogItem = new SelectUpdatesDialogItem();
            importDialogItem.Id = Guid.NewGuid();
            IExportImportStandard standardToImport = _env.ExportImportEngine.CreateExportImportStandard();
            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in pendingUpdates)
            {
                if (currentPendingUpdate.Source == UpdateDataType.onlyImport)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }
            standardToImport.SetPendingImportKeys(alreadyPendingUpdateIds);

            String errorMessageStandard = Import(standardToImport, standardFile, _env.ExportImportEngine.CP05Version, importDialogItem);

            SetErrorMessage(standardToImport, importDialogItem, errorMessageStandard);
            if (standardToImport.Standards.Count > 0)
            {
                if (standardToImport.Standards[0].GetDetails().Length != 0)
                {
                    StandardDetail detail = standardToImport.Standards[0].GetDetails()[0];
                    importDialogItem.EntityType = EntityType.StandardDetail;
                    importDialogItem.EntityName = standardToImport.Standards[0].Name + ": " + detail.Version;
                    importDialogItem.EntityId = detail.ID;
                    importDialogItem.Version = detail.InstallationVersion;
                    importDialogItem.Account = CalculateAccount(detail.AccountName, detail.Creator);

                    foreach (Guid relatedId in detail.CaliContainerIDs)
                    {
                        importDialogItem.ReferencedEntities.Add(relatedId);
                    }

                    if (String.IsNullOrEmpty(importDialogItem.ErrorMessage))
                    {
                        if (_env.StdPool.GetDetail(detail.ID) != null)
                        {
                            importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                        }
                        else
                        {
                            importDialogItem.UpdateType = EntityUpdateType.InstallNew;
                        }
                    }
                    // The dependency tooltip is built from a second detail, parsed from the
                    // import's resource XML and linked to the first standard, rather than from the
                    // detail above. Its calibration container ids are what
                    // GetReferenceDependencies checks against the pending items.
                    StandardDetail resDetail = new StandardDetail();
                    resDetail.SetXml(standardToImport.ResourceXml.DocumentElement);
                    resDetail.ParentStandard = standardToImport.Standards[0];
                    List<IEntity> deps = GetReferenceDependencies(resDetail.CaliContainerIDs, updateData);
                    if (deps == null)
                    {
                        importDialogItem.DependenciesTooltip = Resources.SelectUpdatesDialogController_DependencieMissing;
                    }
                    else
                    {
                        importDialogItem.DependenciesTooltip = EntityUtils.GetStandardDetailDependenciesString(resDetail, deps);
                    }

                }
                else
                {
                    Standard standard = standardToImport.Standards[0];
                    importDialogItem.EntityType = EntityType.Standard;
                    importDialogItem.EntityName = standard.Name;
                    importDialogItem.EntityId = standard.ID;
                    importDialogItem.Version = standard.InstallationVersion;
                    importDialogItem.Account = CalculateAccount(standard.AccountName, standard.Creator);
                    importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                }
            }
            else
            {
                importDialogItem.EntityType = EntityType.StandardDetail;
                importDialogItem.EntityId = Guid.NewGuid();
                importDialogItem.EntityName = Path.GetFileName(standardFile);
                importDialogItem.Version = String.Empty;
                importDialogItem.Account = String.Empty;
                importDialogItem.UpdateType = EntityUpdateType.CannotBeImported;
            }
            importDialogItem.InstallationState = InstallationState.NotInstalled;
            importDialogItem.Date = DateTime.Now;
            importDialogItem.ReferencedFiles.Add(standardFile);
            importDialogItem.Source = UpdateDataType.onlyImport;

            return importDialogItem;
        }

        /// <summary>
        /// Mirrors the standard builder for spot colors: it uses the first spot color and its first
        /// detail, names the item after the spot color name and detail version, and marks a spot
        /// color with no details as Reinstall. Unlike the standard builder, it looks up
        /// dependencies directly from the detail's own calibration container ids.
        /// </summary>
        private SelectUpdatesDialogItem CreateImportItemSpotColor(String spotFile, List<SelectUpdatesDialogItem> pendingUpdates)
        {
            List<SelectUpdatesDialogItem> updateData = new List<SelectUpdatesDialogItem>();
            updateData.AddRange(pendingUpdates);
            SelectUpdatesDialogItem importDialogItem = new SelectUpdatesDialogItem();
            importDialogItem.Id = Guid.NewGuid();
            IExportImportSpot spotToImport = _env.ExportImportEngine.CreateExportImportSpot();
            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in pendingUpdates)
            {
                if (currentPendingUpdate.Source == UpdateDataType.onlyImport)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }
            spotToImport.SetPendingImportKeys(alreadyPendingUpdateIds);
            

            String errorMessageStandard = Import(spotToImport, spotFile, _env.ExportImportEngine.CP05Version, importDialogItem);

            SetErrorMessage(spotToImport, importDialogItem, errorMessageStandard);
            if (spotToImport.SpotColors.Count > 0)
            {
                if (spotToImport.SpotColors[0].GetDetails().Length != 0)
                {
                    SpotColorDetail detail = spotToImport.SpotColors[0].GetDetails()[0];
                    importDialogItem.EntityType = EntityType.SpotColorDetail;
                    importDialogItem.EntityName = spotToImport.SpotColors[0].Name + ": " + detail.Version;
                    importDialogItem.EntityId = detail.ID;
                    importDialogItem.Version = detail.InstallationVersion;
                    importDialogItem.Account = CalculateAccount(detail.AccountName, detail.Creator);

                    foreach (Guid relatedId in detail.CaliContainerIDs)
                    {
                        importDialogItem.ReferencedEntities.Add(relatedId);
                    }

                    if (String.IsNullOrEmpty(importDialogItem.ErrorMessage))
                    {
                        if (_env.SpotPool.GetDetail(detail.ID) != null)
                        {
                            importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                        }
                        else
                        {
                            importDialogItem.UpdateType = EntityUpdateType.InstallNew;
                        }
                    }
                    List<IEntity> deps = GetReferenceDependencies(detail.CaliContainerIDs, updateData);
                    if (deps == null)
                    {
                        importDialogItem.DependenciesTooltip = Resources.SelectUpdatesDialogController_DependencieMissing;
                    }
                    else
                    {
                        importDialogItem.DependenciesTooltip = EntityUtils.GetSpotColorDetailDependenciesString(detail, deps);
                    }
                }
                else
                {
                    importDialogItem.EntityType = EntityType.SpotColor;
                    importDialogItem.UpdateType = EntityUpdateType.Reinstall;
                    importDialogItem.EntityName = spotToImport.SpotColors[0].Name;
                    importDialogItem.EntityId = spotToImport.SpotColors[0].ID;
                    importDialogItem.Version = spotToImport.SpotColors[0].InstallationVersion;
                    importDialogItem.Account = CalculateAccount(spotToImport.SpotColors[0].AccountName, spotToImport.SpotColors[0].Creator);
                }
            }
            else
            {
                importDialogItem.EntityType = EntityType.SpotColorDetail;
                importDialogItem.EntityId = Guid.NewGuid();
                importDialogItem.UpdateType = EntityUpdateType.CannotBeImported;
                importDialogItem.EntityName = Path.GetFileName(spotFile);
                importDialogItem.Version = String.Empty;
                importDialogItem.Account = String.Empty;
            }
            importDialogItem.Date = DateTime.Now;
            importDialogItem.InstallationState = InstallationState.NotInstalled;
            importDialogItem.ReferencedFiles.Add(spotFile);
            importDialogItem.Source = UpdateDataType.onlyImport;

            return importDialogItem;
        }

        /// <summary>
        /// Installs from the first referenced file only. Both failure paths trace and log the
        /// reason, then return without changing InstallationState, so the item stays NotInstalled
        /// and the entity update pool is not updated. On success the item is marked Installed. If
        /// the item is found in referencesNeededByOtherMainTickets, it is instead flagged
        /// IsInstalledAsReference and InstallationState is left as it was. Either way, the pool
        /// receives the item.
        /// </summary>
        private void InstallImportItem(SelectUpdatesDialogItem item, EventHandler<DownloadProgressChangedEventArgs> progressHandler, double i, double all, List<SelectUpdatesDialogItem> referencesNeededByOtherMainTickets)
        {
            if (item.ReferencedFiles.Count == 0)
            {
                String message = "Missing file reference.";
                Trace(TraceLevels.Info, "Activation failed, " + item.EntityName + " " + message);
                Logging.LogMessage("Failed to install update " + item.EntityName + ". " + message);
                return;
            }
            else if(!DeserializeSaveInColorProof(item.ReferencedFiles[0], progressHandler, i, all, item, out String errorMsg))
            {
                Trace(TraceLevels.Info, "Activation failed, " + item.EntityName + " " + errorMsg);
                Logging.LogMessage("Failed to install update " + item.EntityName + ". " + errorMsg);
                return;
            }
            else
            {
                // Contains uses the item type's equality, so this matches the same item object
                // unless SelectUpdatesDialogItem defines equality differently.
                if (!referencesNeededByOtherMainTickets.Contains(item))
                {
                    item.InstallationState = InstallationState.Installed;
                    Trace(TraceLevels.Info, "Update installed, " + item.EntityName);
                }
                else
                {
                    item.IsInstalledAsReference = true;
                    Trace(TraceLevels.Info, "Update installed as reference, " + item.EntityName);
                }
                    
                _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
            }
        }

        /// <summary>
        /// An explicit account name wins. Otherwise an empty or assembly creator maps to Custom,
        /// the QUARORIO creator maps to its rules label, and any other creator gives an empty
        /// string.
        /// </summary>
        private String CalculateAccount(String account, Guid creator)
        {
            // Returned unchanged when the account is empty and the creator matches neither known
            // id.
            String toReturn = String.Empty;

            if (!String.IsNullOrEmpty(account))
            {
                toReturn = account;
            }
            else
            {
                if (creator == Guid.Empty || creator == PaperTypeClass.AssemblyCreatorID)
                {
                    toReturn = Resources.Custom;
                }

                // Tested after the first check and without an else, so this label would win if the
                // two ids were ever equal.
                if (creator == SpotColor.QUARORIOCreatorID)
                {
                    toReturn = Resources.CalibrationRules_QUARORIOCalibrationRules;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Imports the file again into a fresh import object chosen by extension, then calls that
        /// object's DeserializeSaveInColorProof to store the entities. Media and calibration sets
        /// whose installed version equals item.Version return true without importing, so the caller
        /// treats them as installed; standards and spot colors have no such version check. Returns
        /// false with a message for an unknown extension or a failing Import. Returns false with an
        /// empty message when CanSomethingBeImported reports nothing to store.
        /// </summary>
        private bool DeserializeSaveInColorProof(String path, EventHandler<DownloadProgressChangedEventArgs> progressHandler, double i, double all, SelectUpdatesDialogItem item, out string errorMessage)
        {
            IExportImportTask importItem = null;
            errorMessage = String.Empty;

            // Extension matching ignores case, so a .caliSet file found by the folder search
            // reaches the calibration set branch.
            if (path.ToLower().EndsWith(".media"))
            {
                PaperTypeClass pt = _env.PaperPool.GetPaperType(item.EntityId);
                // With item.Version "3" and an installed paper type whose InstallationVersion is
                // "3", the import is skipped. A different version, or no paper type in the pool,
                // continues to the import.
                if (pt != null && pt.InstallationVersion == item.Version)
                {
                    return true;
                }

                importItem = _env.ExportImportEngine.CreateExportImportMedia();
            }
            else if (path.ToLower().EndsWith(".caliset"))
            {
                CaliContainer pt = _env.CaliPool.Get(item.EntityId);
                if (pt != null && pt.InstallationVersion == item.Version)
                {
                    return true;
                }

                importItem = _env.ExportImportEngine.CreateExportImportCaliSets();
            }
            else if (path.ToLower().EndsWith(".standard"))
            {
                importItem = _env.ExportImportEngine.CreateExportImportStandard();
            }
            else if (path.ToLower().EndsWith(".spot"))
            {
                importItem = _env.ExportImportEngine.CreateExportImportSpot();
            }
            else
            {
                errorMessage = "File extension not implemented";
                return false;
            }

            errorMessage = Import(importItem, path, _env.ExportImportEngine.CP05Version, item);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            if (CanSomethingBeImported(importItem))
            {
                // Maps the import's own progress onto the whole batch, with item i covering the
                // slice from i/all to (i+1)/all. For example, i = 1, all = 4 and e.Progress = 50
                // give (100 + 50) / 400 * 100 = 37.5, reported as 37.
                EventHandler<QuarorioExportImportProgressChangedEventArgs> progressChanged = new EventHandler<QuarorioExportImportProgressChangedEventArgs>(delegate(object sender, QuarorioExportImportProgressChangedEventArgs e)
                {
                    if (progressHandler != null)
                    {
                        progressHandler(this, new DownloadProgressChangedEventArgs((int)(((i * 100 + e.Progress) / (all * 100.0)) * 100)));
                    }
                });
                // The handler is attached only for this one call and detached right after it, so
                // progress from the import object no longer reaches this item's handler once the
                // call returns.
                importItem.ProgressChanged += progressChanged;
                importItem.DeserializeSaveInColorProof(false);
                importItem.ProgressChanged -= progressChanged;

                return true;
            }

            return false;
        }
    }
}
