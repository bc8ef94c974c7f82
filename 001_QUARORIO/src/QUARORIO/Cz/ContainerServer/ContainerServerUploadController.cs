/*
 * Uploads one container's file to the container server through StatelessUpload, which keeps the
 * file and its related files in memory instead of reading them from the database. Each chunk
 * carries the upload credentials and an index derived from the bytes already sent. Progress goes
 * to the system as it changes. When the transfer ends, whether it succeeded or failed, the file
 * and ticket records are removed and progress is reported as 100; the system is then told whether
 * the upload finished or failed. The container is stored in the database only on success.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.ContainerServer;
using System.Net.Sockets;
using QUARORIO.Db;
using QUARORIO.Cz.Network.Data;
using System.Diagnostics;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.CoZone;
using CPTools.Pools.ContainerServer.System;
using QUARORIO.Cz.Network.Data.Container;
using BasicTools.Logging;

namespace QUARORIO.Cz.ContainerServer
{
    public class ContainerServerUploadController : StatelessUpload
    {
        /// <summary>
        /// Last progress percent reported by the base, a multiple of 5 between 0 and 100.
        /// </summary>
        private int _process = 0;        
        private DTOCoZoneContainer _uploadContainer;
        private string _uploadUserName;
        private string _uploadPassword;
        private ICzContainerServerControllerSystem _system;

        public int ProcessCount
        {
            get { return _process; }
        }
        public DTOCoZoneContainer UploadContainer
        {
            get { return _uploadContainer; }
            set { _uploadContainer = value; }
        }
        public string UploadUserName
        {
            get { return _uploadUserName; }
            set { _uploadUserName = value; }
        }

        public string UploadPassword
        {
            get { return _uploadPassword; }
            set { _uploadPassword = value; }
        }


        public ContainerServerUploadController(CzContainerServerSystem system, DTOCoZoneContainer uploadContainer, string uploadUsername, string uploadPassword)
            : base(system.Session, 0, 5242880)
        {
            _system = system;
            _uploadContainer = uploadContainer;
            _uploadUserName = uploadUsername;
            _uploadPassword = uploadPassword;
        }


        protected override void RetryTransfer()
        {
        }
        protected override bool FileTransferFinished()
        {
            return true;
        }

        protected override void TicketConnectionFailed(Guid coZoneTicketId)
        {
            // Related files come from the in-memory list given to Init, not from the database.
            List<DTOCoZoneFile> relatedCoZoneFiles = GetRelatedFiles(coZoneTicketId);
            ProcessTransferFailed(coZoneTicketId, relatedCoZoneFiles);
        }

        protected override void TicketFilesTransferFinished(Guid coZoneTicketID, List<DTOCoZoneFile> relatedCoZoneFiles)
        {
            Trace(TraceLevels.Spam, _uploadContainer.Name + " uploaded.");
            _system.Db.AddOrUpdateCoZoneItem(UploadContainer);
            // Cleanup runs after the container is saved and before the finished event, so
            // listeners see the container stored and the transfer records gone.
            DoCleanup(coZoneTicketID, relatedCoZoneFiles);
            _system.OnUploadProgressChanged(100, _uploadContainer);
            _system.OnUploadFinished(_uploadContainer);
        }

        protected override void TicketFilesTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles)
        {
            ProcessTransferFailed(coZoneTicketId, relatedCoZoneFiles);                        
        }

        protected override void FileTransferProcess(int process)
        {
            _system.OnUploadProgressChanged(process, _uploadContainer);
            _process = process;
        }

        protected override CpFileChunk CreateTransferData(byte[] data, long totalTransfer)
        {
            CpContainerFileChunk imageChunk = new CpContainerFileChunk();
            imageChunk.UploadUsername = UploadUserName;
            imageChunk.UploadPassword = UploadPassword;
            imageChunk.Id = FileId;
            // totalTransfer is the byte count already sent, so the chunk number is a zero-based
            // index: with 5 MiB chunks, offsets 0, 5 MiB and 10 MiB give 0, 1 and 2.
            imageChunk.ChunkNumber = GetChunksCount(totalTransfer);
            imageChunk.Data = data;            
            return imageChunk;
        }

        private void DoCleanup(Guid coZoneTicketID,List<DTOCoZoneFile> relatedCoZoneFiles)
        {
            foreach (DTOCoZoneFile file in relatedCoZoneFiles)
            {
                _system.Db.RemoveCoZoneFile(file.ID);
            }
            _system.Db.RemoveCoZoneTicket(coZoneTicketID);
        }

        private void ProcessTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles)
        { 
			Trace(TraceLevels.Warning, _uploadContainer.Name + " not uploaded, upload failed.");
                        
			DoCleanup(coZoneTicketId, relatedCoZoneFiles);

            // Progress is set to 100 on failure too, so a progress display ends full before the
            // failure event arrives.
            _system.OnUploadProgressChanged(100, _uploadContainer);
            _system.OnUploadFailed(_uploadContainer);
        }
    }
}
