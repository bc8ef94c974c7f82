using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A measurement strip printed with an image.
    /// </summary>
    public class Strip : IStrip
    {
        public bool IsOneBit { get; set; }

        public string Name { get; set; }

        public bool Enable { get; set; }

        public string Position { get; set; }

        public string MeasurementDevice { get; set; }

        public string StripDefaultType { get; set; }
    }
}
