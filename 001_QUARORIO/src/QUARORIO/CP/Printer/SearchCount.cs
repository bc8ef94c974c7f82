namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// The number of printer searches running; also the lock of that number.
    /// </summary>
    public class SearchCount
    {
        public int Count { get; set; }
    }
}
