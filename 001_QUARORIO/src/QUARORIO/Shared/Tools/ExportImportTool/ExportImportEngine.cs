using System;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The server's export/import engine. Its tasks write an entity with the files it refers to
    /// into a package, and read a package back and save its entity through the pools. A package
    /// is a zip file: Entity.xml (&lt;Export Version=""&gt; holding the entity and &lt;Files&gt;,
    /// one &lt;File Path="" Entry=""/&gt; a file) and the files under Files/&lt;n&gt;/. A file
    /// goes back to the path the entity names it by; a relative path lies in the app data folder.
    /// Packages are unpacked into folders of their own under &lt;app data&gt;/ExportImport.
    /// Jobs go to remote proofing sites as packages of their own (ExportImportJob).
    /// </summary>
    public class ExportImportEngine : IExportImportEngine
    {
        public ExportImportEngine(string appDataPath, ISystemPools pools)
        {
            AppDataPath = appDataPath;
            Pools = pools;
        }

        internal string AppDataPath { get; private set; }

        internal ISystemPools Pools { get; private set; }

        public Version CP05Version
        {
            get { return typeof(ExportImportEngine).Assembly.GetName().Version; }
        }

        public IExportImportMedia CreateExportImportMedia()
        {
            return new ExportImportMedia(this);
        }

        public IExportImportCaliSets CreateExportImportCaliSets()
        {
            return new ExportImportCaliSets(this);
        }

        public IExportImportStandard CreateExportImportStandard()
        {
            return new ExportImportStandard(this);
        }

        public IExportImportSpot CreateExportImportSpot()
        {
            return new ExportImportSpot(this);
        }

        public IExportImportJob CreateExportImportJob()
        {
            return new ExportImportJob(this);
        }

        public void UploadTask(IExportImportJob job)
        {
            ((ExportImportJob)job).Upload();
        }
    }
}
