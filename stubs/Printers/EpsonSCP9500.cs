// Stand-in for the printer-model library (see EpsonBase.cs): a 12-colour Epson proofing model.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The Epson SC-P9500.
    /// </summary>
    [QUARORIOId("6d296aed-cef7-4dcf-ae97-6546f7321612")]
    [QUARORIOLabel("Epson SC-P9500")]
    public class EpsonSCP9500 : EpsonBase
    {
        protected override InkColorDomain InkColorDomain
        {
            get { return new InkColorDomain("Cyan", "Magenta", "Yellow", "Black", "Light Cyan", "Light Magenta", "Orange", "Green", "Violet"); }
        }

        protected override string[] NativePapers
        {
            get { return new[] { "Epson Proofing Paper White Semimatte", "Epson Premium Semigloss Photo Paper" }; }
        }
    }
}
