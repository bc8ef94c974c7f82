/*
 * Settable measurement strip of a job; unlike IStrip it has a processing type and no Enable flag.
 */
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A measurement strip printed with a job.
    /// </summary>
    public class JobStrip : IJobStrip
    {
        /// <summary>
        /// Says how the strip is processed.
        /// </summary>
        public StripProcessingType TypeOfStripProcessing { get; set; }

        public bool IsOneBit { get; set; }

        public string Name { get; set; }

        public string Position { get; set; }

        public string MeasurementDevice { get; set; }

        public string StripDefaultType { get; set; }
    }
}
