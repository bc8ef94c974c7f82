/*
 * Imports a downloaded container by checking its content folder, then reports the outcome to the
 * Container Server as a state change. CzContainerRegistrationController reuses
 * CzContainerStatusController. Its own Preprocessing only decides ContainerTicketNewState
 * (Imported or Failed) and Message on the task; the inherited Preprocessing sends them, and the
 * inherited Postprocessing saves them to the database. The check runs through an
 * IFileLoadServiceContainer, which is either built from an environment or passed in directly.
 */
using BasicTools;
using BasicTools.Logging;
using CPTools.Pools.Updates;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.Localized.Resources.Properties;
using System;
using System.IO;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.Cz.Network;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;

namespace QUARORIO.Cz.ContainerServer
{


    public class CzContainerRegistrationController : CzContainerStatusController
    {
        private IFileLoadServiceContainer _fileLoadServiceContainer;

        public CzContainerRegistrationController(IFileLoadServiceEnv fileLoadServiceEnv)
        {
            _fileLoadServiceContainer = new FileLoadServiceFileContainer(fileLoadServiceEnv);
        }
        public CzContainerRegistrationController(IFileLoadServiceContainer fileLoadServiceContainer)
        {
            _fileLoadServiceContainer = fileLoadServiceContainer;
        }

        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                CzContainerImportTask currentTask = (CzContainerImportTask)czDispatcherTask;

                // A failed check is not an exception. It still goes through base.Preprocessing, so
                // Failed and its message reach the server.
                if (ValidateContainerContent(currentTask))
                {
                    Trace(TraceLevels.Detailed, currentTask.ContainerTicket.Name + " imported and waiting for activation.");
                    currentTask.ContainerTicketNewState = JobTicketState.Imported;
                }
                else
                {
                    Trace(TraceLevels.Minimal, currentTask.ContainerTicket.Name + " is not imported with error message: " + currentTask.Message);
                    currentTask.ContainerTicketNewState = JobTicketState.Failed;
                }
            }
            catch (Exception exc)
            {
                HandleDownloadPreprocessingUnexpectedException(exc);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        /// <summary>
        /// Only the first item of the search result decides: InstallNew or Reinstall means valid.
        /// An empty Items list throws here, and Preprocessing's catch turns that into a download
        /// error.
        /// </summary>
        private bool ValidateContainerContent(CzContainerImportTask importTask)
        {
            string source = GetContentFolder(importTask);

            SearchForUpdateResult checkResult = _fileLoadServiceContainer.SearchForUpdates(source, importTask.ContainerTicket);

            if (checkResult.Items[0].UpdateType == EntityUpdateType.InstallNew ||
                checkResult.Items[0].UpdateType == EntityUpdateType.Reinstall)
            {               
                return true;
            }
            else
            {
                // The text depends on the ticket's current state. Downloaded means the content
                // arrived but did not validate, and any other state is reported as a failed
                // download. Ticket and task both get the text, because the status step sends the
                // task's message and saves the ticket.
                if (importTask.ContainerTicket.State == JobTicketState.Downloaded)
                {
                    importTask.ContainerTicket.Message = Resources.FileLoadServiceCoZone_ValidationFailed;
                    importTask.Message = Resources.FileLoadServiceCoZone_ValidationFailed;
                    return false;
                }
                else
                {
                    importTask.ContainerTicket.Message = Resources.FileLoadServiceCoZone_DownloadFailed;
                    importTask.Message = Resources.FileLoadServiceCoZone_DownloadFailed;
                    return false;
                }
            }
        }

        /// <summary>
        /// If a folder named by ContentFileId exists under the default source, it is moved to a new
        /// GUID-named sibling and that path is returned. For example, .../42 becomes .../&lt;new
        /// guid&gt;, so a later cycle no longer finds .../42. Otherwise the missing path is traced
        /// and returned unchanged, and the search runs against it.
        /// </summary>
        private string GetContentFolder(CzContainerImportTask importTask)
        {
            string contentFolder = Path.Combine(_fileLoadServiceContainer.GetDefaultSource(), importTask.ContainerTicket.ContentFileId.ToString());

            if (Directory.Exists(contentFolder))  //if downloaded in last processing cycle
            {
                string tempContainerRootFolder = Path.Combine(_fileLoadServiceContainer.GetDefaultSource(), Guid.NewGuid().ToString()); 

                Directory.Move(contentFolder, tempContainerRootFolder); //move downloads folder to separated temp folder for each container

                return tempContainerRootFolder;
            }
            else
            {
                Trace(TraceLevels.Minimal, importTask.ContainerTicket.Name + " is not downloaded, folder is missing in CoZoneDownloads.");

                return contentFolder;
            }
        }
    }

}
