// Stand-in for the printer-model library (see EpsonBase.cs): an Epson model with white ink,
// which it can also print as a layer of its own.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The Epson SC-S80600.
    /// </summary>
    [QUARORIOId("7138d5b1-e61f-4b76-9c57-6a2c71e1be70")]
    [QUARORIOLabel("Epson SC-S80600")]
    public class EpsonSCS80600 : EpsonBase
    {
        protected override InkColorDomain InkColorDomain
        {
            get
            {
                InkColorDomain inks = new InkColorDomain("Cyan", "Magenta", "Yellow", "Black", "Light Cyan", "Light Magenta", "Light Black", "Orange", "Red", InkColorDomain.White);
                inks.AdditionalLayerInkColorSubDomainCollection.Add(new InkColorDomain(InkColorDomain.White));
                return inks;
            }
        }

        protected override string[] NativePapers
        {
            get { return new[] { "Epson Clear Proofing Film" }; }
        }
    }
}
