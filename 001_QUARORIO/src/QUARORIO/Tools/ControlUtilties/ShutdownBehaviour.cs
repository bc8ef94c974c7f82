namespace QUARORIO.Tools.ControlUtilties
{
    /// <summary>
    /// How a background worker is stopped: given a short time and then cut off, or waited for
    /// until it ends.
    /// </summary>
    public enum ShutdownBehaviour
    {
        ContinueAsynchronously,
        WaitIndefinitely,
    }
}
