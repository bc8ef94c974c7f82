/*
 * Base for every container-server task: Process runs the task through the CommunicationController
 * given to the constructor. It also lowers the inherited waiting interval from Task's default of
 * 500 to 10.
 */
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Controller;
using BasicTools.Logging;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public abstract class ContainerServerTask : Task
    {
        private QUARORIO.Cz.Publisher.Controller.CommunicationController<ContainerServerTask> _controller;

        public ContainerServerTask(QUARORIO.Cz.Publisher.Controller.CommunicationController<ContainerServerTask> controller)
        {
            _controller = controller;
            _waitingInterval = 10;
        }
        protected override TaskResult ProcessInternal()
        {
            return _controller.Process(this);
        }
    }
}
