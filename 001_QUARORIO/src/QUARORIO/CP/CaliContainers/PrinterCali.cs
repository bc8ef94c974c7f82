using System;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// The calibration of one printer for one calibration-set detail: its calibration file and
    /// whether it is outdated, so that the printer has to be calibrated again.
    /// </summary>
    public class PrinterCali
    {
        public Guid ID { get; set; }

        public Guid CaliContainerDetail { get; set; }

        public Guid Printer { get; set; }

        public string Calibration { get; set; }

        public bool CalibrationOutdated { get; set; }
    }
}
