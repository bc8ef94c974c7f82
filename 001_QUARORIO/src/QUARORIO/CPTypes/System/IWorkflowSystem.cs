using QUARORIO.CPTypes.ProductInfo;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The system as the job workflows see it: its licence, database and pools.
    /// </summary>
    public interface IWorkflowSystem
    {
        IProductInfo ProductInfo { get; }

        ICPDatabase SystemDB { get; }

        IWorkflowPools WorkflowPools { get; }
    }
}
