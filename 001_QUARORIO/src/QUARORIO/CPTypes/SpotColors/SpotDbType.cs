namespace QUARORIO.CPTypes.SpotColors
{
    /// <summary>
    /// Where the colours of a spot-colour set are kept: in a GMX file, in a file on another
    /// server (read each time, or kept in a buffer), or in a CxF file.
    /// </summary>
    public enum SpotDbType
    {
        GMX_File,
        RemoteFile,
        BufferedRemoteFile,
        CxF,
    }
}
