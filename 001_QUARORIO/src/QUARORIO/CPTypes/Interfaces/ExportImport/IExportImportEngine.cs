using System;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// Makes the export/import tasks of the entity kinds.
    /// </summary>
    public interface IExportImportEngine
    {
        /// <summary>
        /// The program's version, written into the packages it exports.
        /// </summary>
        Version CP05Version { get; }

        IExportImportMedia CreateExportImportMedia();

        IExportImportCaliSets CreateExportImportCaliSets();

        IExportImportStandard CreateExportImportStandard();

        IExportImportSpot CreateExportImportSpot();
    }
}
