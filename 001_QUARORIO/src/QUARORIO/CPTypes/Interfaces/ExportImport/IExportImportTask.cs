using System;
using System.Collections.Generic;
using System.IO;
using QUARORIO.CPTypes.ExportImport;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// One export or import of an entity package (FileName): Export writes the entity with the
    /// files it refers to; Import unpacks a package into OutputFolder, reads the entity and
    /// compares it with the installed one; DeserializeSaveInColorProof saves it on the server.
    /// </summary>
    public interface IExportImportTask
    {
        Version CP05Version { get; set; }

        FileInfo FileName { get; set; }

        event EventHandler<QuarorioExportImportErrorOcuredEventArgs> ErrorOcured;

        event EventHandler<QuarorioExportImportJobFinishedEventArgs> JobFinished;

        event EventHandler<QuarorioExportImportProgressChangedEventArgs> ProgressChanged;

        void Export();

        void Import();

        /// <summary>
        /// Reads the entity from a package unpacked before by Import.
        /// </summary>
        void ContinueWithImport(string extractedFolder);

        string OutputFolder { get; }

        List<IQuarorioImportCompareResult> QuarorioImportCompareResults { get; }

        /// <summary>
        /// The import message of an entity identical to the installed one.
        /// </summary>
        string CreateIdenticalItemMessage();

        /// <summary>
        /// The entities imported in the same run; the entity may refer to them.
        /// </summary>
        void SetPendingImportKeys(List<Guid> keys);

        /// <summary>
        /// Puts the entity's files in place and saves it through its pool.
        /// </summary>
        void DeserializeSaveInColorProof(bool quiet);
    }
}
