namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// Where an update entry is in its life: found and not installed yet (NotInstalled, or Pending
    /// for the downloaded updates of the pool), Installed, or done and kept as History.
    /// </summary>
    public enum InstallationState
    {
        Unknown,
        Pending,
        NotInstalled,
        Installed,
        History,
    }
}
