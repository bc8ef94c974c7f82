/*
 * Runs registered transfers one at a time, in order, on a single background thread. Register skips
 * a transfer equal to one already queued and starts the worker if none is active. The worker
 * processes the head outside the lock and dequeues it only on success. A failed or throwing
 * transfer cancels everything still queued and ends the worker, leaving the items queued until the
 * next Register starts a new worker. Stop cancels all queued items and ends the worker, while Stop
 * with a file id cancels just that file's transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using QUARORIO.Cz.Publisher.Interfaces;
using BasicTools.Logging;
using System.Runtime.InteropServices;
using BasicTools;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("CoZone")]
    public class TransferQueue : TraceBase<TransferQueue>,ITransferQueue, IDisposable
    {
        #region Members
        /// <summary>
        /// Guards _downloadThread and the decision to start a worker; the queue itself is locked on
        /// its own instance.
        /// </summary>
        private object _downloadThreadLock = new object();
        private Queue<ITransfer> _downloadQueue;
        private Thread _downloadThread;
        /// <summary>
        /// Pause between transfers; it stays 0 unless set, in which case the worker goes straight
        /// to the next item.
        /// </summary>
        private int _waitingTime;

        /// <summary>
        /// Signalled by Stop; the worker checks it between items, and a new worker resets it.
        /// </summary>
        private ManualResetEvent _stopThread = new ManualResetEvent(false);
        // Set by the worker, under the queue lock, when it decides to end, so a transfer
        // registered while that thread is still alive starts a new worker.
        private bool _downloadThreadLeaving;

        #endregion

        #region TransferQueue
        public TransferQueue()
        {

            _downloadQueue = new Queue<ITransfer>();
            
        }
        #endregion

        #region Properties

        public int WaitingTime
        {
            get { return _waitingTime; }
            set { _waitingTime = value; }
        } 
        #endregion

        #region Methods

        public void Register(ITransfer downloadTask)
        {
            Trace(TraceLevels.Debug, "Add Download: " + downloadTask.ToString());
            bool exists = false;
            lock (_downloadQueue)
            {
                foreach (ITransfer d in _downloadQueue)
                {
                    // Duplicates are judged by the transfer's Equals; a duplicate is dropped, and
                    // no worker is started for it.
                    if (d .Equals( downloadTask))
                    {
                        exists = true;
                        break;
                    }
                }
                if (exists)
                {
                    return;
                }
                _downloadQueue.Enqueue(downloadTask);
            }
            InitDownloadThread();
        }

        public void Dispose()
        {
            Stop();
        }

        public void Stop()
        {
            Trace(TraceLevels.Debug, "Stop Download Thread");
            // Signalled before cancelling and joining, so the worker leaves after its current item
            // instead of taking the next.
            _stopThread.Set();
            Clear();
            lock (_downloadThreadLock)
            {
                if (_downloadThread == null)
                {
                    return;
                }
                // Waits up to 1000 ms, then aborts a worker that is still running.
                if (_downloadThread.IsAlive && !_downloadThread.Join(1000))
                {
                    Trace(TraceLevels.Debug, "Kill Download Thread");
                    _downloadThread.Abort();
                }
                _downloadThread = null;
            }
        }

        /// <summary>
        /// Cancels only the first queued transfer with that file id; it stays queued and is not
        /// removed here.
        /// </summary>
        public void Stop(Guid coZoneFile)
        {
            Trace(TraceLevels.Debug, "Stop Download for CoZoneFile with id:"+coZoneFile.ToString());
            lock (_downloadQueue)
            {
                foreach (ITransfer d in _downloadQueue)
                {
                    if (d.FileId == coZoneFile)
                    {
                        d.Cancel();
                        break;
                    }
                }
            }
        }

        public override string ToString()
        {
            return "DownloadQueue";
        }

        #endregion

        #region Internal

        private void InitDownloadThread()
        {
            lock (_downloadThreadLock)
            {
                // A live worker that has decided to leave no longer reads the queue, so a new one
                // is started in its place.
                if (_downloadThread != null && _downloadThread.IsAlive && !_downloadThreadLeaving)
                {
                    return;
                }
                Trace(TraceLevels.Debug, "Start Download Thread");
                _stopThread.Reset();
                _downloadThreadLeaving = false;
                _downloadThread = new Thread(RunDownloadThread);
                _downloadThread.CurrentCulture = Thread.CurrentThread.CurrentCulture; 
                _downloadThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                _downloadThread.Name = "DownloadThread";
                _downloadThread.Start();
            }
        }

        /// <summary>
        /// Cancels every queued item, upload or download, but leaves them queued.
        /// </summary>
        private void Clear()
        {
            Trace(TraceLevels.Debug, "Clear Download Queue");
            lock (_downloadQueue)
            {
                foreach (ITransfer d in _downloadQueue)
                {
                    d.Cancel();
                }
            }
        }

        private void RunDownloadThread()
        {
            do
            {
                try
                {
                    ITransfer download = null;
                    lock (_downloadQueue)
                    {
                        if (_downloadQueue.Count == 0)
                        {
                            Trace(TraceLevels.Debug,"Queue empty");
                            _downloadThreadLeaving = true;
                            break;
                        }
                        // Peeked, not dequeued, so Stop and Stop with a file id can still reach
                        // the running transfer to cancel it.
                        download = _downloadQueue.Peek();
                    }
                    // Stays Failed when Process throws, so an exception is handled like a failed
                    // result.
                    TaskResult result = TaskResult.Failed;
                    try
                    {
                        // Runs outside the lock, so Register and cancellation are not blocked
                        // while a transfer is in progress.
                        result = download.Process();
                    }
                    catch (Exception e)
                    {
                        Logging.LogException(e);
                    }
                    lock (_downloadQueue)
                    {
                        if (result != TaskResult.Succeeded)
                        {
                            // Cancels the failed head and every transfer behind it; they stay
                            // queued for a later worker.
                            Clear();
                            _downloadThreadLeaving = true;
                            break;
                        }
                        _downloadQueue.Dequeue();
                    }
                }
                catch (Exception e)
                {
                    // Errors outside Process also cancel the queue and end the worker; the dead
                    // thread is replaced on the next Register.
                    Logging.LogException(e);
                    Clear();
                    break;
                }
            }
            while (! _stopThread.WaitOne(_waitingTime));
        }

        #endregion
    }
}
