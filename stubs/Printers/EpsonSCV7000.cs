// Stand-in for the printer-model library (see EpsonBase.cs): an Epson model still under
// development, offered only where its licence is found.
using QUARORIO.CPTypes.Printer;
using QUARORIO.Tools.Attributes;

namespace QUARORIO.Printers
{
    /// <summary>
    /// The Epson SC-V7000, under development.
    /// </summary>
    [QUARORIOId("c1324125-e922-47a7-8846-7db02ec561b9")]
    [QUARORIOLabel("Epson SC-V7000")]
    [QUARORIOUnderDevelop]
    public class EpsonSCV7000 : EpsonBase
    {
        protected override InkColorDomain InkColorDomain
        {
            get { return new InkColorDomain("Cyan", "Magenta", "Yellow", "Black", InkColorDomain.White); }
        }

        protected override string[] NativePapers
        {
            get { return new string[0]; }
        }
    }
}
