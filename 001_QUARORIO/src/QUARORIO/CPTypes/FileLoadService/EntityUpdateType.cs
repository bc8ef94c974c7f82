namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// What installing an update entry would do, or why it cannot be installed.
    /// </summary>
    public enum EntityUpdateType
    {
        InstallNew,
        Reinstall,
        Update,
        Add,
        New,
        Delete,
        AllIdentical,
        FromOnline,
        Invalid,
        CannotBeImported,
        Error,
    }
}
