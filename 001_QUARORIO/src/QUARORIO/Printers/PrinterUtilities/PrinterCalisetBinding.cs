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
            CurrentPrintmodeConfigurationForCaliset = new PrintmodeConfigurationForCaliset { CurrentChoosenInkColorDomain = Parts.InkColorDomain };
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterCalisetBinding> Environment { get; internal set; }

        /// <summary>
        /// The print mode a calibration set of the model is bound to: the model's inks.
        /// </summary>
        public PrintmodeConfigurationForCaliset CurrentPrintmodeConfigurationForCaliset { get; private set; }
    }
}
