// Stand-in for the printer-model library (see EpsonBase.cs): the Epson models' advanced paper
// settings.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;
using QUARORIO.Tools.XML;

namespace QUARORIO.Printers
{
    /// <summary>
    /// How an Epson model prints on a paper.
    /// </summary>
    public class EpsonAdvancedPaper : AdvancedPaperBase
    {
        public EpsonAdvancedPaper()
        {
            PrintMode = "Quality";
            Resolution = 1440;
        }

        [QUARORIODisplay("Print mode", "Printing", "The print mode the paper is printed with.")]
        [QUARORIOXmlSerializeProperty("AdvancedPaper", "PrintMode")]
        public string PrintMode { get; set; }

        [QUARORIODisplay("Resolution", "Printing", "The resolution in dpi.")]
        [QUARORIOXmlSerializeProperty("AdvancedPaper", "Resolution")]
        public int Resolution { get; set; }
    }
}
