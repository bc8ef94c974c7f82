namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// Where jobs for a remote proofing site go: its FTP server (with the user name) or its
    /// network location, a folder.
    /// </summary>
    public interface IRemoteSiteLocation
    {
        string FtpServerUrl { get; }

        string FtpUserName { get; }

        string NetworkLocation { get; }
    }
}
