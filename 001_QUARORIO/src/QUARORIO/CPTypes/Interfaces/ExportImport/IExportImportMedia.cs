using QUARORIO.CPTypes.PaperSettings;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// The export/import of a paper type (.media).
    /// </summary>
    public interface IExportImportMedia : IExportImportTask
    {
        PaperTypeClass Media { get; set; }
    }
}
