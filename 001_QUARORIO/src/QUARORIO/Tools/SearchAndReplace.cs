using System;
using System.IO;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.Tools
{
    /// <summary>
    /// Reads a file's text with every occurrence of one string replaced by another, e.g. a path
    /// variable by the folder it stands for.
    /// </summary>
    public class SearchAndReplace
    {
        private readonly string _search;
        private readonly string _replace;

        private SearchAndReplace(string search, string replace)
        {
            _search = search;
            _replace = replace;
        }

        public static SearchAndReplace Create(string search, string replace)
        {
            return new SearchAndReplace(search, replace);
        }

        public IQuarorioResult SearchInXmlFileAndCreateModifiedString(string file, out string result)
        {
            try
            {
                result = File.ReadAllText(file).Replace(_search, _replace);
                return QuarorioResultFactory.GetSuccess();
            }
            catch (Exception ex)
            {
                result = string.Empty;
                return QuarorioResultFactory.GetErrorFromException(ex);
            }
        }
    }
}
