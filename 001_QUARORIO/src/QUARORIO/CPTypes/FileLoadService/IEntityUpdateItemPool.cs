/*
 * Holds the update entries as SelectUpdatesDialogItem objects. Lookups return lists of entries or
 * one entry by ID. An entry is created for an entity and a source, then saved to or removed from
 * the pool; both of those calls answer with a bool.
 */
using System;
using System.Collections.Generic;

namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// The update entries of the server: found, pending, installed and kept as history.
    /// </summary>
    public interface IEntityUpdateItemPool
    {
        List<SelectUpdatesDialogItem> GetAllEntityUpdateItems();

        List<SelectUpdatesDialogItem> GetPendingEntityUpdateItems(bool withErrorEntities);

        List<SelectUpdatesDialogItem> GetEntityUpdateItems(UpdateDataType type, Guid entityId);

        List<SelectUpdatesDialogItem> GetPendingValidUpdates(UpdateDataType type);

        SelectUpdatesDialogItem GetEntityUpdateItem(Guid id);

        bool UpdateEntityUpdateItemPool(SelectUpdatesDialogItem item);

        bool RemoveEntityUpdateItem(SelectUpdatesDialogItem item);

        SelectUpdatesDialogItem CreateEntityUpdateItem(Guid entityId, UpdateDataType updateType);
    }
}
