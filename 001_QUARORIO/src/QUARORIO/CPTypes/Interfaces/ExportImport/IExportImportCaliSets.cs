namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// The export/import of a calibration set (.caliSet).
    /// </summary>
    public interface IExportImportCaliSets : IExportImportTask
    {
        QUARORIO.CP.CaliContainers.CaliContainer CaliContainer { get; set; }
    }
}
