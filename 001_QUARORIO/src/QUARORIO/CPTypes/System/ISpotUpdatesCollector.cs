namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Change notifications of the spot-colour tables.
    /// </summary>
    public interface ISpotUpdatesCollector
    {
        event UpdatesDelegate UpdatesSpotColorEvent;

        event UpdatesDelegate UpdatesSpotColorDetailEvent;
    }
}
