namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The pools that printer paper settings are made of.
    /// </summary>
    public interface IPrinterPaperPools
    {
        IPrinterTypePool PrinterTypePool { get; set; }

        IPrinterPool PrinterPool { get; set; }

        IPaperPool PaperPool { get; set; }

        IPrinterPaperPool PrinterPaperPool { get; set; }
    }
}
