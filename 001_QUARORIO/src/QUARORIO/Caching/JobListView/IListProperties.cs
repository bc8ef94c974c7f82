namespace QUARORIO.Caching.JobListView
{
    /// <summary>
    /// The text of a row of the job list, by column.
    /// </summary>
    public interface IListProperties
    {
        string GetColumnValue(string columnID);
    }
}
