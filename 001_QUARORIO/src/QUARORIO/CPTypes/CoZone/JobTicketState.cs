namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// The state of a CoZone container ticket.
    /// </summary>
    public enum JobTicketState
    {
        Created,
        ReferenceNotFound,
    }
}
