namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The printer types the server knows.
    /// </summary>
    public interface IPrinterTypePool
    {
    }
}
