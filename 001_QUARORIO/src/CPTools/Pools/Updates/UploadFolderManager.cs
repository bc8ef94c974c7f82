using System.IO;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes.CoZone;

namespace CPTools.Pools.Updates
{
    /// <summary>
    /// Keeps the local upload folder under the suite's application data path; every method rebuilds
    /// that path from the same two parts.
    /// </summary>
    public class UploadFolderManager
    {
        /// <summary>
        /// Gets the local file path.
        /// </summary>
        /// <param name="uploadFileName">Name of the upload file.</param>
        /// <returns></returns>
        public static string GetLocalFilePath(string uploadFileName)
        {
            var localFileName = string.Empty;
            if (!Directory.Exists(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath)))
            {
                Directory.CreateDirectory(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath));
            }

            // The search is recursive and matches the name anywhere in a file name, so "job1" also
            // finds "job12.zip"; the first match is returned, and the order of matches is not
            // fixed.
            var existingFiles = Directory.GetFiles(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath), string.Format("*{0}*", uploadFileName), SearchOption.AllDirectories);
            if (existingFiles.Length > 0 )
            {
                localFileName = existingFiles[0];
            }
            // Returns an empty string when nothing matches, never null.
            return localFileName;
        }

        /// <summary>
        /// Creates the local file path if not exist.
        /// </summary>
        /// <param name="uploadFileName">Name of the upload file.</param>
        /// <returns></returns>
        public static string CreateLocalFilePath(string uploadFileName)
        {
            if (!Directory.Exists(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath)))
            {
                Directory.CreateDirectory(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath));
            }

            // Any existing file at this path is deleted first, so the caller always gets a path
            // that is free to write to.
            var localFileName = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath, uploadFileName);
            if (File.Exists(localFileName))
            {
                File.Delete(localFileName);
            }

            return localFileName;
        }

        /// <summary>
        /// Deletes the local temporary file from upload folder.
        /// </summary>
        /// <param name="uploadFileNameWithoutExtension">The upload filename without extension</param>
        public static void DeleteLocalTempFile(string uploadFileNameWithoutExtension)
        {
            string uploadFolder = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneUploadPath);
            if (Directory.Exists(uploadFolder))
            {
                string[] paths = Directory.GetFiles(uploadFolder);
                foreach (string path in paths)
                {
                    // The file's own name without extension is compared; only the top folder is
                    // searched, unlike GetLocalFilePath.
                    if (Path.GetFileNameWithoutExtension(path) == uploadFileNameWithoutExtension)
                    {
                        File.Delete(path);
                    }
                }
            }
        }
    }
}
