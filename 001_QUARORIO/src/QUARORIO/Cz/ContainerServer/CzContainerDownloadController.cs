/*
 * Container-state controller step that queues a container's content for download. Before the
 * status request it sets the ticket's target state to Ready. After the request it writes a file
 * record for the ticket's content and registers a download task for it. The rest of the handling
 * is left to the base CzContainerStatusController.
 */
using System;
using QUARORIO.Db;
using System.Net.Sockets;

using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.ContainerServer;
using QUARORIO.Cz.ContainerServer.Tasks;

using System.Diagnostics;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Localized.Resources.Properties;
using BasicTools.Logging;

namespace QUARORIO.Cz.ContainerServer
{
    public class CzContainerDownloadController : CzContainerStatusController
    {                               
        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                // The cast throws for any other task type; the exception goes to the handler and
                // false stops further preprocessing.
                CzContainerStateTask stateTask = (CzContainerStateTask)czDispatcherTask;
                stateTask.ContainerTicketNewState = JobTicketState.Ready;
            }
            catch (Exception e)
            {
                HandleDownloadPreprocessingUnexpectedException(e);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        protected override bool Postprocessing(ContainerServerTask czDispatcherTask, CzResultData result)
        {
            
            try
            {
                CzContainerStateTask stateTask = (CzContainerStateTask)czDispatcherTask;
                SaveCoZoneFileToDB(stateTask.ContainerTicket);
                System.RegisterDownloadTask(stateTask.ContainerTicket.ContentFileId);
                Trace(TraceLevels.Spam, stateTask.ContainerTicket.Name + " added in Download queue.");                
            }
            catch (Exception e)
            {
                // Errors here are handled and reported as true without running the base
                // postprocessing.
                HandleDownloadPostprocessingUnexpectedException(e);
                return true;
            }
            return base.Postprocessing(czDispatcherTask, result);
        }

        private void SaveCoZoneFileToDB(DTOCoZoneContainerTicket ticket)
        {
            DTOCoZoneFile cozoneFile = new DTOCoZoneFile();
            cozoneFile.CoZoneTicketId = ticket.ID;
            // The record reuses the ticket's ContentFileId as its id. That is the id the download
            // task is registered with, and the one the download controller later uses to find and
            // remove the record.
            cozoneFile.ID = ticket.ContentFileId;
            cozoneFile.State = TransferState.NotRunning;
            cozoneFile.Checksum = ticket.ContentChecksum;
            cozoneFile.TotalSize = ticket.ContentTotalSize;
            cozoneFile.FileName = ticket.ContentFilePath;
            System.Db.AddOrUpdateCoZoneFile(cozoneFile);
        }        
    }
}
