namespace QUARORIO.CP.Printer
{
    /// <summary>
    /// A device a printer search found, as it can be reached.
    /// </summary>
    public interface ICommsItem
    {
    }
}
