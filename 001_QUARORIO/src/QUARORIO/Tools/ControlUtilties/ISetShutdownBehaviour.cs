namespace QUARORIO.Tools.ControlUtilties
{
    /// <summary>
    /// An object with a background worker whose way of stopping can be chosen.
    /// </summary>
    public interface ISetShutdownBehaviour
    {
        void DefineIndefiniteWaiting(ShutdownBehaviour behaviour);
    }
}
