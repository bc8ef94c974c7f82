/*
 * Shared driver for one file transfer, upload or download; subclasses supply the transfer itself,
 * the file lookups and the ticket callbacks. Init binds the transfer to a file id and loads its
 * record. Process marks the record Running, runs TransferFile, re-reads the record and maps the
 * result to a file state. It then checks whether all files of the owning ticket are done. Cancel
 * sets a flag that the transfer loops poll and blocks until the running TransferFile returns.
 * Equality is by file id alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.Db;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [Log("CoZone")]
    public abstract class Transfer<T>:TraceBase<Transfer<T>>, ITransfer, IEquatable<ITransfer> where T:Transfer<T>
    {
        /// <summary>
        /// Signalled while no transfer is running, so Cancel blocks only during TransferFile.
        /// </summary>
        private ManualResetEvent _cancelCompleted = new ManualResetEvent(false);
        /// <summary>
        /// Progress is computed in 20 steps and then multiplied by 5, giving percentages in steps
        /// of 5.
        /// </summary>
        private const int _progressScale = 20;
        private Guid _fileId = Guid.Empty;
       
        private int _maxRetry;

        private bool _isCanceled;
        protected DTOCoZoneFile _coZoneFile;
        private int _currentRetry = 0;

        public bool IsCanceled { get { return _isCanceled; } }

        public string FilePath
        {
            get { return GetLocalFilePath(_fileId, _coZoneFile.FileName); }
        }

        public Guid FileId
        {
            get { return _fileId; }
        }

        public int RetryCount
        {
            get { return _currentRetry; }
        }

        public abstract CzResult TransferFile(DTOCoZoneFile coZoneFile);

        protected abstract List<DTOCoZoneFile> GetRelatedFiles(Guid coZoneTicketId);
       
        protected abstract void TicketFilesTransferFinished(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles);
        protected abstract void TicketFilesTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles);
        protected abstract void TicketConnectionFailed(Guid coZoneTicketId);
        protected abstract bool FileTransferFinished();
        protected abstract void RetryTransfer();
        protected abstract void FileTransferProcess(int process);
       
        protected abstract void UpdateCoZoneFileState(DTOCoZoneFile coZoneFile);

        protected abstract DTOCoZoneFile GetFile(Guid id);

        public Transfer(int maxRetry)
        {
            // Starting signalled lets Cancel return at once when nothing is running.
            _cancelCompleted.Set();
            _maxRetry = maxRetry;
        }

        public void Init(Guid coZoneFileId, int currentRetry)
        {
            _fileId = coZoneFileId;
            _currentRetry = currentRetry;
            _coZoneFile = GetFile(coZoneFileId);
            TraceIf(_coZoneFile == null, TraceLevels.Error, "CoZone File not found: " + coZoneFileId.ToString());
            
            // The record is looked up before this check, so an empty id still reaches GetFile
            // before the exception is thrown.
            if (_fileId == Guid.Empty)
            {
                throw new ArgumentNullException();
            }
        }

        public override string ToString()
        {
            
            return "Transfer " + FileId;
        }

        public TaskResult Process()
        {
            // A missing record, or one already Canceled, counts as success and nothing is
            // transferred.
            if (_coZoneFile == null || _coZoneFile.State == TransferState.Canceled)
            {
                Trace(TraceLevels.Info, "Transmission Canceled");
                return TaskResult.Succeeded;
            }
            _coZoneFile.State = TransferState.Running;
            UpdateCoZoneFileState(_coZoneFile);
            // Reset just before TransferFile, so any Cancel called from now on waits for the
            // transfer to stop.
            _cancelCompleted.Reset();
            Trace(TraceLevels.Spam, "Transmission");
           
            CzResult result;
            try
            {
                result = TransferFile(_coZoneFile);
                Trace(TraceLevels.Spam, "Transmission Result: " + result.ToString());
            }
            finally
            {
                // Signalled again once TransferFile returns or throws, which releases any Cancel
                // that is waiting.
                _cancelCompleted.Set();
            }
           
                     
            // Re-read after the transfer, so a cancellation recorded for the file in the meantime
            // is seen and the result is dropped.
            _coZoneFile = GetFile(_coZoneFile.ID);
            if (_coZoneFile == null || _coZoneFile.State == TransferState.Canceled)
            {
                Trace(TraceLevels.Info, "Transmission Canceled");
                return TaskResult.Succeeded;
            }
            ProcessTransferResult(result,_coZoneFile);
            CheckTicketFileReferences(_coZoneFile.CoZoneTicketId);
            return TaskResult.Succeeded;
        }


        public void Cancel()
        {
            Trace(TraceLevels.Spam, "Cancel");
            _isCanceled = true;
            _cancelCompleted.WaitOne();
        }



        protected string GetLocalFilePath(Guid id, string fileName)
        {
            // Full paths are resolved so that parts such as ".." in the name are applied before
            // the prefix check: a name "..\x" resolves into the parent folder, fails the check and
            // yields null.
            string fileFolder = Path.GetFullPath(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneHotfolderPath, id.ToString()));
            string cozoneFile = Path.GetFullPath(Path.Combine(fileFolder, fileName));
            // A trailing separator is added so that a sibling folder whose name begins with the
            // same id does not pass the prefix test.
            string folderPrefix = fileFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!cozoneFile.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                Trace(TraceLevels.Warning, "File name outside of hotfolder: " + fileName);
                return null;
            }
            return cozoneFile;
        }

        protected int GetProgress(long totalTransfer, long totalSize)
        {
            // A zero transfer count is treated as one byte.
            if (totalTransfer == 0)
            {
                totalTransfer = 1;
            }
            // Example: 3 of 10 MB gives 0.3 * 20 = 6, and times 5 that is 30. 9.9 of 10 MB
            // truncates to 19, giving 95, so only the full size reaches 100.
            int percent = (int)((double)totalTransfer / totalSize * _progressScale);
            percent *= 5; //to 100
            return percent;
        }

        private void ProcessTransferResult(CzResult result, DTOCoZoneFile coZoneFile)
        {
            // A canceled transfer leaves the file in the Running state set by Process.
            if(IsCanceled)
            {
                return;
            }
            switch (result)
            {
                case CzResult.RequestCompleted:
                    coZoneFile.State = TransferState.Completed;
                    UpdateCoZoneFileState(coZoneFile);
                    if (!FileTransferFinished())
                    {
                        coZoneFile.State = TransferState.Failed;
                        UpdateCoZoneFileState(coZoneFile);
                    }
                    break;
                case CzResult.ConnectionFailed:
                    TicketConnectionFailed(coZoneFile.CoZoneTicketId);
                    break;
                default:
                    // With a retry limit of 0, as both controllers pass, any retry count of 0 or
                    // more goes straight to Failed.
                    if (_currentRetry < _maxRetry)
                    {
                        RetryTransfer();
                    }
                    else
                    {
                        coZoneFile.State = TransferState.Failed;
                        UpdateCoZoneFileState(coZoneFile);
                    }
                    break;
            }
            
        }

        protected void CheckTicketFileReferences(Guid coZoneJobTicketId)
        {
            // Finished means every related file is Completed, so an empty list counts as finished;
            // failed means at least one file is Failed. The two cannot both hold, and while files
            // are still pending neither callback runs.
            bool finished = true;
            bool failed = false;
            
            List<DTOCoZoneFile> relatedCoZoneFiles = GetRelatedFiles(coZoneJobTicketId);
            if(relatedCoZoneFiles == null)
            {
                return;
            }

            foreach (DTOCoZoneFile coZoneFile in relatedCoZoneFiles)
            {
                if (coZoneFile.State != TransferState.Completed)
                {
                    finished = false;
                }
                if (coZoneFile.State == TransferState.Failed)
                {
                    failed = true;
                }

            }
            if (finished)
            {
                TicketFilesTransferFinished(coZoneJobTicketId, relatedCoZoneFiles);
            }

            if (failed)
            {
                TicketFilesTransferFailed(coZoneJobTicketId, relatedCoZoneFiles);
            }
        }

        public bool Equals(ITransfer other)
        {
            return FileId == other.FileId;
        }
    }
}
