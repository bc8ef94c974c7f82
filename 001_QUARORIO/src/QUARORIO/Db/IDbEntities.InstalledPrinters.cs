/*
 * Adds two get-only tables to the entity tables: printer actions and label templates.
 */
namespace QUARORIO.Db
{
    public partial interface IDbEntities
    {
        IDbPrinterAction PrinterAction { get; }

        IDbLabelTemplate LabelTemplates { get; }
    }
}
