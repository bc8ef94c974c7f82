namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A measurement strip printed with an image.
    /// </summary>
    public interface IStrip
    {
        bool IsOneBit { get; }

        string Name { get; }

        bool Enable { get; }

        string Position { get; }

        string MeasurementDevice { get; }

        string StripDefaultType { get; }
    }
}
