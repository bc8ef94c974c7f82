namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// A calibration strip as the strip pool holds it.
    /// </summary>
    public class StripCacheItem
    {
        public string Name { get; set; }

        public StripType Type { get; set; }
    }
}
