/*
 * Exposes the printer-type and paper-type assignment table as a get-only entity-table property.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbPrinterTypePaper PrinterTypePaper { get; }
    }
}
