namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// Writes the parts of a job as XML.
    /// </summary>
    public interface IJobAccessor
    {
        string GetXmlFromLabel(ILabel label);

        string GetXmlFromFrame(IFrame frame);
    }
}
