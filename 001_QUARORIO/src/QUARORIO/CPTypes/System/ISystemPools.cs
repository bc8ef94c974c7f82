namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The pools of a running server, by the names the code reads them under.
    /// </summary>
    public interface ISystemPools
    {
        IInfoTablePool InfoTablePool { get; }

        IUnitPool Units { get; }

        IPaperPool PaperPool { get; }

        IPrinterTypePool PrinterTypePool { get; }
    }
}
