namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// The process's one action pool and its thread.
    /// </summary>
    public static class CpActionPoolSingleton
    {
        private static readonly CpActionPoolThread _poolThread = new CpActionPoolThread();

        public static CpActionPoolBase Pool { get; set; }

        public static CpActionPoolThread PoolThread
        {
            get { return _poolThread; }
        }
    }
}
