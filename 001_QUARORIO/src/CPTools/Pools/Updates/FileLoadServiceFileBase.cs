using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;

namespace CPTools.Pools.Updates
{
    /// <summary>
    /// Base of the update sources that find exported entities in a folder: the search checks the
    /// source and hands it to the subclass, which builds the entries with the import installer.
    /// </summary>
    public abstract class FileLoadServiceFileBase<T> : FileLoadServiceBase<T>
    {
        protected readonly UpdateImportInstaller _importInstaller;

        protected FileLoadServiceFileBase(IFileLoadServiceEnv env)
            : base(env)
        {
            _importInstaller = new UpdateImportInstaller(env);
        }

        public abstract string GetDefaultSource();

        protected abstract bool IsSourceValid(string sourcePath);

        protected abstract SearchForUpdateResult SearchForUpdatesIntern(string path, EventHandler<DownloadProgressChangedEventArgs> progressHandler);

        protected abstract string InstallUpdatesIntern(List<SelectUpdatesDialogItem> data, EventHandler<DownloadProgressChangedEventArgs> progressHandler);

        /// <summary>
        /// The entries found in the folder; none (NoDataFound) for a source that is not valid.
        /// </summary>
        public SearchForUpdateResult SearchForUpdates(string path, EventHandler<DownloadProgressChangedEventArgs> progressHandler)
        {
            if (!IsSourceValid(path))
            {
                return new SearchForUpdateResult { ActionResult = ActionResult.NoDataFound };
            }

            return SearchForUpdatesIntern(path, progressHandler);
        }

        /// <summary>
        /// Stores the entries in the update entry pool.
        /// </summary>
        protected void SyncUpdateEntityPool(List<SelectUpdatesDialogItem> items)
        {
            items.ForEach(i => _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(i));
        }
    }
}
