// Stand-in for the printer-model library (see EpsonBase.cs): the HP DesignJet Z models, which
// there report their papers and print modes from the printer (dynamic media). Here a model
// names its papers itself and talks to no device.
using System;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The base of the HP DesignJet Z models.
    /// </summary>
    [FactoryProductVariant(typeof(HPZ_AdvancedPaper))]
    public abstract class HPZSeriesBase : PrinterBase
    {
        public override Licenses License
        {
            get { return Licenses.HP_PRINTER_LIC; }
        }

        protected override bool HasDynamicMedia
        {
            get { return true; }
        }

        protected override IAdvancedPaper CreateAdvancedPaper(Guid paperType)
        {
            return new HPZ_AdvancedPaper();
        }
    }
}
