namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// The outcome of a search for updates.
    /// </summary>
    public enum ActionResult
    {
        NoDataFound,
        Succeeded,
    }
}
