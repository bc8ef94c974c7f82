/*
 * Keeps in-memory caches of paper types, paper sizes and paper instances (a paper type paired with
 * a size) read from the GUI database, and answers lookups from them. LoadAll reads all three
 * tables at construction and on UpdatePaperPool, converts every size to the unit pool's default
 * length unit and links each size into the Sizes of the types it is assigned to; the new
 * dictionaries replace the old ones only when the whole load succeeds. Views per printer type are
 * built on demand from the database by GetSubsetFromCacheOrDb and cached until a change clears
 * them. AddPaper, RemovePaper and UpdatePapers write to the database, patch the caches and raise
 * PaperPoolChanged with the affected paper type IDs. Each cache has its own lock object, and the
 * methods here take one lock at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CP.DatabaseTab;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Types;
using QUARORIO.BasicTypes.Types;

namespace QUARORIO.CP.SystemImpl
{
    [Log("Paper")]
    public class PaperPool : TraceBase<PaperPool>, IPaperPool
    {
        #region Subset

        /// <summary>
        /// View of the pool limited to the papers assigned to one printer type, built by
        /// LoadSubsetFromDb from that type's paper instances. It holds the same PaperTypeClass and
        /// PaperSizeSettings objects as the main caches, not copies.
        /// </summary>
        private class PaperSubset
        {
            /// <summary>
            /// Distinct paper types with at least one instance for the printer type, in the order
            /// their first instance arrives from the database; types missing from _allPaperTypes
            /// are left out.
            /// </summary>
            public List<PaperTypeClass> PaperTypes;
            /// <summary>
            /// Paper type ID to the distinct sizes assigned to that type on this printer type.
            /// </summary>
            public Dictionary<Guid, List<PaperSizeSettings>>
                SizesByPaper;

            /// <summary>
            /// Paper type ID, then size ID, to the ID of the paper instance joining them; the
            /// three-argument GetPaper uses it to turn a type and size pair into a Paper.
            /// </summary>
            public Dictionary<Guid, Dictionary<Guid, Guid>>
                PapersByPaperTypeAndSize;

            public PaperSubset(List<PaperTypeClass> paperTypes,
                Dictionary<Guid, List<PaperSizeSettings>>
                    sizesByPaper,
                Dictionary<Guid, Dictionary<Guid, Guid>>
                    papersByPaperTypeAndSize
            )
            {
                PaperTypes = paperTypes;
                SizesByPaper = sizesByPaper;
                PapersByPaperTypeAndSize = papersByPaperTypeAndSize;
            }
        }

        #endregion

        #region Fields

        #region Construction, Loading and Properties

        private const string INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED
            = "Internal Error: Paper Pool not initialized.";

        /// <summary>
        /// _db.DBGUI is used for every database read and write; LoadAll throws when it is null,
        /// while several write and query methods return false or null instead.
        /// </summary>
        private ICPDatabase _db;

        /// <summary>
        /// Supplies the default length unit and the conversions applied to every size that enters
        /// _allPaperSizes.
        /// </summary>
        private readonly IUnitPool _unitPool;
        private readonly LengthUnit _defaultUnit;

        #endregion

        #region Paper Types

        /// <summary>
        /// Guards _allPaperTypes. The dictionary is replaced as a whole on reload, so readers take
        /// the lock both to read the reference and to enumerate it.
        /// </summary>
        private readonly object _allPaperTypesLock = new object();

        /// <summary>
        /// Paper type ID to type. The types' Sizes collections are filled by LoadAll and edited in
        /// place by UpdatePaperSizeAssignmentInPools.
        /// </summary>
        private Dictionary<Guid, PaperTypeClass> _allPaperTypes
            = new Dictionary<Guid, PaperTypeClass>();

        #endregion

        #region Subsets

        //  and Subsets Per PrinterType

        const string INTERNAL_ERROR_PAPER_SIZE_ID_UNKNOWN
            = "Internal Error: paper Size ID {0} is not known in paper pool.";

        const string INTERNAL_ERROR_MISSING_DB_INSTANCE
            = "Internal Error: Missing database instance in Paper Pool.";

        /// <summary>
        /// Guards _subsetsByPrinterType. Every method that changes types, sizes or assignments
        /// clears that cache under this lock, so the next query for a printer type rebuilds its
        /// subset from the database.
        /// </summary>
        private readonly object _helperListLock = new object();

        /// <summary>
        /// Printer type ID to its subset, filled on first use; an entry can be null when building
        /// it failed.
        /// </summary>
        private Dictionary<Guid, PaperSubset>
            _subsetsByPrinterType = new Dictionary<Guid, PaperSubset>();

        #endregion

        #region Paper Instances

        private readonly object _paperInstanceLock = new object();

        /// <summary>
        /// Paper instance ID to instance; both GetPaper overloads read from here.
        /// </summary>
        private Dictionary<Guid, Paper>
            _allPaperInstances = new Dictionary<Guid, Paper>();

        #endregion

        #region Sizes

        private readonly object _paperSizeLock = new object();

        /// <summary>
        /// Size ID to settings, stored in the unit pool's default length unit.
        /// </summary>
        private Dictionary<Guid, PaperSizeSettings>
            _allPaperSizes = new Dictionary<Guid, PaperSizeSettings>();

        #endregion

        #endregion

        #region Construction and Load

        /// <summary>
        /// Loads all three caches at once. If LoadAll returns false the fields keep their empty
        /// dictionaries and only an error trace records it; a null DBGUI makes LoadAll throw, so
        /// construction fails then.
        /// </summary>
        public PaperPool(ICPDatabase db, IUnitPool unitPool,
            LengthUnit defaultUnit)
        {
            _db = db;
            _unitPool = unitPool;
            _defaultUnit = defaultUnit;

            Dictionary<Guid, PaperTypeClass> paperTypes;
            Dictionary<Guid, PaperSizeSettings> sizes;
            Dictionary<Guid, Paper> papers;

            var loadResult = LoadAll(out paperTypes, out sizes, out papers);

            // The loaded dictionaries are assigned only after the whole load succeeded, so a
            // partial load never becomes visible.
            if (loadResult)
            {
                lock (_allPaperTypesLock)
                {
                    _allPaperTypes = paperTypes;
                }
                lock (_paperSizeLock)
                {
                    _allPaperSizes = sizes;
                }
                lock (_paperInstanceLock)
                {
                    _allPaperInstances = papers;
                }
            }

            TraceIf(!loadResult, TraceLevels.Error,
                "PaperPool c'tor: failed to trigger event to signal initialization finished.");
        }

        /// <summary>
        /// returns only activated paper types
        /// </summary>
        public GUIControlingElement[] GetAllActivatedPaperTypes()
        {
            // Passes every type to MakeGUIElementArrayOfPaperTypes, which keeps only the activated
            // ones. An empty pool throws NullReferenceException here, while a pool with types but
            // none activated yields an empty array.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            GUIControlingElement[] res = null;

            lock (_allPaperTypesLock)
            {
                if (_allPaperTypes.Count <= 0)
                {
                    throw new System.NullReferenceException();
                }

                res = MakeGUIElementArrayOfPaperTypes(_allPaperTypes.Values);
            }

            return res;
        }

        /// <summary>
        /// Builds the same GUI entries from the cached subset of the printer type; returns null
        /// when the subset could not be built or holds no types.
        /// </summary>
        public GUIControlingElement[]
            GetActivatedPaperTypesFilteredByPrinterType(Guid
                    printerTypeID)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            var subset = GetSubsetFromCacheOrDb(printerTypeID);

            return subset != null
                ? MakeGUIElementArrayOfPaperTypes(subset.PaperTypes)
                : null;
        }

        /// <summary>
        /// Gets PaperType object by ID or returns null if object with given ID doesn't exist
        /// </summary>
        public PaperTypeClass GetPaperType(Guid id)
        {
            // Cache lookup only; null for an unknown ID.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperTypeClass paperType = null;

            lock (_allPaperTypesLock)
            {
                _allPaperTypes.TryGetValue(id, out paperType);
            }

            return paperType;
        }

        /// <summary>
        /// Gets PaperType object by name or returns null if object with given name doesn't exist
        /// </summary>
        public PaperTypeClass GetPaperType(string name)
        {
            // Has no initialization check. Compares the name with OrgPaperName and NewPaperName,
            // ignoring case under the current culture, and returns the first match in dictionary
            // order; a null or empty name returns null.
            PaperTypeClass paperType = null;
            if (!string.IsNullOrEmpty(name))
                lock (_allPaperTypesLock)
                {
                    foreach (var paper in _allPaperTypes.Values)
                    {
                        if (paper.OrgPaperName.Equals(name, StringComparison.CurrentCultureIgnoreCase) ||
                            paper.NewPaperName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            paperType = paper;
                            break;
                        }
                    }
                }
            return paperType;
        }

        /// <summary>
        /// Filters on ActivationStatus directly. Unlike GetPaperTypesArray, an empty pool throws
        /// NullReferenceException instead of returning null.
        /// </summary>
        public PaperTypeClass[] GetActivatedPaperTypesArray()
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperTypeClass[] res = null;

            lock (_allPaperTypesLock)
            {
                if (_allPaperTypes.Count <= 0)
                {
                    throw new System.NullReferenceException();
                }

                res =
                    (from paperType in _allPaperTypes.Values
                     where
                         (paperType.ActivationStatus == ActivationStatus.Activated)
                     select paperType)
                        .ToArray();
            }
            return res;
        }

        /// <summary>
        /// returns all paper types of the pool
        /// </summary>
        /// <returns></returns>
        public PaperTypeClass[] GetPaperTypesArray()
        {
            // Returns every type whatever its activation status, as a new array; null when the
            // pool is empty.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperTypeClass[] res = null;

            lock (_allPaperTypesLock)
            {
                if (_allPaperTypes.Count <= 0)
                {
                    return null;
                }
                res = _allPaperTypes.Values.ToArray();
            }
            return res;
        }

        /// <summary>
        /// Both this method and the next delegate to GetPaperTypesArrayFilteredByPrinterType; the
        /// flag chooses between activated types only and all types.
        /// </summary>
        public PaperTypeClass[] GetActivatedPaperTypesArrayFilteredByPrinterType(Guid printerTypeID)
        {
            return GetPaperTypesArrayFilteredByPrinterType(printerTypeID, false);
        }

        public PaperTypeClass[] GetAllPaperTypesArrayFilteredByPrinterType(Guid printerTypeID)
        {
            return GetPaperTypesArrayFilteredByPrinterType(printerTypeID, true);
        }

        /// <summary>
        /// returns paper size settings for the given id from the cache
        /// </summary>
        /// <param name="paperSizeID"></param>
        /// <returns></returns>
        public PaperSizeSettings GetPaperSizeSettings(Guid paperSizeID)
        {
            // Reads only the size cache; null for an unknown ID.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            PaperSizeSettings paperSizeSettings;
            lock (_paperSizeLock) { _allPaperSizes.TryGetValue(paperSizeID, out paperSizeSettings); }
            return paperSizeSettings ?? null;
        }

        /// <summary>
        /// returns all existing paper size settings
        /// </summary>
        public PaperSizeSettings[] GetAllPaperSizeSettings()
        {
            // Copies the values into a new array under the lock, so the caller can enumerate it
            // while the pool changes; an empty pool gives an empty array.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            PaperSizeSettings[] paperSizeSettings = null;
            lock (_paperSizeLock)
            {
                paperSizeSettings = new PaperSizeSettings[_allPaperSizes.Count];
                _allPaperSizes.Values.CopyTo(paperSizeSettings, 0);
            }
            return paperSizeSettings;
        }

        /// <summary>
        /// Returns all available paper sizes for the given paper type id
        /// </summary>
        public PaperSizeSettings[] GetPaperSizesArrayFilteredByPaperType(Guid paperType)
        {
            // Bypasses the caches and queries the database on each call, with Guid.Empty asking
            // for all sizes. The null DBGUI check runs before the initialization check and returns
            // null. The result is a new array copied from the database collection, or null when
            // the database returns null.
            if (_db.DBGUI == null)
                return null;
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperSizeSettings[] paperSizeSettings = null;
            System.Collections.Generic.ICollection<PaperSizeSettings> sizes = null;
            if (paperType == System.Guid.Empty)
                sizes = _db.DBGUI.GetPaperSizes(true);
            else
                sizes = _db.DBGUI.GetPaperSizesForType(paperType, true);

            if (sizes != null)
            {
                paperSizeSettings = new PaperSizeSettings[sizes.Count];
                sizes.CopyTo(paperSizeSettings, 0);
            }

            return paperSizeSettings;
        }

        /// <summary>
        /// Also a direct database read; Guid.Empty returns null without a query, as does a missing
        /// DBGUI.
        /// </summary>
        public PaperSizeSettings GetDbPaperSizeById(System.Guid paperSizeId)
        {
            if (_db.DBGUI == null)
                return null;
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperSizeSettings paperSize = null;
            if (paperSizeId != System.Guid.Empty)
                paperSize = _db.DBGUI.GetPaperSizeById(paperSizeId);

            return paperSize;
        }

        /// <summary>
        /// Gets only paper setting that are assigned to the paper for this printer
        /// </summary>
        public PaperSizeSettings[] GetPaperSizesArrayFilteredByPrinterTypeAndPaperType(Guid printerTypeID, Guid paperTypeID)
        {
            // Looks up the paper type in the printer type's subset and returns a new array of its
            // sizes; null when the subset is missing or the type has no size on that printer type.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            var subset = GetSubsetFromCacheOrDb(printerTypeID);
            if (subset != null)
            {
                List<PaperSizeSettings> sizes = null;
                if (subset.SizesByPaper.
                    TryGetValue(paperTypeID, out sizes))
                {
                    return sizes.ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// A type is listed here only when its status equals Deactivated, and in
        /// GetAllActivatedPaperIDs only when it equals Activated.
        /// </summary>
        public List<Guid> GetAllDeactivatedPaperIDs()
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            var res = new List<Guid>();

            lock (_allPaperTypesLock)
            {
                foreach (var val in _allPaperTypes)
                {
                    if (val.Value.ActivationStatus == ActivationStatus.Deactivated)
                    {
                        res.Add(val.Key);
                    }
                }
            }
            return res;
        }

        public List<Guid> GetAllActivatedPaperIDs()
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            var res = new List<Guid>();

            lock (_allPaperTypesLock)
            {
                foreach (var val in _allPaperTypes)
                {
                    if (val.Value.ActivationStatus == ActivationStatus.Activated)
                    {
                        res.Add(val.Key);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Rebuilds all three caches from the database, as the constructor does; on failure the
        /// current caches stay in place, though LoadAll has cleared the subset cache in either
        /// case. PaperPoolChanged fires only when the reload succeeded and papers is not null,
        /// carrying those IDs.
        /// </summary>
        public bool UpdatePaperPool(Guid[] papers = null)
        {
            Dictionary<Guid, PaperTypeClass> paperTypes;
            Dictionary<Guid, PaperSizeSettings> sizes;
            Dictionary<Guid, Paper> papersIns;

            var loadResult = LoadAll(out paperTypes, out sizes, out papersIns);
            if (loadResult)
            {
                lock (_allPaperTypesLock)
                {
                    _allPaperTypes = paperTypes;
                }
                lock (_paperSizeLock)
                {
                    _allPaperSizes = sizes;
                }
                lock (_paperInstanceLock)
                {
                    _allPaperInstances = papersIns;
                }

                //if papers are given then notify subscribers that a change in the pool has
                //appeared
                if (papers != null)
                    if (PaperPoolChanged != null)
                        PaperPoolChanged(this, new EntityChangedEventArgs(papers));
            }
            return loadResult;
        }

        /// <summary>
        /// Drops every cached subset so queries per printer type reload from the database on next
        /// use; returns true in every case.
        /// </summary>
        public bool UpdatePrinterAssignmentsInPaperPool()
        {
            lock (_helperListLock)
            {
                _subsetsByPrinterType.Clear();
            }
            return true;
        }

        /// <summary>
        /// Gets paper by id if exists in paper pool
        /// </summary>
        public Paper GetPaper(Guid paperID)
        {
            // Cache lookup by instance ID; null when unknown.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            Paper paper = null;
            lock (_paperInstanceLock)
            {
                _allPaperInstances.TryGetValue(paperID, out paper);
            }
            return paper;
        }

        /// <summary>
        /// Gets paper by type and size of paper in given printer if exists in paper pool
        /// </summary>
        public Paper GetPaper(
            Guid printerTypeID, Guid paperTypeID, Guid paperSizeID
        )
        {
            // Resolves the instance in two steps: the printer type's subset maps type and size to
            // an instance ID, which is then looked up in _allPaperInstances. Example: a subset
            // entry T1 -> {S1 -> P1} turns (printer, T1, S1) into the Paper stored under P1.
            // Returns null for an empty size ID, a missing subset, an unassigned type or size, or
            // an ID not in the instance cache.
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            if (paperSizeID == System.Guid.Empty)
                return null;

            var subset = GetSubsetFromCacheOrDb(printerTypeID);
            if (subset != null)
            {
                Dictionary<Guid, Guid> papersBySize = null;
                Guid paperId;
                if (subset.PapersByPaperTypeAndSize.
                    TryGetValue(paperTypeID, out papersBySize)
                    &&
                    papersBySize.TryGetValue(
                        paperSizeID, out paperId))
                {
                    Paper paper = null;
                    lock (_paperInstanceLock)
                    {
                        _allPaperInstances.TryGetValue(paperId, out paper);
                    }
                    return paper;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the type's Name, or an empty string for an unknown ID.
        /// </summary>
        public string GetPaperTypeName(Guid paperTypeID)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            string retName = string.Empty;

            lock (_allPaperTypesLock)
            {
                PaperTypeClass paper = null;
                if (_allPaperTypes.TryGetValue(paperTypeID, out paper))
                {
                    retName = paper.Name;
                }
            }

            return retName;
        }

        /// <summary>
        /// Returns the Aliases property of the cached type, or null for an unknown ID.
        /// </summary>
        public List<string> GetPaperTypeNameAliases(Guid paperTypeID)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            lock (_allPaperTypesLock)
            {
                PaperTypeClass paper;
                if (_allPaperTypes.TryGetValue(paperTypeID, out paper))
                {
                    return paper.Aliases;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the size's Name, or an empty string for an unknown size ID.
        /// </summary>
        public string GetPaperSizeName(Guid paperSizeID)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            string retName = string.Empty;

            lock (_paperSizeLock)
            {
                PaperSizeSettings size = null;
                if (_allPaperSizes.TryGetValue(paperSizeID, out size))
                {
                    retName = size.Name;
                }
            }

            return retName;
        }

        /// <summary>
        /// Returns false both for a sheet size and for a size ID not in the pool.
        /// </summary>
        public bool IsPaperSizeRoll(Guid paperSizeID)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            var retValue = false;

            lock (_paperSizeLock)
            {
                PaperSizeSettings size = null;
                if (_allPaperSizes.TryGetValue(paperSizeID, out size))
                {
                    retValue = size.Roll;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Case sensitive, unlike GetPaperType(string): first an exact comparison with Name, then
        /// List.Contains on the aliases. An unknown type ID or a type without aliases gives false.
        /// </summary>
        public bool CheckPaperNameAndAliases(Guid paperTypeID, string name)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);

            PaperTypeClass paper = null;
            lock (_allPaperTypesLock)
            {
                _allPaperTypes.TryGetValue(paperTypeID, out paper);
            }
            if (paper != null)
            {
                if (name == paper.Name)
                    return true;

                var lstAliases = paper.Aliases;
                if (lstAliases != null)
                    return lstAliases.Contains(name);
            }
            return false;
        }

        /// <summary>
        /// Builds a type with only ID, Creator and OrgPaperName set and writes it to the database;
        /// a missing DBGUI returns false before anything is written. On success the pool holds this
        /// new object and subscribers get its ID.
        /// </summary>
        public bool AddPaper(string name, Guid id, Guid creator)
        {
            if (_db.DBGUI == null)
                return false;

            var paperType = new PaperTypeClass();
            paperType.ID = id;
            paperType.Creator = creator;
            paperType.OrgPaperName = name;

            var paperTypes = new [] { paperType};

            string error;
            // A failed database update is traced, and the pool is left as it was.
            if (!_db.DBGUI.UpdatePaperTypes(paperTypes, out error))
            {
                Trace(TraceLevels.Error, error);
                return false;
            }

            //add paper to the _allPaperTypes list for immediate use without cp restart
            AddPaperInPool(paperType);

            if (PaperPoolChanged != null)
                PaperPoolChanged(this, new EntityChangedEventArgs(paperType.ID));

            return true;
        }

        /// <summary>
        /// Replaces an entry with the same ID, so calling it for an existing type acts as an
        /// update. Subsets are cleared first so no cached printer view keeps the old type object.
        /// </summary>
        private void AddPaperInPool(PaperTypeClass paperType)
        {
            //delete references to this paper, because there possibly are assigned sizes to
            //a paper type and calculation fails, because the assigned sizes aren't in
            //the updated pool
            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            lock (_allPaperTypesLock)
            {
                if (!_allPaperTypes.ContainsKey(paperType.ID))
                    _allPaperTypes.Add(paperType.ID, paperType);
                else
                    _allPaperTypes[paperType.ID] = paperType;
            }
        }

        /// <summary>
        /// The removal request carries only the ID. The type leaves the pool whatever the database
        /// result, but the event fires and true is returned only when the removal succeeded. Cached
        /// paper instances and sizes of that type remain.
        /// </summary>
        public bool RemovePaper(Guid id)
        {
            if (_db.DBGUI == null)
                return false;

            var paperType = new PaperTypeClass();
            paperType.ID = id;
            var paperTypes = new[] { paperType };

            string error;
            var res = _db.DBGUI.RemovePaperTypes(paperTypes, out error);
            RemovePaperFromPool(paperType);
            
            if (PaperPoolChanged != null && res)
                PaperPoolChanged(this, new EntityChangedEventArgs(paperType.ID));

            return res;
        }

        private void RemovePaperFromPool(PaperTypeClass paperType)
        {
            //delete references to this paper, because there possibly are assigned sizes to
            //a paper type and calculation fails, because the assigned sizes aren't in
            //the updated pool
            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            lock (_allPaperTypesLock)
            {
                if (_allPaperTypes.ContainsKey(paperType.ID))
                    _allPaperTypes.Remove(paperType.ID);
            }
        }

        /// <summary>
        /// Null or empty input returns true with no effect. Writes the types, then one Paper per
        /// type and size key with an empty instance ID, and returns false at the first failed write
        /// with the caches unchanged; when the second write fails the types are already stored.
        /// After both writes the caches are patched and one event lists all type IDs.
        /// </summary>
        public bool UpdatePapers(System.Collections.Generic.ICollection<PaperTypeClass> papersToAdd)
        {
            if (papersToAdd != null && papersToAdd.Count > 0)
            {
                string error = string.Empty;
                if (!_db.DBGUI.UpdatePaperTypes(papersToAdd, out error))
                    return false;

                //add paper classes to db
                var tmpPapers2Add = new List<Paper>();
                // Example: a type whose Sizes has keys S1 and S2 yields two rows, (Guid.Empty,
                // type, S1) and (Guid.Empty, type, S2).
                foreach (PaperTypeClass paperType in papersToAdd)
                {
                    if (paperType.Sizes != null)
                    {
                        foreach (Guid id in paperType.Sizes.Keys)
                            tmpPapers2Add.Add(new Paper(System.Guid.Empty, paperType.ID, id));
                    }
                }

                if (tmpPapers2Add.Count > 0)
                    if (!_db.DBGUI.UpdatePapers(tmpPapers2Add, out error))
                        return false;

                AddPapersInPools(papersToAdd);

                if (PaperPoolChanged != null)
                    PaperPoolChanged(this,
                        new EntityChangedEventArgs(
                            (from paper in papersToAdd
                             select paper.ID)
                                .ToArray()));
            }
            return true;
        }

        /// <summary>
        /// Types are added or replaced, but paper instances already cached under the same ID are
        /// kept. Instances are read back from the database by type and size, so the cache gets the
        /// IDs of the stored rows; this database call runs while _paperInstanceLock is held.
        /// </summary>
        private void AddPapersInPools(System.Collections.Generic.ICollection<PaperTypeClass> papersToAdd)
        {
            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            lock (_allPaperTypesLock)
            {
                foreach (PaperTypeClass paperType in papersToAdd)
                {
                    if (!_allPaperTypes.ContainsKey(paperType.ID))
                        _allPaperTypes.Add(paperType.ID, paperType);
                    else
                        _allPaperTypes[paperType.ID] = paperType;
                }
            }


            lock (_paperInstanceLock)
            {
                foreach (PaperTypeClass paper in papersToAdd)
                {
                    if (paper.Sizes == null)
                        continue;

                    foreach (var size in paper.Sizes.Values)
                    {
                        var paperInst = _db.DBGUI.GetPaper(paper.ID, size.ID);
                        if (paperInst != null && !_allPaperInstances.ContainsKey(paperInst.ID))
                            _allPaperInstances.Add(paperInst.ID, paperInst);
                    }
                }
            }
        }

        /// <summary>
        /// Changes which sizes one paper type is assigned to; returns an empty string on success,
        /// else the database error text or "Error" when none was given. Existing instances are
        /// fetched before removal so their IDs can be dropped from the cache, and the removal
        /// request names rows by type and size with empty instance IDs. Added rows are read back to
        /// get their IDs. An early return skips the cache update below, so the cache then stays as
        /// before.
        /// </summary>
        public string UpdatePaperSizesAssignment(Guid paperID,
            List<Guid> sizesForDelete, List<Guid> sizesToAdd)
        {
            var papersToRemove = new List<Paper>();
            var papersToAdd = new List<Paper>();

            //paper classes to delete
            if (sizesForDelete != null && sizesForDelete.Count > 0)
            {
                foreach (Guid sizeID in sizesForDelete)
                {
                    var paperDel = _db.DBGUI.GetPaper(paperID, sizeID);
                    if (paperDel != null)
                        papersToRemove.Add(paperDel);
                }

                //paper classes to update
                var papers = sizesForDelete.ConvertAll(x => new Paper(System.Guid.Empty, paperID, x));
                string error = string.Empty;
                if (!_db.DBGUI.RemovePapers(papers, out error))
                {
                    if (string.IsNullOrEmpty(error))
                        error = "Error";
                    return error;
                }
            }

            if (sizesToAdd != null && sizesToAdd.Count > 0)
            {
                //create and fill paper classes
                var tmp = sizesToAdd.ConvertAll(x => new Paper(System.Guid.Empty, paperID, x));

                string error = string.Empty;
                if (!_db.DBGUI.UpdatePapers(tmp, out error))
                {
                    if (string.IsNullOrEmpty(error))
                        error = "Error";
                    return error;
                }

                //get paper classes instances from db by type id and size id
                foreach (var sizeId in sizesToAdd)
                {
                    var paperAdd = _db.DBGUI.GetPaper(paperID, sizeId);
                    if (paperAdd != null)
                        papersToAdd.Add(paperAdd);
                }
            }

            // The cache is touched only when at least one of the two lists had entries.
            if ((sizesForDelete != null && sizesForDelete.Count > 0) || (sizesToAdd != null && sizesToAdd.Count > 0))
            {
                UpdatePaperSizeAssignmentInPools(paperID, sizesForDelete, sizesToAdd, papersToRemove, papersToAdd);
            }
            return string.Empty;
        }

        /// <summary>
        /// Requires paperID to be in _allPaperTypes and each added size ID to be in _allPaperSizes;
        /// the dictionary indexers throw KeyNotFoundException otherwise. Edits the cached type's
        /// Sizes in place; removing an absent size or adding a present one changes nothing.
        /// </summary>
        private void UpdatePaperSizeAssignmentInPools(Guid paperID, List<Guid> sizesForDelete, List<Guid> sizesToAdd,
            List<Paper> papersToRemove, List<Paper> papersToAdd)
        {
            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            lock (_allPaperTypesLock)
            {
                var paperType = _allPaperTypes[paperID];

                if (sizesForDelete != null)
                {
                    foreach (Guid sizeID in sizesForDelete)
                    {
                        if (paperType.Sizes.ContainsKey(sizeID))
                            paperType.Sizes.Remove(sizeID);
                    }
                }
                if (sizesToAdd != null)
                {
                    foreach (Guid sizeID in sizesToAdd)
                    {
                        if (!paperType.Sizes.ContainsKey(sizeID))
                            paperType.Sizes.Add(sizeID, _allPaperSizes[sizeID]);
                    }
                }
            }

            lock (_paperInstanceLock)
            {
                foreach (var paper in papersToRemove)
                {
                    if (_allPaperInstances.ContainsKey(paper.ID))
                        _allPaperInstances.Remove(paper.ID);
                }

                foreach (var paper in papersToAdd)
                {
                    if (!_allPaperInstances.ContainsKey(paper.ID))
                        _allPaperInstances.Add(paper.ID, paper);
                }
            }
        }

        /// <summary>
        /// Both arguments must be non-null, though either may be empty. Deletions are sent with
        /// only the ID set, then the new sizes are written; each failure returns the error text or
        /// "Error", and an empty string means success. The pool changes only after both writes
        /// succeed.
        /// </summary>
        public string UpdatePaperSizes(System.Collections.Generic.List<Guid> sizesForDelete,
            Dictionary<Guid, PaperSizeSettings> sizesToAdd)
        {
            if (sizesForDelete == null || sizesToAdd == null)
                throw new System.ArgumentNullException();

            if (sizesForDelete.Count > 0)
            {
                var tmpSizesForDelete = sizesForDelete.ConvertAll(x => new PaperSizeSettings(x, null, false, 0, 0, System.Guid.Empty));
                string error = string.Empty;
                if (!_db.DBGUI.RemovePaperSizes(tmpSizesForDelete, out error))
                {
                        if (string.IsNullOrEmpty(error))
                            error = "Error";
                    return error;
                }
            }
            if (sizesToAdd.Count > 0)
            {
                string error = string.Empty;
                if (!_db.DBGUI.UpdatePaperSizes(sizesToAdd.Values, out error))
                {
                        if (string.IsNullOrEmpty(error))
                            error = "Error";
                    return error;
                }
            }

            if (sizesForDelete.Count > 0 || sizesToAdd.Count > 0)
            {
                UpdatePaperSizePool(sizesForDelete, sizesToAdd);
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes the deleted IDs, then adds sizes whose ID is not cached yet; an ID already in
        /// the pool keeps its cached settings, so a changed existing size reaches the pool only
        /// through a full reload.
        /// </summary>
        private void UpdatePaperSizePool(List<Guid> sizesForDelete,
            Dictionary<Guid, PaperSizeSettings> sizesToAdd)
        {
            //delete references to this paper, because there possibly are assigned sizes to
            //a paper type and calculation fails, because the assigned sizes aren't in
            //the updated pool
            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            lock (_paperSizeLock)
            {
                //remove deleted sizes from paper sizes pool dic
                foreach (Guid sizeID in sizesForDelete)
                {
                    if (_allPaperSizes.ContainsKey(sizeID))
                        _allPaperSizes.Remove(sizeID);
                }

                //add sizes to the paper sizes list if size does not already exist in pool
                foreach (var size in sizesToAdd.Values)
                {
                    // The conversion edits the objects from sizesToAdd themselves, which then
                    // become the cached entries. Unit is reassigned only after Height and Width
                    // because both conversions read the original unit.
                    if (!_allPaperSizes.ContainsKey(size.ID))
                    {
                        //
                        // Check if the size unit doesn't match the default unit unit
                        //
                        if (size.Unit != _unitPool.DefaultLengthUnitID)
                        {
                            // Calculate new width and height in the default unit
                            size.Height = _unitPool.ConvertLength(size.Unit,
                                _unitPool.DefaultLengthUnitID,
                                size.Height);
                            size.Width = _unitPool.ConvertLength(size.Unit,
                                _unitPool.DefaultLengthUnitID,
                                size.Width);
                            //
                            // And set the default size unit
                            //
                            size.Unit = _unitPool.DefaultLengthUnitID;
                        }

                        _allPaperSizes.Add(size.ID, size);
                    }
                }
            }
        }

        /// <summary>
        /// GetDefaultSizes returns real standard sizes for roll type and pre-defined
        /// paper sizes for sheet type, so the user can go to the next page without
        /// manually having to add the sizes in the gui
        /// </summary>
        /// <param name="isRoll"></param>
        /// <returns></returns>
        public Dictionary<Guid, PaperSizeSettings> GetDefaultSizes(bool isRoll)
        {
            // Maps five fixed size IDs for roll paper, or two for sheet paper, to their cached
            // settings through GetSizes; an ID not in the pool maps to null.
            if (isRoll)
                return GetSizes(
                    new[]
                    {
                        new Guid("3effbda1-801d-4f2e-85b4-ee35f44ccda6"),
                        new Guid("0c1074c4-0d9e-47d0-8347-17e0fe08f03d"),
                        new Guid("8be72161-88db-401f-a191-7c3fcafd57cb"),
                        new Guid("0b7cd8d8-4dde-48ff-9d52-1a43865280c4"),
                        new Guid("3289a264-a66c-42a9-b08b-5f256bda97fc")
                    });
            else
                return GetSizes(
                    new[]
                {
                    new Guid("B795E561-F7C5-407F-9E7E-01ED9E323F41"),
                    new Guid("2FFF659B-8E90-49ED-9494-D880310D912B")
                });
        }

        /// <summary>
        /// Raised by AddPaper, RemovePaper, UpdatePapers and UpdatePaperPool with the IDs of the
        /// affected paper types; the size update methods don't raise it.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs>
            PaperPoolChanged;

        /// <summary>
        /// A type counts as custom when its Creator is neither PaperTypeClass.QuarorioCreatorID nor
        /// AssemblyCreatorID. The ID must be in the pool: for an unknown ID GetPaperType returns
        /// null and reading Creator throws NullReferenceException.
        /// </summary>
        public bool IsCustom(Guid id)
        {
            return GetPaperType(id).Creator != PaperTypeClass.QuarorioCreatorID &&
                GetPaperType(id).Creator != PaperTypeClass.AssemblyCreatorID;
        }

        /// <summary>
        /// Same precondition as IsCustom: the ID must be in the pool.
        /// </summary>
        public bool IsQUARORIOMedia(Guid id)
        {
            return GetPaperType(id).Creator == PaperTypeClass.QuarorioCreatorID;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Duplicate IDs in sizeIds make Dictionary.Add throw ArgumentException; unknown IDs are
        /// stored with a null value.
        /// </summary>
        private Dictionary<Guid, PaperSizeSettings> GetSizes(Guid[] sizeIds)
        {
            var sizes = new Dictionary<Guid, PaperSizeSettings>();

            foreach (Guid id in sizeIds)
                sizes.Add(id, GetPaperSizeSettings(id));

            return sizes;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Consulted by the public query methods before they read the caches; the getter returns
        /// true.
        /// </summary>
        bool IsInitialized
        {
            get { return true; }
        }

        /// <summary>
        /// Builds GUI entries for activated types only. A first pass counts them to size the array,
        /// and i fills it in the second pass. Example: five types of which three are activated give
        /// three entries, with ReadOnly and Priority stored as strings in description and
        /// extraParams. An empty input returns null, while input without activated types returns an
        /// empty array.
        /// </summary>
        GUIControlingElement[] MakeGUIElementArrayOfPaperTypes(ICollection<PaperTypeClass> list)
        {
            if (list.Count <= 0)
            {
                return null;
            }
            int i = 0;

            var res = new GUIControlingElement[list.Count(x => x.ActivationStatus == ActivationStatus.Activated)];
            foreach (var val in list)
            {
                if (val.ActivationStatus == ActivationStatus.Activated)
                {

                    var elem = new GUIControlingElement
                    {
                        type = GUIControlingType.GUIPaperType,
                        id = val.ID,
                        groupID = System.Guid.Empty,
                        name = val.Name,
                        description = val.ReadOnly.ToString(),
                        extraParams = val.Priority.ToString()
                    };
                    res[i] = elem;
                    ++i;
                }
            }
            return res;
        }

        /// <summary>
        /// Builds fresh dictionaries without touching the live caches; callers swap them in only
        /// when true is returned. A null DBGUI throws before anything is read, and any exception
        /// inside the try is traced and turned into false. The subset cache is cleared first, even
        /// when the load then fails.
        /// </summary>
        bool LoadAll(out Dictionary<Guid, PaperTypeClass> paperTypeList
            , out Dictionary<Guid, PaperSizeSettings> sizeList
            , out Dictionary<Guid, Paper> paperList)
        {
            if (_db.DBGUI == null)
                throw new Exception(INTERNAL_ERROR_MISSING_DB_INSTANCE);

            lock (_helperListLock)
                _subsetsByPrinterType.Clear();

            paperTypeList = new Dictionary<Guid, PaperTypeClass>();
            sizeList = new Dictionary<Guid, PaperSizeSettings>();
            paperList = new Dictionary<Guid, Paper>();

            try
            {
                ICollection<PaperTypeClass> paperTypes = _db.DBGUI.GetPaperTypes();
                if (paperTypes != null)
                {
                    foreach (PaperTypeClass paperType in paperTypes)
                    {
                        // Types with a null or empty Name are not cached; a duplicate type ID
                        // throws and fails the whole load.
                        if (!string.IsNullOrEmpty(paperType.Name))
                            paperTypeList.Add(paperType.ID, paperType);
                    }
                }

                ICollection<PaperSizeSettings> sizes = _db.DBGUI.GetPaperSizes(false);
                if (sizes != null)
                {
                    foreach (PaperSizeSettings size in sizes)
                    {
                        // When the database returns the same size ID twice, the first one is kept.
                        if (!sizeList.ContainsKey(size.ID))
                        {
                            //check if the unit of the size fits to the default set unit -> if not convert it
                            var sizeUnit = _unitPool.GetLengthUnit(size.Unit);
                            // The target is the unit pool's current default unit, as in
                            // UpdatePaperSizePool, so a reload follows a change of the system unit.
                            var defaultUnit = _unitPool.GetLengthUnit(_unitPool.DefaultLengthUnitID);
                            // Unit is written last, after Width and Height were converted from the
                            // original unit.
                            if (sizeUnit != defaultUnit)
                            {
                                size.Width = _unitPool.ConvertLength(sizeUnit, defaultUnit, size.Width);
                                size.Height = _unitPool.ConvertLength(sizeUnit, defaultUnit, size.Height);
                                size.Unit = _unitPool.GetLengthUnitID(defaultUnit);
                            }

                            sizeList.Add(size.ID, size);
                        }
                    }
                }

                // Instances are added in a first pass so all IDs are present before linking; a
                // duplicate instance ID throws and fails the load.
                ICollection<Paper> papers = _db.DBGUI.GetPapers();
                //add papers private field
                if (papers != null)
                {
                    //first collect all paper instances
                    //paperList can be accessed directly due to constuctor context
                    foreach (var paper in papers)
                        paperList.Add(paper.ID, paper);

                    //add all paper sizes that are available for the paper types
                    foreach (var paper in papers)
                    {
                        PaperSizeSettings paperSize = null;
                        PaperTypeClass paperType = null;

                        // A size is linked into its type's Sizes only when both were loaded above;
                        // instances naming a skipped type or an unknown size stay in paperList
                        // without a link. Example: instances (T1, S1) and (T1, S2) give T1.Sizes =
                        // {S1, S2}. A second instance for the same type and size makes Sizes.Add
                        // throw, failing the load.
                        if (sizeList.TryGetValue(paper.SizeID, out paperSize)
                            &&
                            paperTypeList.TryGetValue(paper.TypeID, out paperType))
                        {
                            paperType.Sizes.Add(paperSize.ID, paperSize);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace(e, "MakePaperCache");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a new array of the subset's types, all of them when getAll is true and only
        /// activated ones otherwise; null when the subset is missing.
        /// </summary>
        PaperTypeClass[] GetPaperTypesArrayFilteredByPrinterType(Guid printerTypeID, bool getAll)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException
               (INTERNAL_ERROR_PAPER_POOL_NOT_INITIALIZED);
            var subset = GetSubsetFromCacheOrDb(printerTypeID);
            if (subset != null)
            {
                return
                    subset.PaperTypes.Where(
                            x => getAll || x.ActivationStatus == ActivationStatus.Activated)
                        .ToArray();
            }
            return null;
        }

        /// <summary>
        /// Folds each instance assigned to the printer type into the three subset collections.
        /// Example: instances (T1, S1, P1), (T1, S2, P2), (T2, S1, P3) give PaperTypes [T1, T2],
        /// SizesByPaper {T1: [S1, S2], T2: [S1]} and PapersByPaperTypeAndSize {T1: {S1: P1, S2:
        /// P2}, T2: {S1: P3}}. A null instance list gives an empty subset; any exception, such as a
        /// size ID unknown to the pool, is traced and yields null.
        /// </summary>
        private PaperSubset LoadSubsetFromDb(Guid printerTypeID)
        {
            PaperSubset subsets = null;
            try
            {
                var paperTypeList = new List<PaperTypeClass>();
                var paperSizeList = new Dictionary<Guid, List<PaperSizeSettings>>();
                var paperInstanceList = new Dictionary<Guid, Dictionary<Guid, Guid>>();

                // get the papers that are available in this output/printer type
                ICollection<Paper> paperInstances =
                    _db.DBGUI.GetPapersForOutputType(printerTypeID);
                if (paperInstances != null)
                {
                    foreach (var paperInstance in paperInstances)
                    {
                        AddPaperTypeItem(paperTypeList, paperInstance.TypeID);
                        AddPaperSizeItem(paperSizeList, paperInstance.TypeID,
                            paperInstance.SizeID);
                        AddPaperItem(paperInstanceList, paperInstance.TypeID,
                            paperInstance.SizeID, paperInstance.ID);
                    }
                }
                subsets = new PaperSubset(paperTypeList, paperSizeList,
                    paperInstanceList);
            }
            catch (Exception e)
            {
                Trace(e, "FillHelpersLists");
            }
            return subsets;
        }

        /// <summary>
        /// returns all informations that will be fetch from single db calls
        /// not in one go on time of startup
        /// is used sometimes to reduce data size to be handled at all time
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        private PaperSubset GetSubsetFromCacheOrDb(Guid printerTypeID)
        {
            // Looks up and stores under _helperListLock but builds outside it, so two threads
            // missing the same printer type may both query the database, and the later store wins.
            // A null result is cached as well, so that printer type keeps answering null until a
            // change clears the cache.
            PaperSubset subset = null;
            var succeed = false;
            lock (_helperListLock)
            {
                succeed = _subsetsByPrinterType.TryGetValue(
                    printerTypeID,
                    out subset);
            }
            if (!succeed)
            {
                subset = LoadSubsetFromDb(printerTypeID);
                lock (_helperListLock)
                {
                    _subsetsByPrinterType[printerTypeID] = subset;
                }
            }
            return subset;
        }

        /// <summary>
        /// A later instance for the same type and size overwrites the earlier instance ID.
        /// </summary>
        private void AddPaperItem(Dictionary<Guid, Dictionary<Guid, Guid>> paperInstanceList,
            Guid paperTypeID,
            Guid paperSizeID, Guid paperID)
        {
            Dictionary<Guid, Guid> item = null;
            if (!paperInstanceList.TryGetValue(paperTypeID, out item))
            {
                item = new Dictionary<Guid, Guid>();
                paperInstanceList.Add(paperTypeID, item);
            }

            item[paperSizeID] = paperID;
        }

        /// <summary>
        /// Type IDs not in _allPaperTypes are skipped, while their sizes and instances still enter
        /// the other two subset collections; Exists keeps the list free of duplicates by a linear
        /// scan.
        /// </summary>
        private void AddPaperTypeItem(List<PaperTypeClass> paperTypeList, Guid paperTypeID)
        {
            PaperTypeClass item = null;
            lock (_allPaperTypesLock)
            {
                if (!_allPaperTypes.TryGetValue(paperTypeID, out item))
                    return;
            }

            if (!paperTypeList.Exists(x => (x.ID == paperTypeID)))
                paperTypeList.Add(item);
        }

        /// <summary>
        /// Unlike an unknown type, an unknown size ID throws, which makes LoadSubsetFromDb give up
        /// on the whole printer type. Each type's list holds each size once.
        /// </summary>
        private void AddPaperSizeItem(Dictionary<Guid, List<PaperSizeSettings>> paperSizeList,
            Guid paperTypeID,
            Guid paperSizeID)
        {
            PaperSizeSettings size = null;
            lock (_paperSizeLock)
            {
                if (!_allPaperSizes.TryGetValue(paperSizeID, out size))
                {
                    throw new Exception(String.Format(
                        INTERNAL_ERROR_PAPER_SIZE_ID_UNKNOWN,
                        paperSizeID.ToString()));
                }
            }

            List<PaperSizeSettings> list = null;
            if (!paperSizeList.TryGetValue(paperTypeID, out list))
            {
                list = new List<PaperSizeSettings>();
                paperSizeList.Add(paperTypeID, list);
            }

            if (!list.Exists(x => (x.ID == paperSizeID)))
                list.Add(size);
        }

        #endregion
    }
}
