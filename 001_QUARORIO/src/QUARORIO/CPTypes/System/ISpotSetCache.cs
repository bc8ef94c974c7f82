namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The calibrated flags of spot sets, kept while their database file is unchanged.
    /// </summary>
    public interface ISpotSetCache
    {
        bool IsSpotSetCalibrated(string dbFile, string spotSet);
    }
}
