/*
 * Exposes the calibration-set table as a get-only property of the entity tables.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbCaliContainers CaliContainer { get; }
    }
}
