// Stand-in for the printer-model library (see HPZSeriesBase.cs): the HP DesignJet Z models'
// advanced paper settings.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;
using QUARORIO.Tools.XML;

namespace QUARORIO.Printers
{
    /// <summary>
    /// How an HP DesignJet Z model prints on a paper: its print mode and the colour resource the
    /// printer keeps for the paper.
    /// </summary>
    public class HPZ_AdvancedPaper : AdvancedPaperBase
    {
        public HPZ_AdvancedPaper()
        {
            PrintMode = "Best";
            ColorResource = string.Empty;
        }

        [QUARORIODisplay("Print mode", "Printing", "The print mode the paper is printed with.")]
        [QUARORIOXmlSerializeProperty("AdvancedPaper", "PrintMode")]
        public string PrintMode { get; set; }

        [QUARORIODisplay("Colour resource", "Colour", "The printer's colour resource for the paper.")]
        [QUARORIOXmlSerializeProperty("AdvancedPaper", "ColorResource")]
        public string ColorResource { get; set; }
    }
}
