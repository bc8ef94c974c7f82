// Stand-in for the printer-model library (Printers.dll): the Epson models, which there drive the
// printers through their drivers. Here a model only describes itself (licence, inks, native
// papers, advanced paper settings) and talks to no device.
using System;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The base of the Epson models.
    /// </summary>
    [FactoryProductVariant(typeof(EpsonAdvancedPaper))]
    public abstract class EpsonBase : PrinterBase
    {
        public override Licenses License
        {
            get { return Licenses.EPSON_PRINTER_LIC; }
        }

        protected override IAdvancedPaper CreateAdvancedPaper(Guid paperType)
        {
            return new EpsonAdvancedPaper();
        }
    }
}
