// Stand-in for the printer-model library (see EpsonBase.cs): the Epson models' advanced paper
// settings.
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Printers
{
    /// <summary>
    /// How an Epson model prints on a paper.
    /// </summary>
    public class EpsonAdvancedPaper : IAdvancedPaper
    {
        public EpsonAdvancedPaper()
        {
            PrintMode = "Quality";
            Resolution = 1440;
        }

        public string PrintMode { get; set; }

        public int Resolution { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
