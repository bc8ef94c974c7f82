namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// Where an update entry came from.
    /// </summary>
    public enum UpdateDataType
    {
        OpenColor,
        ColorSet,
        Printer,
        CoZoneHotfolder,
        onlyImport,
        fileSystemSource,
        updateFileSource,
        openColorInstallation,
    }
}
