using System;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// How an image is processed, as its hot folder or job ticket defines it; as a remote site
    /// definition, the remote proofing site an image's process definition names.
    /// </summary>
    public class ProcessDefinition : IProcessDefinition, IRemoteSiteDefinition
    {
        public IRemoteSiteDefinition RemoteSite { get; set; }

        public bool ExportJobForRemoteProofing { get; set; }

        public Guid RemoteSiteID { get; set; }

        public string RemoteSiteName { get; set; }

        public bool PrintOnLocalPrinterBeforeExporting { get; set; }

        public string FtpServerUrl { get; set; }

        public string FtpUserName { get; set; }

        public string NetworkLocation { get; set; }
    }
}
