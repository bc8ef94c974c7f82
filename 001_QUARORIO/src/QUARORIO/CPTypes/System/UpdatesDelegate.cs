namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Tells of changed database rows; fullRefresh asks to read everything again.
    /// </summary>
    public delegate void UpdatesDelegate(UpdateItem[] updateIDs, bool fullRefresh);
}
