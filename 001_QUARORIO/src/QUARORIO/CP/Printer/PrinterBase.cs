using System;

namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// An installed printer: its printer type, the paper loaded and its current configuration.
    /// </summary>
    public abstract class PrinterBase
    {
        /// <summary>
        /// The paper loaded in a printer.
        /// </summary>
        public class MediaConfiguration
        {
            public Guid PaperType { get; set; }
        }

        public Guid PrinterTypeID { get; set; }

        public MediaConfiguration Media { get; set; }

        /// <summary>
        /// The printer's current hardware configuration, as calibration sets are bound to it.
        /// </summary>
        public object CurrentInstanceConfigurationForCaliset { get; set; }
    }
}
