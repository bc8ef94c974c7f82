namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// Folders of the CoZone transfers, relative to the app data path.
    /// </summary>
    public static class CoZoneConstants
    {
        public const string CoZoneUploadPath = "CoZoneUpload";

        public const string CoZoneHotfolderPath = "CoZoneHotfolder";
    }
}
