/*
 * Adds nothing to CzContainerStateTask, but it is a separate runtime type, and Task.Equals
 * compares runtime types.
 */
using QUARORIO.Cz.Publisher.Controller;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzContainerImportTask : CzContainerStateTask
    {
        public CzContainerImportTask(CommunicationController<ContainerServerTask> controller) : base(controller) { }
    }
}
