namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// A spot set a job uses: the spot-colour database file it is in and its name there.
    /// </summary>
    public interface ISpotSetItem
    {
        string SpotDBSource { get; }

        string InternalSetName { get; }
    }
}
