namespace QUARORIO.CP.CaliContainers.Interfaces
{
    /// <summary>
    /// A calibration set as its users see its state.
    /// </summary>
    public interface ICaliContainerBase
    {
        QUARORIO.CPTypes.ActivationStatus ActivationStatus { get; }
    }
}
