using System;
using System.IO;
using QUARORIO.BasicTools;

namespace QUARORIO.Shared.Tools
{
    /// <summary>
    /// Opens the program's external files, kept in the ExternalFiles folder of the app data path
    /// and named by their id (any extension).
    /// </summary>
    public static class ExternalFileReader
    {
        public const string ExternalFilesFolder = "ExternalFiles";

        /// <summary>
        /// Returns a read stream on the file with this id, or null when there is none.
        /// </summary>
        public static Stream ReadFile(Guid id)
        {
            string folder = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), ExternalFilesFolder);
            if (!Directory.Exists(folder))
                return null;

            string[] files = Directory.GetFiles(folder, id.ToString() + "*");
            if (files.Length == 0)
                return null;

            return File.OpenRead(files[0]);
        }
    }
}
