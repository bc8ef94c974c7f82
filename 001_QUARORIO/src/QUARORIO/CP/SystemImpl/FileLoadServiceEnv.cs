/*
 * Bundles what the update searches, imports and installs work with. The app-data path, database
 * access, activation, update entries and export-import engine are fixed when it is built, while
 * each pool property reads through to the system pools on every access. CPSystem.Start passes
 * itself as those pools, so a pool it sets after this point is still seen here.
 */
using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The environment the system hands to its update searches, imports and installs.
    /// </summary>
    public class FileLoadServiceEnv : IFileLoadServiceEnv
    {
        /// <summary>
        /// Held as the whole system rather than as single pools, so the getters below never hand
        /// out a stale pool.
        /// </summary>
        private readonly ISystemPools _pools;

        /// <summary>
        /// No argument is checked, so a null only shows up when its property is read.
        /// </summary>
        public FileLoadServiceEnv(string appDataPath, ISystemPools pools, IDbCommon dbCommon, IEntityActivation activation,
            IEntityUpdateItemPool entityUpdateItemPool, IExportImportEngine exportImportEngine)
        {
            AppDataPath = appDataPath;
            _pools = pools;
            DbCommon = dbCommon;
            Activation = activation;
            EntityUpdateItemPool = entityUpdateItemPool;
            ExportImportEngine = exportImportEngine;
        }

        public string AppDataPath { get; private set; }

        public IEntityUpdateItemPool EntityUpdateItemPool { get; private set; }

        public IDbCommon DbCommon { get; private set; }

        public IEntityActivation Activation { get; private set; }

        public IExportImportEngine ExportImportEngine { get; private set; }

        public IPaperPool PaperPool
        {
            get { return _pools.PaperPool; }
        }

        public IPrinterTypePool PrinterTypePool
        {
            get { return _pools.PrinterTypePool; }
        }

        public ICaliContainerPool CaliPool
        {
            get { return _pools.CaliContainers; }
        }

        public IStandardPool StdPool
        {
            get { return _pools.StdPool; }
        }

        public ISpotColorPool SpotPool
        {
            get { return _pools.SpotColorPool; }
        }
    }
}
