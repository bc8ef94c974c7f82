using System;
using System.IO;

namespace QUARORIO.BasicTools
{
    /// <summary>
    /// Where the suite keeps its files. The environment variable QUARORIO_APPDATA points the
    /// folder elsewhere; otherwise it is QUARORIO under the common application data folder.
    /// </summary>
    public static class SoftwareSuiteEnvironment
    {
        public const string AppDataVariable = "QUARORIO_APPDATA";

        /// <summary>
        /// Returns the suite's data folder, created if missing, always with a trailing separator.
        /// </summary>
        public static string GetAppDataPathForSuite()
        {
            string path = Environment.GetEnvironmentVariable(AppDataVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QUARORIO");
            }

            Directory.CreateDirectory(path);
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }

        /// <summary>
        /// The folder the program and the files shipped with it are in.
        /// </summary>
        public static string GetRootBinPathForSuite()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
