using QUARORIO.CPTypes;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A measurement strip printed with a job.
    /// </summary>
    public interface IJobStrip
    {
        StripProcessingType TypeOfStripProcessing { get; }

        bool IsOneBit { get; }

        string Name { get; }

        string Position { get; }

        string MeasurementDevice { get; }

        string StripDefaultType { get; }
    }
}
