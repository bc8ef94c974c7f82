/*
 * Reacts to the end of a container download. The base Download class fetches the file chunk by
 * chunk and checks its checksum, then calls back here to move the owning container ticket to
 * Downloaded or to Error. On failure, the local file and its database record are removed before
 * the ticket is marked as failed. Only tickets stored as container tickets are touched; any other
 * ticket type found for the id is left alone.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.ContainerServer;
using System.Net.Sockets;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Db;
using System.IO;
using System.Diagnostics;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Utility;
using CPTools.Pools.ContainerServer.System;

using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Localized.Resources.Properties;
using BasicTools.Logging;

namespace QUARORIO.Cz.ContainerServer
{
    public class ContainerServerDownloadController: Download
    {
        private ICzContainerServerControllerSystem _system;
        /// <summary>
        /// Passes a retry limit of 0 to the base, so a failed file goes straight to Failed whenever
        /// the retry count given to Init is zero or more.
        /// </summary>
        public ContainerServerDownloadController(ICzContainerServerControllerSystem system):base(system.Db, system.Session, 0)
        {
            _system = system;
        }

        /// <summary>
        /// Always reports success, so the base never turns a Completed file into Failed.
        /// </summary>
        protected override bool FileTransferFinished()
        {
            return true;            
        }
        protected override void RetryTransfer()
        {
            
        }

      
        protected override void TicketFilesTransferFinished(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles)
        {
            DTOCoZoneTicket jobTicket;
            
            _system.Db.GetCoZoneTicket(coZoneTicketId, out jobTicket);
            
            // The ticket is looked up again because the base passes only its id; if the ticket is
            // missing or of another type, its state is left unchanged.
            if (jobTicket is DTOCoZoneContainerTicket)
            {
                DTOCoZoneContainerTicket containerTicket = (DTOCoZoneContainerTicket)jobTicket;
                Trace(TraceLevels.Spam, containerTicket.Name + " downloaded.");                                
                _system.SetTicketState(containerTicket, JobTicketState.Downloaded, String.Empty);
            }                        
        }
        
        protected override void TicketConnectionFailed(Guid coZoneTicketId)
        {
            ProcessTransferFailed(coZoneTicketId);            
        }

        protected override void TicketFilesTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> relatedCoZoneFiles)
        {
            ProcessTransferFailed(coZoneTicketId);
        }

        protected override void FileTransferProcess(int process)
        {
            
        }

        /// <summary>
        /// Supplies the expected checksum for the base's comparison, taken from the last chunk
        /// response of the download; any other result type yields an empty string.
        /// </summary>
        protected override string GetCheckSum(CzResultData result, DTOCoZoneFile coZoneFile)
        {            
            if(result is CzContainerFileChunk)
            {
                return ((CzContainerFileChunk)result).FileChecksum;
            }
            return String.Empty;
        }

        private void ProcessTransferFailed(Guid coZoneTicketId)
        {            
            DTOCoZoneTicket jobTicket;
            _system.Db.GetCoZoneTicket(coZoneTicketId, out jobTicket);
            if (jobTicket is DTOCoZoneContainerTicket)
            {
                DTOCoZoneContainerTicket containerTicket = (DTOCoZoneContainerTicket)jobTicket;
                // The file is removed before the state change, so a ticket in Error no longer has
                // a partial download or a file record behind it.
                CleanupDTOCoZoneFile(containerTicket);
                Trace(TraceLevels.Warning, containerTicket.Name + " not downloaded, download failed.");
                _system.SetTicketState(containerTicket, JobTicketState.Error, Resources.DTOCoZoneContainerTicket_FileDonwloadFailedErrorMessage);
            }                                    
        }

        private void CleanupDTOCoZoneFile(DTOCoZoneContainerTicket containerTicket)
        {
            DTOCoZoneFile coZoneFile = null;
            // The file record shares its id with the ticket's ContentFileId, as written when the
            // download was queued.
            _system.Db.GetCoZoneFile(containerTicket.ContentFileId, out coZoneFile);
            if (coZoneFile != null)
            {
                // GetLocalFilePath returns null for a name that resolves outside the hotfolder;
                // File.Exists then returns false and nothing is deleted.
                string filePath = GetLocalFilePath(coZoneFile.ID, coZoneFile.FileName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            // The record is removed even when no record or no local file was found.
            _system.Db.RemoveCoZoneFile(containerTicket.ContentFileId);
        }
    }
}
