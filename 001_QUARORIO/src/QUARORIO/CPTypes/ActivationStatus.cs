namespace QUARORIO.CPTypes
{
    /// <summary>
    /// Where an entity (paper type, calibration set, standard, spot colour) stands: known but not
    /// yet downloaded, installed but not activated, activated, or deactivated.
    /// </summary>
    public enum ActivationStatus
    {
        NotActivated,
        NotDownloaded,
        Activated,
        Deactivated,
    }
}
