namespace QUARORIO.CPTypes.ExportImport
{
    /// <summary>
    /// The constants of the export/import engine.
    /// </summary>
    public static class QuarorioExportImportConstantsEnums
    {
        /// <summary>
        /// How an export or import job ended.
        /// </summary>
        public enum QuarorioExportImportError
        {
            None,
            ExportFailed,
            ImportFailed,
        }
    }
}
