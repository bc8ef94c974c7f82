using System;
using QUARORIO.CP.Printer;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// The media configuration of a printer model, without a printer: the model's media as it is
    /// kept in the database.
    /// </summary>
    public class PrinterMediaConfig
    {
        public PrinterMediaConfig(Type printerClass)
        {
            Parts = PrinterFactoryUtil.CreatePrinterModelPart(printerClass);
            Media = new PrinterBase.MediaConfiguration { Model = Parts };
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; private set; }

        public PrinterBase.MediaConfiguration Media { get; private set; }

        public PrinterEnvironment<PrinterMediaConfig> Environment { get; internal set; }
    }
}
