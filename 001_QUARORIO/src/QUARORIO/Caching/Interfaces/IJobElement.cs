namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A part of a job that the validation checks: the job itself or one of its images.
    /// </summary>
    public interface IJobElement
    {
    }
}
