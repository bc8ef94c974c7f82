// Stand-in for the FTP transfer to the FTP servers of remote proofing sites, which can't be had
// here. Each server is a folder: <server folder>/<host>_<port>/ stands for ftp://<host>:<port>/,
// and a file uploaded to a path on the server lands in the same path below that folder. Any user
// name is let in. The server folder is the environment variable QUARORIO_FTPSERVER, else
// FtpServer in the program's data folder.
using System;
using System.IO;
using QUARORIO.BasicTools;

namespace QUARORIO.Ftp
{
    /// <summary>
    /// Uploads files to FTP servers.
    /// </summary>
    public static class FtpClient
    {
        public const string ServerFolderVariable = "QUARORIO_FTPSERVER";

        /// <summary>
        /// Uploads the file into the folder the server address names (ftp:// may be left out).
        /// </summary>
        public static void Upload(string serverUrl, string userName, string file)
        {
            Uri server = new Uri(serverUrl.Contains("://") ? serverUrl : "ftp://" + serverUrl);
            string root = Environment.GetEnvironmentVariable(ServerFolderVariable);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "FtpServer");
            }

            string folder = Path.Combine(root, server.Host + "_" + server.Port, Uri.UnescapeDataString(server.AbsolutePath).Trim('/'));
            Directory.CreateDirectory(folder);
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }
    }
}
