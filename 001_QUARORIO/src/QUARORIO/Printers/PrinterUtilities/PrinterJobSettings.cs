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

        /// <summary>
        /// The job settings of a printer of the model.
        /// </summary>
        internal PrinterJobSettings(PrinterBase.PrinterModelCapabilities parts)
        {
            Parts = parts;
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterEnvironment<PrinterJobSettings> Environment { get; internal set; }

        public bool HorizontalBorderless { get; set; }

        public bool VerticalBorderless { get; set; }
    }
}
