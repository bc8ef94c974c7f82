namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// A spot set a job uses: the spot-colour database file it is in and its name there.
    /// </summary>
    public class SpotSetItem : ISpotSetItem
    {
        public string SpotDBSource { get; set; }

        public string InternalSetName { get; set; }
    }
}
