/*
 * Queued task carrying an array of UpdateItem values; when TasksDispatcher finds an equal idle
 * CollectorTask already queued, Merge appends the new task's items after the existing ones and
 * always returns true, so one queued task absorbs the other instead of a second being enqueued.
 */
using QUARORIO.CPTypes.System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    public class CollectorTask: Task
    {
        private UpdateItem[] _updateItems;
        
        public CollectorTask(UpdateItem[] updateItems)
        {
            _updateItems = updateItems;
        }

        public UpdateItem[] UpdateItems
        {
            get
            {
                return _updateItems;
            }
        }

        public virtual bool Merge(CollectorTask task)
        {
            List<UpdateItem> tasksToAdd = new List<UpdateItem>();

            tasksToAdd.AddRange(_updateItems);

            tasksToAdd.AddRange(task.UpdateItems);

            _updateItems = tasksToAdd.ToArray();

            return true;
        }

    }
}
