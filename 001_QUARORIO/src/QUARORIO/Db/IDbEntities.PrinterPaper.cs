/*
 * Exposes the printers' paper-settings table as a get-only property of the entity tables.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbPrinterPaper PrinterPaper { get; }
    }
}
