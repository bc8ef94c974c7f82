namespace QUARORIO.CPTypes.FileLoadService
{
    /// <summary>
    /// The kind of entity an update entry carries. Standard and SpotColor are a whole standard or
    /// spot colour; StandardDetail and SpotColorDetail one version of it.
    /// </summary>
    public enum EntityType
    {
        Media,
        CalibrationSet,
        Standard,
        StandardDetail,
        SpotColor,
        SpotColorDetail,
    }
}
