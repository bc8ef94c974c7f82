using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// Helpers that join printer models to calibration sets.
    /// </summary>
    public static class PrinterUtil
    {
        /// <summary>
        /// How the binding's printer model binds calibration sets.
        /// </summary>
        public static PrinterCalisetBinding GetPrinterCalisetBinding(IPrinterTypePool printerTypePool, CaliContainer.Binding binding)
        {
            return printerTypePool.CreatePrinterCalisetBindingFromType(binding.PrinterType);
        }
    }
}
