namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A label printed with a job or an image; the job accessor writes it as a Label element.
    /// </summary>
    public interface ILabel
    {
    }
}
