namespace QUARORIO.Cz.Network.Data.Container
{
    /// <summary>
    /// The state of a container at an installation, as the container server keeps it.
    /// </summary>
    public enum ContainerStatusEnum
    {
        New,
        Downloading,
        Downloaded,
        Importing,
        Imported,
        Finished,
        Error,
        InActive,
    }
}
