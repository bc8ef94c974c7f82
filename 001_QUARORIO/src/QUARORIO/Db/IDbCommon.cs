namespace QUARORIO.Db
{
    /// <summary>
    /// General database access: the info rows, settings stored by section and key.
    /// </summary>
    public partial interface IDbCommon
    {
        bool ReadDbInfo(string section, string key, out string value);

        bool WriteDbInfo(string section, string key, string value);
    }
}
