using System;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// One calibration of a calibration set.
    /// </summary>
    public class CaliContainerDetail
    {
        public Guid ID { get; set; }

        /// <summary>
        /// The calibration file the set ships for this detail; a printer starts from it.
        /// </summary>
        public string InitialCalibration { get; set; }
    }
}
