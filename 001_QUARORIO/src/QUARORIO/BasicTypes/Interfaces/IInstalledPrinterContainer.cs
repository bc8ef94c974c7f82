using QUARORIO.PrnShared.LocalPrinterPools;

namespace QUARORIO.BasicTypes.Interfaces
{
    /// <summary>
    /// An object that holds an installed printer, as the print subsystem looks printers up.
    /// </summary>
    public interface IInstalledPrinterContainer
    {
        IInstalledPrinter InstalledPrinter { get; }
    }
}
