/*
 * Caches whether a spot set is calibrated, keyed by database path and set name and stamped with
 * the path's last write time. IsSpotSetCalibrated serves the stored flag while the stamp matches;
 * on a miss or a changed stamp it asks the database connector, stores the answer with a fresh
 * stamp and returns it. Entries are found by scanning and comparing both strings, and each store
 * replaces any earlier entry for that pair.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BasicTools.Logging;

using QUARORIO.Colors;
using QUARORIO.CPTypes.System;

namespace CPTools.Pools.Boundaries
{
    public class SpotSetCache : ISpotSetCache
    {
        private readonly IDb3Connector _db3Connector;
        private readonly Dictionary<SpotSetCacheKey, SpotSetCacheItem> _spotSetCache;

        private SpotSetCache(IDb3Connector db3Connector)
        {
            _db3Connector = db3Connector;
            _spotSetCache = new Dictionary<SpotSetCacheKey, SpotSetCacheItem>();
        }

        /// <summary>
        /// The only way to build an instance; each one gets its own empty cache over the given
        /// connector.
        /// </summary>
        public static ISpotSetCache Create(IDb3Connector db3Connector)
        {
            return new SpotSetCache(db3Connector);
        }

        /// <summary>
        /// Example: the first call for ("x.db", "Set1") queries the connector and caches, say,
        /// true; a later call with the file unchanged returns true from the cache, and once the
        /// file's write time changes the connector is queried again.
        /// </summary>
        public bool IsSpotSetCalibrated(string dbFile, string spotSet)
        {
            foreach (KeyValuePair<SpotSetCacheKey, SpotSetCacheItem> pair in _spotSetCache)
            {
                if (pair.Key.DbPath == dbFile && pair.Key.SetName == spotSet)
                {
                    DateTime timeStamp = GetLastModifiedTime(pair.Key.DbPath);
                    // Returns at the first matching entry, either its cached flag or a fresh
                    // connector result.
                    return pair.Value.TimeStamp == timeStamp ? pair.Value.Calibrated : IsSpotSetCalibratedDirectly(dbFile, spotSet);
                }
            }

            return IsSpotSetCalibratedDirectly(dbFile, spotSet);
        }

        /// <summary>
        /// When the connector reports failure a message is logged, but the out value it produced is
        /// still cached and returned.
        /// </summary>
        private bool IsSpotSetCalibratedDirectly(string dbFile, string spotSet)
        {
            bool calibrated;
            if (!_db3Connector.IsSpotSetCalibrated(dbFile, spotSet, out calibrated))
            {
                Logging.LogMessage("SpotSetTool: unable to read calibrated flag from spot set: " + dbFile + " - " + spotSet);
            }

            SaveResultToTheCache(dbFile, spotSet, calibrated);
            return calibrated;
        }

        /// <summary>
        /// An empty path or set name skips caching, so such queries go to the connector every time.
        /// </summary>
        private void SaveResultToTheCache(string dbFile, string spotSet, bool calibrated)
        {
            if (string.IsNullOrEmpty(dbFile) || string.IsNullOrEmpty(spotSet))
            {
                return;
            }

            SpotSetCacheKey key = null;
            foreach (KeyValuePair<SpotSetCacheKey, SpotSetCacheItem> pair in _spotSetCache)
            {
                if (pair.Key.DbPath == dbFile && pair.Key.SetName == spotSet)
                {
                    key = pair.Key;
                }
            }

            if (key != null)
            {
                _spotSetCache.Remove(key);
            }

            SpotSetCacheKey newKey = new SpotSetCacheKey(dbFile, spotSet);
            var newItem =
                new SpotSetCacheItem(GetLastModifiedTime(newKey.DbPath), calibrated);

            _spotSetCache.Add(newKey, newItem);
        }


        /// <summary>
        /// A missing or empty path gives the current time, so stamps stored for it rarely match
        /// later and the connector is queried again.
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
        /// Matched by DbPath and SetName in the scans, not by dictionary key lookup.
        /// </summary>
        private class SpotSetCacheKey
        {
            private readonly string _dbPath = string.Empty;
            private readonly string _setName = string.Empty;

            public SpotSetCacheKey(string dbPath, string setName)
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

        /// <summary>
        /// Read-only pair of the stamp taken at store time and the flag obtained from the
        /// connector.
        /// </summary>
        private class SpotSetCacheItem
        {
            private readonly DateTime _timeStamp;
            private readonly bool _calibrated;

            public SpotSetCacheItem(DateTime timeStamp, bool calibrated)
            {
                _timeStamp = timeStamp;
                _calibrated = calibrated;
            }

            public DateTime TimeStamp
            {
                get
                {
                    return _timeStamp;
                }
            }

            public bool Calibrated
            {
                get
                {
                    return _calibrated;
                }
            }
        }
    }
}
