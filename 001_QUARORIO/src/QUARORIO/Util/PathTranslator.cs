using System;
using System.IO;
using QUARORIO.BasicTools;
using QUARORIO.Util.Interfaces;

namespace QUARORIO.Util
{
    /// <summary>
    /// Replaces the path variable a stored path begins with by the folder it stands for; a path
    /// without a variable is already absolute.
    /// </summary>
    public class PathTranslator : IPathTranslate
    {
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

            string variable = "*" + PathType.CPAppData + "*";
            if (path.StartsWith(variable, StringComparison.OrdinalIgnoreCase))
            {
                absolutePath = SystemPath + path.Substring(variable.Length);
                type = PathType.CPAppData;
            }
            else
            {
                absolutePath = path;
            }
            return true;
        }
    }
}
