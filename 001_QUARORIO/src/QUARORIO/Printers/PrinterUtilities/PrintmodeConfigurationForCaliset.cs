using QUARORIO.CPTypes.Printer;

namespace QUARORIO.Printers.PrinterUtilities
{
    /// <summary>
    /// A print mode as calibration sets are bound to it: the inks chosen, and whether a printer in
    /// it has to be calibrated before it prints proofs.
    /// </summary>
    public class PrintmodeConfigurationForCaliset
    {
        public InkColorDomain CurrentChoosenInkColorDomain { get; set; }

        public bool NeedsCalibration { get; set; }
    }
}
