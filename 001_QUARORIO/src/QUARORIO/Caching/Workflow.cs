using System;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A workflow, with the remote proofing site its jobs are sent to.
    /// </summary>
    public class Workflow : IWorkflow
    {
        public string Name { get; set; }

        public bool ExportJobForRemoteProofing { get; set; }

        public Guid RemoteSiteId { get; set; }

        public bool PrintOnLocalPrinterBeforeExporting { get; set; }

        public Guid NestingTemplate { get; set; }
    }
}
