// Stand-in for the printer-model library (see HPZSeriesBase.cs): the HP DesignJet Z models'
// advanced paper settings.
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Printers
{
    /// <summary>
    /// How an HP DesignJet Z model prints on a paper: its print mode and the colour resource the
    /// printer keeps for the paper.
    /// </summary>
    public class HPZ_AdvancedPaper : IAdvancedPaper
    {
        public HPZ_AdvancedPaper()
        {
            PrintMode = "Best";
            ColorResource = string.Empty;
        }

        public string PrintMode { get; set; }

        public string ColorResource { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
