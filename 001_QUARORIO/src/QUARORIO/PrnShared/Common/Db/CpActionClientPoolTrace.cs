using BasicTools.Logging;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// Tracing of the client action pool.
    /// </summary>
    public static class CpActionClientPoolTrace
    {
        public static void StaticTraceVerbose(params object[] values)
        {
            GenericTrace.StaticTrace("CpActionClientPool", TraceLevels.Verbose, string.Join(" ", values));
        }
    }
}
