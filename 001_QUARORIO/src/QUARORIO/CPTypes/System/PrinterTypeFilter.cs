namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Which printer types a printer-type query returns.
    /// </summary>
    public enum PrinterTypeFilter
    {
        SupportedByActivePrinters,
        HasNoVirtualPrinter,
    }
}
