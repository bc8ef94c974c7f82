using QUARORIO.CP.SpotColors;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Consistency checks of a spot-colour detail.
    /// </summary>
    public interface ISpotColorActivation
    {
        IQuarorioResult CheckInputFile(SpotColorDetail det);

        IQuarorioResult CheckCaliContainers(SpotColorDetail det);
    }
}
