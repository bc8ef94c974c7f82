namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// The state of a CoZone container ticket, from its arrival to its installation.
    /// </summary>
    public enum JobTicketState
    {
        New,
        Created,
        ReferenceNotFound,
        Ready,
        Downloading,
        Downloaded,
        Importing,
        Imported,
        Installing,
        Installed,
        Failed,
        Error,
        ErrorEntityCreation,
        ErrorUserPermission,
        Removed,
    }
}
