namespace QUARORIO.Types
{
    /// <summary>
    /// The kind of a proof job.
    /// </summary>
    public enum JobType
    {
        WorkflowJob,
        InspectionJob,
    }
}
