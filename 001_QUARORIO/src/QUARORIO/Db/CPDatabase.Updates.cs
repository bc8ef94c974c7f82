/*
 * Stores update entries by their Id and hands the database out as their IDbEntityUpdateItem view.
 * Set and Remove work under _lock and call Save without sending any change notice.
 * WriteApplicationEvent stores nothing and writes straight to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasicTools.Logging;
using QUARORIO.CPTypes.FileLoadService;

namespace QUARORIO.Db
{
    /// <summary>
    /// The update entries by their ID, and the application events, which go to the program's log
    /// under their source.
    /// </summary>
    public partial class CPDatabase : IDbEntityUpdateItem
    {
        private readonly Dictionary<Guid, SelectUpdatesDialogItem> _updateItems = new Dictionary<Guid, SelectUpdatesDialogItem>();

        IDbEntityUpdateItem IDbEntities.EntityUpdateItem
        {
            get { return this; }
        }

        IEnumerable<SelectUpdatesDialogItem> IDbEntityUpdateItem.Get()
        {
            lock (_lock)
            {
                // Returns a new list, so later table changes do not alter it, though the items are
                // the stored objects.
                return _updateItems.Values.ToList();
            }
        }

        bool IDbEntityUpdateItem.Set(SelectUpdatesDialogItem item)
        {
            lock (_lock)
            {
                // An entry with the same Id replaces the stored one.
                _updateItems[item.Id] = item;
                Save();
                return true;
            }
        }

        bool IDbEntityUpdateItem.Remove(Guid id)
        {
            lock (_lock)
            {
                // Save runs even when the Id was absent; the false result then tells the caller.
                bool removed = _updateItems.Remove(id);
                Save();
                return removed;
            }
        }

        public bool WriteApplicationEvent(string source, string message)
        {
            // Logged at Info level outside _lock; the method always returns true.
            Log.Write(source, TraceLevels.Info, message);
            return true;
        }
    }
}
