using System.Collections.Generic;

namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// All proof standards with their details, library and job-bound ones.
        /// </summary>
        QUARORIO.CP.Standard.Standard[] GetStandards();

        /// <summary>
        /// All workflows, with the standard and the standard versions they use.
        /// </summary>
        List<WorkflowLight> GetWorkflowDefsOptimized();
    }
}
