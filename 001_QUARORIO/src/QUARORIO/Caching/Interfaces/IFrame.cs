namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The marks printed around a job; the job accessor writes them as XML.
    /// </summary>
    public interface IFrame
    {
    }
}
