using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Consistency checks of a calibration set and its details.
    /// </summary>
    public interface ICalibrationActivation
    {
        IQuarorioResult CheckCaliContainer(CaliContainer entity);

        IQuarorioResult CheckFileReferences(CaliContainer entity);

        IQuarorioResult CheckContainerDetails(CaliContainerDetail det);
    }
}
