namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A named element of a workflow.
    /// </summary>
    public interface IWorkflowElement
    {
        string Name { get; }
    }
}
