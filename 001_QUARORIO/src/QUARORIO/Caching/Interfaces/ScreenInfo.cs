namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The screen a channel is rasterised with.
    /// </summary>
    public class ScreenInfo
    {
        public double ScreenAngle { get; set; }

        public double ScreenFreq { get; set; }
    }
}
