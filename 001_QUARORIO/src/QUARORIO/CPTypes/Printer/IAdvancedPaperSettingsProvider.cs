namespace QUARORIO.CPTypes.Printer
{
    /// <summary>
    /// An object that gives access to a printer paper's advanced settings.
    /// </summary>
    public interface IAdvancedPaperSettingsProvider
    {
    }
}
