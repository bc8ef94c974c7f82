using System;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// A job sent to a remote proofing site (RemoteSiteID, else the custom site its image names),
    /// with what the site gets: the proof profiles, the password protection, whether the site may
    /// change the job, and whether its colour management is embedded.
    /// </summary>
    public interface IExportImportJob
    {
        IJob ImportExportJob { get; set; }

        Guid RemoteSiteID { get; set; }

        string RemoteSiteName { get; set; }

        bool FullProofProfileRequired { get; set; }

        bool UsePasswordProtection { get; set; }

        string Password { get; set; }

        bool DisableModificationAfterJobImport { get; set; }

        bool EmbeddedUseCase { get; set; }
    }
}
