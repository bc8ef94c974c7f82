using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The root object of a running server: its database, settings and pools.
    /// </summary>
    public interface ICPSystem
    {
        ICPDatabase SystemDB { get; }

        ISystemPools SystemPools { get; }

        ICPSystemDefaults SystemDefaults { get; }

        ImagePlacement ImagePlacement { get; }

        IJobAccessor JobAccessor { get; }

        IVisitorSystem VisitorSystem { get; }
    }
}
