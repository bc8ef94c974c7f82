using System;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// One calibration of a calibration set.
    /// </summary>
    public class CaliContainerDetail
    {
        public Guid ID { get; set; }
    }
}
