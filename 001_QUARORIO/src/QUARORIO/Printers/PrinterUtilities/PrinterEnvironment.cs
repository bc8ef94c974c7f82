using System;
using QUARORIO.CP.Printer;
using QUARORIO.CPInterop;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// What a part of a printer model (of the type TPart: the printer itself, its capabilities,
    /// media configuration, job or workflow settings, calibration-set binding) works with: the
    /// model, the printer type's settings, the product licences, the installation path and the
    /// system's pools. PrinterFactoryUtil makes one for each kind of part.
    /// </summary>
    public class PrinterEnvironment<TPart>
    {
        internal PrinterEnvironment()
        {
        }

        public PrinterBase.PrinterModelCapabilities Parts { get; internal set; }

        public PrinterBase Printer { get; internal set; }

        public PrinterTypeSettings TypeSettings { get; internal set; }

        public IProductInfo ProductInfo { get; internal set; }

        public string InstallationPath { get; internal set; }

        public IUnitPool UnitPool { get; internal set; }

        public IPaperPool PaperPool { get; internal set; }

        public IPrinterPaperPool PrinterPaperPool { get; internal set; }

        public IPrinterTypePool PrinterTypePool { get; internal set; }

        public IPrinterPool PrinterPool { get; internal set; }

        public ICaliContainerPool CaliContainerPool { get; internal set; }

        public Guid PrinterID { get; internal set; }

        public IInterop Interop { get; internal set; }
    }
}
