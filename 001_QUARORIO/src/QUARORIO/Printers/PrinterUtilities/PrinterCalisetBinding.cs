using System;
using QUARORIO.CP.Printer;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// How a printer model binds calibration sets, without a printer.
    /// </summary>
    public class PrinterCalisetBinding
    {
        public PrinterCalisetBinding(Type printerClass)
        {
            Parts = PrinterFactoryUtil.CreatePrinterModelPart(printerClass);
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterCalisetBinding> Environment { get; internal set; }
    }
}
