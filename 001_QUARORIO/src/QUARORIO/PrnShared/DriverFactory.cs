using System.Linq;
using System.Reflection;
using BasicTools.Logging;

namespace QUARORIO.PrnShared
{
    /// <summary>
    /// Knows the assemblies that hold the printer drivers: the printer-model library and the ones
    /// a process adds. They are gathered once per process.
    /// </summary>
    public static class DriverFactory
    {
        private static readonly object _lock = new object();

        private static Assembly[] _driverAssemblies;

        public static void InitIfRequired(Assembly[] additionalDriverAssemblies)
        {
            lock (_lock)
            {
                if (_driverAssemblies != null)
                    return;

                _driverAssemblies = new[] { typeof(QUARORIO.Printers.EpsonBase).Assembly }.Concat(additionalDriverAssemblies).Distinct().ToArray();
                GenericTrace.StaticTrace("PrnShared", TraceLevels.Status, "Printer drivers from: " + string.Join(", ", _driverAssemblies.Select(a => a.GetName().Name)));
            }
        }
    }
}
