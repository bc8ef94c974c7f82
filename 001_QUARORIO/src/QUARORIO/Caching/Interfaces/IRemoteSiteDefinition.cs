using System;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The remote proofing site an image's process definition names: a site of the remote site
    /// pool by ID or name, or a custom FTP server or network location.
    /// </summary>
    public interface IRemoteSiteDefinition : IRemoteSiteLocation
    {
        bool ExportJobForRemoteProofing { get; }

        Guid RemoteSiteID { get; }

        string RemoteSiteName { get; }

        bool PrintOnLocalPrinterBeforeExporting { get; }
    }
}
