using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CPTypes.Interfaces.ExportImport
{
    /// <summary>
    /// What sending jobs to remote proofing sites works with.
    /// </summary>
    public interface IExportImportSystem
    {
        ICPDatabase SystemDB { get; }

        IValidationSystem ValidationSystem { get; }

        IExportImportEngine ExportImportEngine { get; }

        IRemoteSitePool RemoteSitePool { get; }
    }
}
