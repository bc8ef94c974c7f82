namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Which printer types a printer-type query returns. The values are flags, so that a caller
    /// can ask for several kinds at once.
    /// </summary>
    [global::System.Flags]
    public enum PrinterTypeFilter
    {
        SupportedByActivePrinters,
        HasNoVirtualPrinter,
        ALL = 2,
        Local = 4,
        Virtual = 8,
        NoNetworkPrinter = 16,
        FILTER_NON_DEVELOPMENT = 32,
        LICENSED = 64,
        FILTER_NO_LICENSES = 128,
        DynamicMediaPrinterTypesOnly = 256,
        InstalledPrinterInstance = 512,
        PrinterModel = 1024,
    }
}
