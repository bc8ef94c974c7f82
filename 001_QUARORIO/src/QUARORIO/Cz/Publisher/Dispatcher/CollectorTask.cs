/*
 * A dispatcher task carrying a batch of update items, which the dispatcher can fold into an equal
 * waiting task through Merge instead of queuing a second one.
 */
using System.Collections.Generic;
using System.Linq;

using QUARORIO.CPTypes.System;
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    public class CollectorTask : Task
    {
        #region Members

        private UpdateItem[] _updateItems;

        #endregion

        #region CollectorTask
        public CollectorTask(UpdateItem[] updateItems)
        {
            _updateItems = updateItems;
        } 
        #endregion

        #region Properties


        public UpdateItem[] UpdateItems
        {
            get { return _updateItems; }
        } 
        #endregion

        #region Methods

        /// <summary>
        /// Appends the other task's items after this one's in a new array and always reports
        /// success; duplicate items are kept.
        /// </summary>
        public virtual bool Merge(CollectorTask task)
        {
            List<UpdateItem> items = new List<UpdateItem>();
            items.AddRange(_updateItems);
            items.AddRange(task.UpdateItems);
            _updateItems = items.ToArray();
            return true;
        } 
        #endregion
    }
}
