using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;

namespace QUARORIO.CPTypes.Interfaces.FileLoadService
{
    /// <summary>
    /// What the update searches, imports and installs work with: the app data folder, the pools,
    /// the update entries, activation, the export/import engine and the database.
    /// </summary>
    public interface IFileLoadServiceEnv
    {
        /// <summary>
        /// The app data folder, with a trailing separator.
        /// </summary>
        string AppDataPath { get; }

        IEntityUpdateItemPool EntityUpdateItemPool { get; }

        IDbCommon DbCommon { get; }

        IEntityActivation Activation { get; }

        IExportImportEngine ExportImportEngine { get; }

        IPaperPool PaperPool { get; }

        IPrinterTypePool PrinterTypePool { get; }

        ICaliContainerPool CaliPool { get; }

        IStandardPool StdPool { get; }

        ISpotColorPool SpotPool { get; }
    }
}
