// Stand-in for the printer-model library (see HPZSeriesBase.cs): an HP DesignJet Z model.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The HP DesignJet Z9+.
    /// </summary>
    [QUARORIOId("3d0f2d9d-0bdf-47bf-b72b-dd52263e27dc")]
    [QUARORIOLabel("HP DesignJet Z9+")]
    public class HPZ9Plus : HPZSeriesBase
    {
        protected override InkColorDomain InkColorDomain
        {
            get { return new InkColorDomain("Cyan", "Magenta", "Yellow", "Photo Black", "Matte Black", "Grey", "Chromatic Red", "Gloss Enhancer"); }
        }

        protected override string[] NativePapers
        {
            get { return new[] { "HP Premium Satin Photo Paper", "HP Professional Gloss Photo Paper" }; }
        }
    }
}
