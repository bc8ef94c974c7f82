using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Consistency checks of a standard detail and of a standard's proof controls.
    /// </summary>
    public interface IStandardActivation
    {
        IQuarorioResult CheckStandardDetail(StandardDetail det);

        IQuarorioResult CheckProofControl(Standard std);
    }
}
