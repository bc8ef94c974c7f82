/*
 * Exposes the printer-calibration table as a get-only property of the entity tables.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbPrinterCali PrinterCali { get; }
    }
}
