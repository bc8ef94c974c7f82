namespace QUARORIO.Db
{
    /// <summary>
    /// Database access of the editing side: the catalogue tables (papers, calibration sets,
    /// standards, spot colours, printers). Each area declares its members in a partial file.
    /// </summary>
    public partial interface IDbGUI
    {
    }
}
