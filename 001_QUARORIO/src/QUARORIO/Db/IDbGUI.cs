namespace QUARORIO.Db
{
    /// <summary>
    /// Database access of the editing side: the catalogue tables (papers, calibration sets,
    /// standards, spot colours, printers). Each area declares its members in a partial file.
    /// </summary>
    public partial interface IDbGUI
    {
        /// <summary>
        /// The entity tables, one property a table.
        /// </summary>
        IDbEntities Entities { get; }
    }
}
