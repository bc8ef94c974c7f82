namespace QUARORIO.CPTypes.SpotColors
{
    /// <summary>
    /// Where the colours of a spot-colour set are kept: in a GMX file, or in a file on another
    /// server (read each time, or kept in a buffer).
    /// </summary>
    public enum SpotDbType
    {
        GMX_File,
        RemoteFile,
        BufferedRemoteFile,
    }
}
