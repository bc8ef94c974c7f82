using System;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// Makes the export/import tasks of the entity kinds, and sends jobs to remote proofing sites.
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

        IExportImportJob CreateExportImportJob();

        /// <summary>
        /// Sends the job's package to its remote site; throws when it cannot.
        /// </summary>
        void UploadTask(IExportImportJob job);
    }
}
