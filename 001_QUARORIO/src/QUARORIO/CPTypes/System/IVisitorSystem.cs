using QUARORIO.CPInterop;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Util.Interfaces;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The parts of the running server that the activation of entities works with.
    /// </summary>
    public interface IVisitorSystem
    {
        ICPDatabase SystemDB { get; }

        ISystemPools SystemPools { get; }

        IPathTranslate PathTranslator { get; }

        IInterop Interop { get; }

        IProductInfo ProductInfo { get; }

        IPrinterCalibrationPool PrinterCalibrationPool { get; }
    }
}
