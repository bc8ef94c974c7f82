/*
 * Copies the files of selected update items into the application data folder, then activates the
 * entities they describe, reporting progress and a summary event. InstallFileUpdates orders the
 * items, and for each one calls InstallFileUpdate to copy its files and ActivateItems to activate
 * it. It then records the outcome on the item and writes the item back to the update item pool.
 * GetBaseFreeFilePath strips the search folders, update folders and application data path from
 * each source path to give its destination. Cancel sets a flag that the loop reads before each
 * item.
 */
namespace CPTools.Pools.Updates
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using QUARORIO.CP.CaliContainers;
    using QUARORIO.CP.SpotColors;
    using QUARORIO.CP.Standard;
    using QUARORIO.CPTypes;
    using QUARORIO.CPTypes.FileLoadService;
    using QUARORIO.CPTypes.QuarorioResult;
    using QUARORIO.CPTypes.Interfaces.FileLoadService;
    using Properties = QUARORIO.Localized.Resources.Properties;

    public class UpdateFileInstaller : FileLoadServiceBase<UpdateFileInstaller>
    {
        /// <summary>
        /// Static, so it is shared by every installer: only one thread at a time can run the
        /// duplicate check, folder creation and copy for a destination.
        /// </summary>
        private static readonly object FileCopyLock = new object();

        /// <summary>
        /// Folders whose prefixes GetBaseFreeFilePath strips; the constructor stores the list
        /// reference it was given.
        /// </summary>
        private List<string> _searchFolders;

        /// <summary>
        /// Read before each item in InstallFileUpdates; true ends the loop, and Cancel(false)
        /// clears it for a later run.
        /// </summary>
        private bool _isCanceled;

        public UpdateFileInstaller(string searchFolder, IFileLoadServiceEnv fileLoadServiceFileEnv) : this(new List<string>() {searchFolder}, fileLoadServiceFileEnv)
        {
        }

        public UpdateFileInstaller(List<string> searchFolder, IFileLoadServiceEnv fileLoadServiceFileEnv) : base(fileLoadServiceFileEnv)
        {
            _searchFolders = searchFolder;
        }

        public List<string> SearchFolders
        {
            get { return _searchFolders; }
        }

        public void Cancel(bool value)
        {
            _isCanceled = value;
        }

        /// <summary>
        /// Returns an empty string unless an exception ends the run, in which case it returns the
        /// localized copy-error text; failed activations are stored on their items instead. i is
        /// the caller's running count of processed items and all is the total, so progress can span
        /// several calls.
        /// </summary>
        public string InstallFileUpdates(List<SelectUpdatesDialogItem> data, EventHandler<DownloadProgressChangedEventArgs> progressHandler,
                                         ref double i, double all)
        {
            string errorMessage = string.Empty;
            // Destinations already written in this call, shared across all items, so a file
            // referenced by two items is copied only once.
            List<string> differentFiles = new List<string>();

            try
            {
                // Ranks items: unlisted types get 0 and come first, then Media 1, CalibrationSet
                // 2, SpotColorDetail and StandardDetail 3. List.Sort is not stable, so items of
                // equal rank may change order.
                data.Sort((a, b) =>
                {
                    int aVal = 0, bVal = 0;
                    if (a.EntityType == EntityType.Media)
                        aVal = 1;
                    else if (a.EntityType == EntityType.CalibrationSet)
                        aVal = 2;
                    else if (a.EntityType == EntityType.SpotColorDetail || a.EntityType == EntityType.StandardDetail)
                        aVal = 3;

                    if (b.EntityType == EntityType.Media)
                        bVal = 1;
                    else if (b.EntityType == EntityType.CalibrationSet)
                        bVal = 2;
                    else if (b.EntityType == EntityType.SpotColorDetail || b.EntityType == EntityType.StandardDetail)
                        bVal = 3;

                    return aVal - bVal;
                });


                // StandardDetail, CalibrationSet and SpotColorDetail are pre-seeded so the summary check below can
                // index them without a key lookup failing; other types are added on first success.
                var log = new Dictionary<EntityType, int>();
                log.Add(EntityType.StandardDetail, 0);
                log.Add(EntityType.CalibrationSet, 0);
                log.Add(EntityType.SpotColorDetail, 0);

                foreach (SelectUpdatesDialogItem item in data)
                {
                    // Progress is reset to 0 and the loop ends; items already handled keep their
                    // new state and still count in the summary.
                    if (_isCanceled)
                    {
                        progressHandler(this, new DownloadProgressChangedEventArgs(0));
                        break;
                    }

                    // Files are copied before activation, so an item whose activation fails still
                    // leaves its files in place.
                    this.InstallFileUpdate(differentFiles, item);
                    IQuarorioResult result = ActivateItems(item);
                    if (result.Succeeded)
                    {
                        if (!log.ContainsKey(item.EntityType))
                        {
                            log.Add(item.EntityType, 0);
                        }

                        log[item.EntityType] += 1;

                        item.InstallationState = InstallationState.History;
                        Trace(BasicTools.Logging.TraceLevels.Info, item.EntityName + " update is now History item");
                    }
                    else
                    {
                        // A failed activation marks only this item Invalid with the result's user
                        // message; the loop goes on.
                        item.UpdateType = EntityUpdateType.Invalid;
                        item.ErrorMessage = result.UserMessage;
                        Trace(BasicTools.Logging.TraceLevels.Fatal, result.UserMessage);
                    }

                    _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);

                    // Skipped when all is 0, which avoids dividing by zero. i is read before it is
                    // incremented: with i = 0 and all = 4, the items report 0, 25, 50 and 75.
                    if (all != 0)
                    {
                        progressHandler(this, new DownloadProgressChangedEventArgs((int)(i++ / all * 100)));
                    }
                }

                // Written only if a standard, calibration set or spot color was activated; Media
                // counts are kept but not reported.
                if (log[EntityType.StandardDetail] != 0 || log[EntityType.CalibrationSet] != 0 || log[EntityType.SpotColorDetail] != 0)
                {
                    _env.DbCommon.WriteApplicationEvent(
                        Properties.Resources.ApplicationEventSource_DownloadCenterFileLoadService,
                        string.Format(Properties.Resources.ApplicationEvent_FileLoadServiceUpdatesSummary, log[EntityType.StandardDetail],
                                      log[EntityType.CalibrationSet], log[EntityType.SpotColorDetail]));
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a file copy, resets progress and ends the run;
                // items processed earlier keep their results.
                progressHandler(this, new DownloadProgressChangedEventArgs(0));

                errorMessage = Properties.Resources.FileLoadServiceFile_CopyFileError;
                Log(e, errorMessage);
            }

            return errorMessage;
        }

        /// <summary>
        /// Copies each referenced file to the relative path GetBaseFreeFilePath leaves; relative
        /// results go under AppDataPath, and rooted ones are used as they are.
        /// </summary>
        private void InstallFileUpdate(List<string> differentFiles, SelectUpdatesDialogItem item)
        {
            foreach (string file in item.ReferencedFiles)
            {
                string fileDest = string.Empty;
                fileDest = this.GetBaseFreeFilePath(file, item.Id);

                if (!Path.IsPathRooted(fileDest))
                {
                    fileDest = Path.Combine(_env.AppDataPath, fileDest);
                }

                lock (FileCopyLock)
                {
                    if (!differentFiles.Contains(fileDest))
                    {
                        differentFiles.Add(fileDest);

                        // create folder if it doesnt exist
                        if (!Directory.Exists(Path.GetDirectoryName(fileDest)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(fileDest));
                        }

                        // An existing destination is overwritten; its attributes are reset to
                        // Normal first, clearing read-only and similar flags.
                        if (File.Exists(fileDest))
                        {
                            Trace(BasicTools.Logging.TraceLevels.Info, item.EntityName + " update already exists in destination folder, file: " + fileDest);
                            File.SetAttributes(fileDest, FileAttributes.Normal);
                        }
                        Trace(BasicTools.Logging.TraceLevels.Info, item.EntityName + " update copied to destination folder, file: " + fileDest);
                        File.Copy(file, fileDest, true);
                    }
                }
            }
        }

        /// <summary>
        /// Standards, calibration sets and spot colors are activated passively by entity id; Media
        /// and other types need no activation and count as success.
        /// </summary>
        private IQuarorioResult ActivateItems(SelectUpdatesDialogItem item)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();
            switch (item.EntityType)
            {
                case EntityType.StandardDetail:
                    result = _env.Activation.ActivatePassive<StandardDetail>(item.EntityId);
                    break;
                case EntityType.CalibrationSet:
                    result = _env.Activation.ActivatePassive<CaliContainer>(item.EntityId);
                    break;
                case EntityType.SpotColorDetail:
                    result = _env.Activation.ActivatePassive<SpotColorDetail>(item.EntityId);
                    break;
                default:
                    result = QuarorioResultFactory.GetSuccess();
                    break;
            }

            return result;
        }

        /// <summary>
        /// For each search folder, folder\id\ is removed before folder\, because removing folder\
        /// first would leave id\ in the path. Example: with folder C:\S and id G, the file
        /// C:\S\G\media\a.xml gives media\a.xml. string.Replace removes every occurrence, not only
        /// a leading one.
        /// </summary>
        public string GetBaseFreeFilePath(string file, Guid id)
        {
            foreach (string folder in _searchFolders)
            {
                file = file.Replace(folder + Path.DirectorySeparatorChar + id.ToString() + Path.DirectorySeparatorChar, string.Empty);
                file = file.Replace(folder + Path.DirectorySeparatorChar, string.Empty);
            }
            file = file.Replace(GetItemUpdateFolder(id) + Path.DirectorySeparatorChar, string.Empty);
            file = file.Replace(GetUpdateFolder() + Path.DirectorySeparatorChar, string.Empty);
            file = file.Replace(_env.AppDataPath, string.Empty);

            return file;
        }

        public override string ToString()
        {
            return "FileInstaller";
        }
    }
}
