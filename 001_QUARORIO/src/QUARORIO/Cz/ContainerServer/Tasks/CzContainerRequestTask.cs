/*
 * Task for requesting a container download. It carries the download id and a file-load
 * environment, and its controller processes it.
 */
using System;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.CPTypes.Interfaces.FileLoadService;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzContainerRequestTask : ContainerServerTask
    {
        public CzContainerRequestTask(CommunicationController<ContainerServerTask> controller) : base(controller) { }

        public Guid DownloadId{ get; set; }

        public IFileLoadServiceEnv Environment { get; set; }
    }
}
