using System;
using System.IO;
using System.Collections.Generic;
using BasicTools;
using BasicTools.Logging;
using CPTools.Pools;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.BasicTools;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Dialogs;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;

namespace CPTools.Pools.Pools
{
    /// <summary>
    /// Implements the entity update item pool. It holds all available update items.
    /// </summary>
	[Log("Update")]
	public class EntityUpdateItemPool : TraceBase<EntityUpdateItemPool>, IEntityUpdateItemPool
	{
        private IDbEntityUpdateItem _db;
        private Dictionary<Guid, SelectUpdatesDialogItem> _list;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">Database access for the update items</param>
        public EntityUpdateItemPool(IDbEntityUpdateItem db)
        {
            _db = db;
            _list = new Dictionary<Guid, SelectUpdatesDialogItem>();
            // The pool is filled once here from the database. With a null db it starts empty, and
            // later UpdateEntityUpdateItemPool and RemoveEntityUpdateItem calls would dereference
            // the null db.
            InitList();
        }

        /// <summary>
        /// Checks if an updatable open color item with files not loaded into the open color project is available in this EntityUpdateItemPool,
        /// which contains the specified paper type in it.
        /// </summary>
        /// <param name="paperTypeId">PaperType id</param>
        /// <returns>true if such an open color item is available, otherwise false</returns>
        public bool IsUninstalledOpenColorItemPaperAvaliable(Guid paperTypeId)
        {
            foreach(SelectUpdatesDialogItem item in GetAllEntityUpdateItems())
            {
                // Check if item is an open color item.
                if(item.Source == UpdateDataType.OpenColor)
                {
                    // Check if open color item is neither deleted nor new.
                    if (item.UpdateType != EntityUpdateType.Delete && item.UpdateType != EntityUpdateType.New)
                    {
                        SelectUpdatesDialogItemOpenColorContext openColorItem = item.Context as SelectUpdatesDialogItemOpenColorContext;

                        // Check if files were loaded into the open color project
                        if (openColorItem == null || openColorItem.OpenColorProject.CaliSetFilter == null)
                        {
                            return true;
                        }

                        // Check if any cali set contains the paper type.
                        if (openColorItem.OpenColorProject.CaliSetFilter.Exists(
                            f => new List<Guid>(f.PaperTypeIds).Exists(p => (p == paperTypeId))))
                        {
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Gets all the not installed printer ids for the updatable open project.
        /// </summary>
        /// <returns>An array of printer types which are not installed already.</returns>
        public Guid[] GetUninstalledOpenColorItemPrinterTypes()
        {
            // Returns after the first open color item that is neither New nor Delete, so only that
            // item's printer types are collected.
            var ids = new List<Guid>();
            
            foreach (var item in GetAllEntityUpdateItems())
            {
                // The type has to be an open color item.
                if (item.Source != UpdateDataType.OpenColor)
                {
                    continue;
                }
                
                // Check if open color item is neither deleted nor new.
                if (item.UpdateType == EntityUpdateType.Delete || item.UpdateType == EntityUpdateType.New)
                {
                    continue;
                }

                var openColorItem = item.Context as SelectUpdatesDialogItemOpenColorContext;
                
                // Check if files were loaded into the open color project
                if (openColorItem == null || openColorItem.OpenColorProject.CaliSetFilter == null)
                {
                    return ids.ToArray();
                }
                
                //Collect Ids
                foreach (var id in openColorItem.OpenColorProject.PrinterTypesFilter)
                {
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }

                return ids.ToArray();
            }
            
            return ids.ToArray();
        }

        /// <summary>
        /// Returns true if at least one open color item is available, which contains any cali of the cali parameter, otherwise returns false.
        /// </summary>
        /// <param name="cali">The cali to check for.</param>
        public bool IsOpenColorItemAvailable(CaliContainer cali)
        {
            foreach(SelectUpdatesDialogItem item in GetAllEntityUpdateItems())
            {
                // Check if item is an open color item.
                if(item.Source == UpdateDataType.OpenColor)
                {
                    SelectUpdatesDialogItemOpenColorContext openColorItem = item.Context as SelectUpdatesDialogItemOpenColorContext;
                    if (openColorItem == null)   
                    {
                        continue;     
                    }

                    // Items are not filtered by update type here, so New and Delete items also
                    // count.
                    if (openColorItem.OpenColorProject.ExistsCaliSet(new List<CaliContainer>{cali}))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region IEntityUpdateItemPool Members

        /// <summary>
        /// Gets all update items of the pool.
        /// </summary>
        /// <returns>get all update items</returns>
        public List<SelectUpdatesDialogItem> GetAllEntityUpdateItems()
        {
            List<SelectUpdatesDialogItem> ret = new List<SelectUpdatesDialogItem>();
            // Copies the values under the lock, so the caller gets a snapshot that later pool
            // changes do not affect.
            lock (_list)
            {
                ret.AddRange(_list.Values);
            }
            return ret;
        }

        /// <summary>
        /// Gets all pending update items of the pool.
        /// </summary>
        /// <param name="withErrorEntities">Return failed updates or not</param>
        /// <returns>get all pending update items</returns>
        public List<SelectUpdatesDialogItem> GetPendingEntityUpdateItems(bool withErrorEntities)
        {
            List<SelectUpdatesDialogItem> ret = new List<SelectUpdatesDialogItem>();
            lock (_list)
            {
                foreach (SelectUpdatesDialogItem item in _list.Values)
                {
					// Pending New open color items are left out unless withErrorEntities is set.
					// The final filter then keeps only Pending items, so the else branch adds
					// nothing that survives except other pending items.
					if (item.InstallationState == InstallationState.Pending &&
						item.UpdateType == EntityUpdateType.New &&
						item.Source == UpdateDataType.OpenColor)
					{
						if (withErrorEntities)
							ret.Add(item);
					}
					else
						ret.Add(item);
                }
            }
			return ret.FindAll(i => i.InstallationState == InstallationState.Pending);
        }

        /// <summary>
        /// Gets all update items of the pool for an special entitiy.
        /// </summary>
        /// <param name="type">Type of the entity, colorset, printer or conversionset</param>
        /// <param name="entityId">Id of the entitiy</param>
        /// <returns>get all update items for an special entity</returns>
        public List<SelectUpdatesDialogItem> GetEntityUpdateItems(UpdateDataType type, Guid entityId)
        {
            List<SelectUpdatesDialogItem> ret = new List<SelectUpdatesDialogItem>();
            lock (_list)
            {
                foreach (SelectUpdatesDialogItem item in _list.Values)
                {
                    if (item.Source == type && item.EntityId == entityId)
                        ret.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets all updates which can be installed.
        /// </summary>
        /// <param name="type">Type of the entities</param>
        /// <returns>get all updates which can be installed</returns>
        public List<SelectUpdatesDialogItem> GetPendingValidUpdates(UpdateDataType type)
        {
            List<SelectUpdatesDialogItem> ret = new List<SelectUpdatesDialogItem>();
            lock (_list)
            {
                foreach (SelectUpdatesDialogItem item in _list.Values)
                {
                    // New items are left out, so only updates to entities that already exist are
                    // returned.
                    if (item.Source == type && item.InstallationState == InstallationState.Pending &&
                        item.UpdateType != EntityUpdateType.New)
                        ret.Add(item);
                }
            }
            return ret;
        }
		
        /// <summary>
        /// Gets an speical update item.
        /// </summary>
        /// <param name="id">Id of the update item</param>
        /// <returns>get an speical update item</returns>
        public SelectUpdatesDialogItem GetEntityUpdateItem(Guid id)
        {
            SelectUpdatesDialogItem ret = null;
            lock (_list)
            {
                if (_list.ContainsKey(id))
                    ret = _list[id];
            }
            return ret;
        }		

        /// <summary>
        /// Adds or updates an update item of the pool.
        /// </summary>
        /// <param name="item">SelectUpdatesDialogItem</param>
        /// <returns>true if successfull, otherwise false</returns>
        public bool UpdateEntityUpdateItemPool(SelectUpdatesDialogItem item)
        {
            Trace(TraceLevels.Verbose, "Set entity update " + item.Id.ToString()
                 + " " + item.InstallationState.ToString() + " " + item.UpdateType.ToString());

            lock (_list)
            {
                // The database write happens first, and the in-memory entry changes only when it
                // succeeds, so the pool never holds an item the database rejected.
                if (_list.ContainsKey(item.Id))
                {
                    if (!_db.Set(item))
                        return false;
                    _list[item.Id] = item;
                }
                else
                {
                    if (!_db.Set(item))
                        return false;
                    _list.Add(item.Id, item);
                }
                // Installed items no longer need their downloaded data, so their temporary folders
                // are removed right after they are stored.
                if (item.InstallationState == InstallationState.Installed)
                    RemoveTempFolderData(item);
            }
            return true;
        }

        /// <summary>
        /// Removes an update item from the pool.
        /// </summary>
        /// <param name="item">SelectUpdatesDialogItem</param>
        /// <returns>true if successfull, otherwise false</returns>
        public bool RemoveEntityUpdateItem(SelectUpdatesDialogItem item)
        {
            Trace(TraceLevels.Verbose, "Remove entity update " + item.Id.ToString());
            lock (_list)
            {
                // Temporary folders are deleted even when the database remove then fails, which
                // leaves the item in the pool without its files.
                RemoveTempFolderData(item);
                if (_db.Remove(item.Id))
                {
                    _list.Remove(item.Id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Create a new update item.
        /// </summary>
        /// <param name="entityId">update item entity id</param>
        /// <param name="updateType">update item update type</param>
        /// <returns>get new update item</returns>
        public SelectUpdatesDialogItem CreateEntityUpdateItem(Guid entityId, UpdateDataType updateType)
        {
            //check if there is already an update to handle for the entity
            List<SelectUpdatesDialogItem> items = GetEntityUpdateItems(updateType, entityId);
            if (items.Count > 0)
            {
                Trace(TraceLevels.Verbose, "Get existing update item " + entityId.ToString() + " " + updateType.ToString());
                return items[0];
            }

            Trace(TraceLevels.Verbose, "Create new update item " + entityId.ToString() + " " + updateType.ToString());
            // The new item is not added to the pool; callers must pass it to
            // UpdateEntityUpdateItemPool to store it.
            return new SelectUpdatesDialogItem
            {
                Id = Guid.NewGuid(),
                EntityId = entityId,
                Source = updateType,
                Version = string.Empty,
                Date = DateTime.Now,
                InstallationState = InstallationState.Pending,
            };
        }

        #endregion
        #region Overrides of Object

        /// <summary>
        /// This method overrides the base ToString() and returns the class name.
        /// </summary>
        /// <returns>A string that represents the current object</returns>
        public override string ToString()
        {
            return "EntityUpdateItemPool";
        }

        #endregion


        private void InitList()
        {
            if (_db == null)
                return;

            lock (_list)
            {
                _list.Clear();
                foreach (SelectUpdatesDialogItem item in _db.Get())
                {
                    _list.Add(item.Id, item);
                }
            }            
        }

        /// <summary>
        /// Deletes the temporary data inside the file system which is connected to the installation of the update
        /// </summary>
        /// <param name="item">the update item<</param>
        private void RemoveTempFolderData(SelectUpdatesDialogItem item)
        {
            // Per-item data lives under the suite app data folder, in a subfolder named by item
            // id, e.g. <appdata>/<UpdateDataFolder>/<item Id>.
            string folder = System.IO.Path.Combine(
                SoftwareSuiteEnvironment.GetAppDataPathForSuite(),
                SelectUpdatesDialogItem.UpdateDataFolder);

            // Only ColorSet and Printer items have an id-named subfolder to delete. Failures are
            // logged, not thrown, so the caller's pool update still goes ahead.
            if (item.Source == UpdateDataType.ColorSet || item.Source == UpdateDataType.Printer)
            {
                try
                {
                    string subFolder = System.IO.Path.Combine(folder, item.Id.ToString());
                    if (Directory.Exists(subFolder))
                    {
                        Trace(TraceLevels.Verbose, "Remove temporary files for " + item.Id.ToString());
                        Directory.Delete(subFolder, true);
                    }
                }
                catch (Exception e)
                {
                    Logging.LogException(e);
                }
            }

            //do not delete extracted files folder if it is used as part of the plugin
            if (item.InstallationState == InstallationState.Pending &&
                !item.IsInstalledAsReference)
            {
                DeleteExtractedFilesFolder(item);
            }
        }

        /// <summary>
        /// Deletes the temporary folder which might not contain any files but was created in the process of importing
        /// </summary>
        /// <param name="item">the update item<</param>
        private void DeleteExtractedFilesFolder(SelectUpdatesDialogItem item)
        {
            try
            {
                // Errors are ignored, so a folder that is locked by another process stays on disk.
                if (Directory.Exists(item.ExtractedFilesFolder))
                {
                    Trace(TraceLevels.Verbose, "Remove temporary files for " + item.Id.ToString());
                    Directory.Delete(item.ExtractedFilesFolder, true);
                }
            }
            catch (Exception)
            {
                //if the temporary folder is used by an application then delete it later on
            }
        }
	}
}
