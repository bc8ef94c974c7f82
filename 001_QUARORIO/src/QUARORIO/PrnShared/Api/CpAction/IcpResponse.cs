namespace QUARORIO.PrnShared.Api.CpAction
{
    /// <summary>
    /// What the print service reports of an action.
    /// </summary>
    public interface IcpResponse
    {
        IProgress<CpResponsePhases> Progress { get; }
    }
}
