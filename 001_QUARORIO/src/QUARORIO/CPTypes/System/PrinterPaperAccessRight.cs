namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Which level of paper settings an editor may change: both (the printer's and the printer
    /// type's), only one of them, none, or none while showing the printer's (Read) or the printer
    /// type's (ReadOnly) values.
    /// </summary>
    public enum PrinterPaperAccessRight
    {
        All_Configurable,
        Printer_Only,
        Printer_Type_Only,
        Read,
        ReadOnly,
        None,
    }
}
