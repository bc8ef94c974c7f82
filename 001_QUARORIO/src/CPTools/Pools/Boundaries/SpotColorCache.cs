/*
 * Caches colour lists per database path and spot set name, stamping each entry with the path's
 * last write time at the moment it is stored. A read returns the list only while that stamp equals
 * the current write time and returns null otherwise, so after the file changes callers must load
 * the list again and store it. Entries are found by scanning and comparing both strings, and each
 * store replaces any earlier entry for the same pair.
 */
using System;
using System.Collections.Generic;
using System.IO;

using QUARORIO.Colors;
using QUARORIO.CPTypes.System;

namespace CPTools.Pools.Boundaries
{
    public class SpotColorCache : ISpotColorCache
    {
        private Dictionary<BrowserCacheKey, BrowserCacheItem> _browserCache = null;

        private SpotColorCache()
        {
            _browserCache = new Dictionary<BrowserCacheKey, BrowserCacheItem>();
        }

        /// <summary>
        /// The constructor is private, so instances come only from this factory, each with its own
        /// empty cache.
        /// </summary>
        public static ISpotColorCache Create()
        {
            return new SpotColorCache();
        }

        /// <summary>
        /// A null or empty path or set name, or a null list, is ignored and nothing is stored. The
        /// list is kept by reference, not copied.
        /// </summary>
        public void SaveListToCache(string dbFile, string spotSet, List<ColorItem> list)
        {
            if (string.IsNullOrEmpty(dbFile) || string.IsNullOrEmpty(spotSet) || list == null)
            {
                return;
            }

            BrowserCacheKey key = null;
            // The scan keeps the last match; because every store removes an earlier match first,
            // at most one entry exists per pair.
            foreach (KeyValuePair<BrowserCacheKey, BrowserCacheItem> pair in _browserCache)
            {
                if (pair.Key.DbPath == dbFile && pair.Key.SetName == spotSet)
                {
                    key = pair.Key;
                }
            }

            if (key != null)
            {
                _browserCache.Remove(key);
            }

            BrowserCacheKey newKey = new BrowserCacheKey(dbFile, spotSet);
            var newItem =
                new BrowserCacheItem(GetLastModifiedTime(newKey.DbPath), list);
            _browserCache.Add(newKey, newItem);
        }

        /// <summary>
        /// Returns null when no entry matches or when the file's write time differs from the stored
        /// stamp; a stale entry stays in place until the next store for that pair replaces it.
        /// </summary>
        public List<ColorItem> GetListFromCache(string dbFile, string spotSet)
        {
            foreach (KeyValuePair<BrowserCacheKey, BrowserCacheItem> pair in _browserCache)
            {
                if (pair.Key.DbPath == dbFile && pair.Key.SetName == spotSet)
                {
                    DateTime timeStamp = GetLastModifiedTime(pair.Key.DbPath);
                    if (pair.Value.TimeStamp != timeStamp)
                    {
                        return null;
                    }
                    return pair.Value.ItemList;
                }
            }

            return null;
        }


        /// <summary>
        /// A path that is empty or names neither a file nor a directory yields the current time, so
        /// an entry stored for such a path generally fails the stamp comparison later and reads
        /// return null.
        /// </summary>
        private DateTime GetLastModifiedTime(string filePathName)
        {
            if (string.IsNullOrEmpty(filePathName) || !File.Exists(filePathName) && !Directory.Exists(filePathName))
            {
                return DateTime.Now;
            }

            return File.GetLastWriteTime(filePathName);
        }

        /// <summary>
        /// Matched by DbPath and SetName in the scans rather than by dictionary key lookup.
        /// </summary>
        private class BrowserCacheKey
        {
            private string _dbPath = string.Empty;
            private string _setName = string.Empty;

            public BrowserCacheKey(string dbPath, string setName)
            {
                _dbPath = dbPath;
                _setName = setName;
            }

            public string DbPath
            {
                get
                {
                    return _dbPath;
                }
            }

            public string SetName
            {
                get
                {
                    return _setName;
                }
            }
        }

        private class BrowserCacheItem
        {
            private DateTime _timeStamp;
            private List<ColorItem> _itemList;

            public BrowserCacheItem(DateTime timeStamp, List<ColorItem> itemList)
            {
                _timeStamp = timeStamp;
                _itemList = itemList;
            }

            public DateTime TimeStamp
            {
                get
                {
                    return _timeStamp;
                }
            }

            public List<ColorItem> ItemList
            {
                get
                {
                    return _itemList;
                }
            }
        }
    }
}
