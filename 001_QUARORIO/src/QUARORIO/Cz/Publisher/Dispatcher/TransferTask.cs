/*
 * A dispatcher task that hands one file's transfer to the transfer queue. Processing initializes
 * the transfer with the file id and retry count and registers it, so the transfer itself runs
 * later on the queue's thread. Two tasks are equal when they carry the same file id.
 */
using System;

using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Network.Data;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    public class TransferTask : Task
    {
        #region Members

        private ITransfer _downloadItem;
        private ITransferQueue _queue;
        private Guid _coZoneFileId; 
        private int _retryCount;

        #endregion


        #region TransferTask
        public TransferTask(ITransfer downloadItem, ITransferQueue queue, Guid coZoneFileId)
        {
            _downloadItem = downloadItem;
            _coZoneFileId = coZoneFileId;
            _queue = queue;
        } 
        #endregion


        #region Properties
        public Guid CoZoneFileId
        {
            get { return _coZoneFileId; }
        }

        public int RetryCount
        {
            get { return _retryCount; }
            set { _retryCount = value; }
        } 
        #endregion

        #region Methods
        #region ToString
        public override string ToString()
        {
            return "DownloadTask " + _coZoneFileId + " " + _retryCount;
        } 
        #endregion

        #region Equals
        public override bool Equals(object other)
        {
            // Equality goes by file id only; CompareTo gives -1 for any object that is not a
            // TransferTask, so such an object is never equal.
            return CompareTo(other) == 0;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (!(obj is TransferTask))
            {
                return -1;
            }
            return _coZoneFileId.CompareTo((obj as TransferTask).CoZoneFileId);
        } 
        #endregion

        #region GetHashCode
        public override int GetHashCode()
        {
            return base.GetHashCode();
        } 
        #endregion

        #endregion


        #region Internal

        protected override TaskResult ProcessInternal()
        {
            // Reports Succeeded as soon as the transfer is queued, so the dispatcher does not wait
            // for the transfer to finish; the queue skips a transfer equal to one it already
            // holds.
            _downloadItem.Init(CoZoneFileId,RetryCount);
            _queue.Register(_downloadItem);
            return TaskResult.Succeeded;
        }

        #endregion


    }
}
