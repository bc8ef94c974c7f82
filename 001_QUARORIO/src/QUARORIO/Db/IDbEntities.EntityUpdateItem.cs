/*
 * Exposes the update-entry table as a get-only property of the entity tables.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbEntityUpdateItem EntityUpdateItem { get; }
    }
}
