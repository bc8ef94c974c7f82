namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// A maintenance action the print service is asked to run on a printer.
    /// </summary>
    public enum PrinterActionType
    {
        NozzleCheck,
        HeadCleaning,
        MeasureMedia,
    }
}
