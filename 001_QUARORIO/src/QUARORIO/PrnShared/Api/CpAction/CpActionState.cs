namespace QUARORIO.PrnShared.Api.CpAction
{
    /// <summary>
    /// The state of a print action: requested by the client, run by the print service, ended.
    /// </summary>
    public enum CpActionState
    {
        Requested,
        Running,
        Done,
        Failed,
        Cancelled,
    }

    /// <summary>
    /// The phases a print action runs through.
    /// </summary>
    public enum CpResponsePhases
    {
        WAITING,
        RIP,
        PRINT,
    }
}
