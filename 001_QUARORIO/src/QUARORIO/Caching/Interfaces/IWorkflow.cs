using System;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A workflow, with the remote proofing site its jobs are sent to.
    /// </summary>
    public interface IWorkflow : IWorkflowElement
    {
        bool ExportJobForRemoteProofing { get; }

        Guid RemoteSiteId { get; }

        bool PrintOnLocalPrinterBeforeExporting { get; }

        /// <summary>
        /// The workflow's nesting template; empty when it has none.
        /// </summary>
        Guid NestingTemplate { get; }
    }
}
