namespace QUARORIO.CPTypes.SpotColors
{
    /// <summary>
    /// The kind of spot-colour database a colour is found in.
    /// </summary>
    public enum SpotDbType
    {
        GMX_File,
        RemoteFile,
        BufferedRemoteFile,
        CxF,
    }
}
