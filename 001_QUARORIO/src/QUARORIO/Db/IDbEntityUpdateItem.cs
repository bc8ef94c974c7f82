using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.FileLoadService;

namespace QUARORIO.Db
{
    /// <summary>
    /// The table of the update entries.
    /// </summary>
    public interface IDbEntityUpdateItem
    {
        IEnumerable<SelectUpdatesDialogItem> Get();

        /// <summary>
        /// Adds the entry or replaces the one of its ID.
        /// </summary>
        bool Set(SelectUpdatesDialogItem item);

        /// <summary>
        /// False when there is no entry of that ID.
        /// </summary>
        bool Remove(Guid id);
    }
}
