using System;
using QUARORIO.CP.Printer;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// The job settings of a printer model, without a printer.
    /// </summary>
    public class PrinterJobSettings
    {
        public PrinterJobSettings(Type printerClass)
        {
            Parts = PrinterFactoryUtil.CreatePrinterModelPart(printerClass);
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterJobSettings> Environment { get; internal set; }
    }
}
