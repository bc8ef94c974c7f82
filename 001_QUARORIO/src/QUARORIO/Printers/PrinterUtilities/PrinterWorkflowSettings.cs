using System;
using QUARORIO.CP.Printer;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// The workflow settings of a printer model, without a printer.
    /// </summary>
    public class PrinterWorkflowSettings
    {
        public PrinterWorkflowSettings(Type printerClass)
        {
            Parts = PrinterFactoryUtil.CreatePrinterModelPart(printerClass);
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterWorkflowSettings> Environment { get; internal set; }
    }
}
