using QUARORIO.Caching.Interfaces;
using QUARORIO.Interfaces.QuarorioResult;
using QUARORIO.Nesting;
using QUARORIO.Types;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// Sends the jobs of remote proofing to their remote sites.
    /// </summary>
    public interface IRemoteService
    {
        /// <summary>
        /// Whether the job goes to a remote site, by its image or its workflow.
        /// </summary>
        bool IsRemoteJob(IJob job, IImage img, IWorkflow frameWf);

        /// <summary>
        /// Sends the job to its remote site; jobState becomes RemoteProofing unless the job is
        /// printed here first.
        /// </summary>
        IQuarorioResult CheckRemoteProofing(IJob job, IImage img, IWorkflow frameWf, INestingTemplate template, ref PrintStatus jobState);
    }
}
