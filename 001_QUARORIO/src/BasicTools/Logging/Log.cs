using System;
using System.IO;
using QUARORIO.BasicTools;

namespace BasicTools.Logging
{
    /// <summary>
    /// The log file of the program, Log\QUARORIO.log in the app data folder. Lines above the
    /// threshold level are dropped.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();

        public static TraceLevels Threshold = TraceLevels.Info;

        public static string FilePath
        {
            get { return Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "Log", "QUARORIO.log"); }
        }

        public static bool IsEnabled(TraceLevels level)
        {
            return level != TraceLevels.None && level <= Threshold;
        }

        public static void Write(string category, TraceLevels level, string message)
        {
            if (!IsEnabled(level))
                return;

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", DateTime.Now, level, category, message);
            lock (_lock)
            {
                try
                {
                    string path = FilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // A log line that can't be written is lost; tracing never stops the program.
                }
            }
        }
    }
}
