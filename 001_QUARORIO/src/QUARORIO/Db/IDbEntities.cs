namespace QUARORIO.Db
{
    /// <summary>
    /// The entity tables of the database, one repository each. Each area declares its table in
    /// this partial interface.
    /// </summary>
    public partial interface IDbEntities
    {
    }
}
