/*
 * Container-state controller step for installing an imported container: it logs the activation and
 * sets the ticket's target state to Installing before the base preprocessing runs. A task that is
 * not a CzContainerImportTask goes to the exception handler and stops preprocessing with false.
 */
using System;
using QUARORIO.CPTypes.CoZone;
using System.Diagnostics;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.Localized.Resources.Properties;
using BasicTools.Logging;


namespace QUARORIO.Cz.ContainerServer
{
    public class CzContainerInstallationController : CzContainerStatusController
    {        
        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                CzContainerImportTask task = (CzContainerImportTask)czDispatcherTask;
                Trace(TraceLevels.Spam, task.ContainerTicket.Name + " activated.");
                task.ContainerTicketNewState = JobTicketState.Installing;
            }
            catch (Exception e)
            {
                HandleDownloadPreprocessingUnexpectedException(e);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        public override string ToString()
        {
            return "Installation";
        }   
    }
}
