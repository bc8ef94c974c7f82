namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// Records an event of the server's work (e.g. updates installed) under its source.
        /// </summary>
        bool WriteApplicationEvent(string source, string message);
    }
}
