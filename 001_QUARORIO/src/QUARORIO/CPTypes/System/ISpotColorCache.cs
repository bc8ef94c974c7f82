using System.Collections.Generic;
using QUARORIO.Colors;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The colour lists of spot sets, kept while their database file is unchanged.
    /// </summary>
    public interface ISpotColorCache
    {
        void SaveListToCache(string dbFile, string spotSet, List<ColorItem> list);

        /// <summary>
        /// The kept list, or null when there is none or the file changed since.
        /// </summary>
        List<ColorItem> GetListFromCache(string dbFile, string spotSet);
    }
}
