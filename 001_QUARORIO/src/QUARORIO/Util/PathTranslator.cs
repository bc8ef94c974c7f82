/*
 * Turns stored paths that begin with a path variable into absolute paths, and absolute paths back
 * into stored ones. GetFolder resolves each variable: CPAppData to the app-data folder without its
 * trailing separator, any other to its database info row without trailing slashes, or null when
 * that row is missing or empty.
 */
using System;
using System.IO;
using QUARORIO.BasicTools;
using QUARORIO.Db;
using QUARORIO.Util.Interfaces;

namespace QUARORIO.Util
{
    /// <summary>
    /// Replaces the path variable a stored path begins with by the folder it stands for; a path
    /// without a variable is already absolute. *CPAppData* is the app-data folder; the folders of
    /// the other variables are the database's info rows of section "CPPathVariable".
    /// </summary>
    public class PathTranslator : IPathTranslate
    {
        private readonly IDbCommon _db;

        public PathTranslator(IDbCommon db)
        {
            _db = db;
        }

        public string SystemPath
        {
            get { return SoftwareSuiteEnvironment.GetAppDataPathForSuite().TrimEnd(Path.DirectorySeparatorChar); }
        }

        public bool TranslateToAbsolutePath(string path, ref string absolutePath, ref PathType type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            absolutePath = path;
            // Every variable is tested, so the database is read for each one. A path with no known
            // variable stays as it is and still returns true.
            foreach (PathType variableType in Enum.GetValues(typeof(PathType)))
            {
                string variable = "*" + variableType + "*";
                string folder = GetFolder(variableType);
                if (path.StartsWith(variable, StringComparison.OrdinalIgnoreCase) && folder != null)
                {
                    absolutePath = folder + path.Substring(variable.Length);
                    type = variableType;
                }
            }
            return true;
        }

        public bool TranslateToRelativePath(string path, ref string relativePath, ref PathType type)
        {
            string folder = GetFolder(type);
            // The check after the prefix rejects a mere name prefix. With folder "C:\Data",
            // "C:\DataOld\x" is refused, while "C:\Data\x" becomes "*FileSystem*\x" when type is
            // FileSystem. A path equal to the folder becomes "*FileSystem*".
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(folder)
                || !path.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                || (path.Length > folder.Length && path[folder.Length] != '\\' && path[folder.Length] != '/'))
            {
                return false;
            }

            relativePath = "*" + type + "*" + path.Substring(folder.Length);
            return true;
        }

        public string CombineSystemPath(string path)
        {
            string absolutePath = path;
            // The variable that matched is not used here.
            PathType type = PathType.CPAppData;
            return TranslateToAbsolutePath(path, ref absolutePath, ref type) ? absolutePath : path;
        }

        private string GetFolder(PathType type)
        {
            string folder;
            if (type == PathType.CPAppData)
            {
                return SystemPath;
            }
            return _db.ReadDbInfo("CPPathVariable", "*" + type + "*", out folder) && !string.IsNullOrEmpty(folder)
                ? folder.TrimEnd('\\', '/')
                : null;
        }
    }
}
