/*
 * Keeps an in-memory cache of spot colors read from the system database, split into two
 * dictionaries by whether a spot color carries a job context ID, and serves lookups, copies and
 * updates from that cache. The public accessors first call LoadSpotColor while the pool is not yet
 * loaded, so lazy construction defers the database read to the first call. Writes go to the
 * database through DBGUI and are mirrored into the dictionaries. Reads with an output-type filter
 * skip the cache and query DBCommon directly. Most dictionary access is guarded by one lock
 * object, and a full reload runs whenever the update collector raises a spot color or spot color
 * detail event.
 */
using System;
using System.Collections.Generic;
using BasicTools.Logging;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using System.Windows.Forms;
using System.Linq;

namespace CPTools.Pools.Pools
{
    public class SpotColorPool : ISpotColorPool
    {
        /// <summary>
        /// Single lock shared by both dictionaries. C# locks are reentrant, so the nested
        /// acquisition in RemoveContextSpotColorsByContextID, which calls GetDetailsByContext while
        /// already holding it, does not block itself.
        /// </summary>
        readonly object _syncObject = new object();
        SpotColorPoolEnvironment _spotColorPoolEnvironment;
        /// <summary>
        /// Set to true only at the end of a LoadSpotColor run that got a non-null array from the
        /// database; until then every accessor retries the load.
        /// </summary>
        bool _isLoaded;

        public SpotColorPool(SpotColorPoolEnvironment spotColorPoolEnvironment)
            : this(spotColorPoolEnvironment, false)
        {
        }

        /// <summary>
        /// Spot colors whose ContextID is Guid.Empty, keyed by spot color ID.
        /// </summary>
        private Dictionary<Guid, SpotColor> _spotColors = new Dictionary<Guid, SpotColor>();
        /// <summary>
        /// Spot colors bound to a job context (non-empty ContextID), keyed by spot color ID.
        /// UpdateSpotColorPool removes an updated ID from whichever of the two dictionaries it does
        /// not belong to.
        /// </summary>
        private Dictionary<Guid, SpotColor> _jobContextBasedSpotColors = new Dictionary<Guid, SpotColor>();

        /// <summary>
        /// With isLazyLoad false the database is read right away; with true the read is deferred to
        /// the first accessor call. A null or invalid environment ends construction before any load
        /// is attempted.
        /// </summary>
        public SpotColorPool(SpotColorPoolEnvironment spotColorPoolEnvironment, bool isLazyLoad)
        {
            _spotColorPoolEnvironment = spotColorPoolEnvironment;

            if (_spotColorPoolEnvironment == null || _spotColorPoolEnvironment.IsValid == false)
            {
                return;
            }
            //Init Members
            if (isLazyLoad == false)
            {
                LoadSpotColor();
            }
        }

        public SpotColor CreateSpotColor()
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // The new spot color gets a fresh ID and one detail built against the calibration
            // container pool, but it is not stored in either dictionary or in the database here;
            // that happens only if it is later passed to UpdateSpotColorPool.
            SpotColor spotColor = new SpotColor() { ID = Guid.NewGuid() };

            spotColor.AddNewDetail(_spotColorPoolEnvironment.CaliContainerPool);

            return spotColor;
        }

        public bool UpdateSpotColorPool(SpotColor newSpotColor)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            try
            {
                if (newSpotColor == null)
                {
                    return false;
                }

                lock(_syncObject)
                {
                    SpotColor retSpotColor = null; 
                    // A non-empty ContextID selects the job-context dictionary as target. For
                    // example, with ContextID empty, the first MaintainDictionary call treats
                    // _spotColors as target and the second call removes the ID from
                    // _jobContextBasedSpotColors, so a spot color that lost its context moves
                    // between the two.
                    bool isContextValue = newSpotColor.ContextID != Guid.Empty;
                    retSpotColor = MaintainDictionary(_spotColors, !isContextValue, newSpotColor);
                    SpotColor retSpotColorBasedOnContext = MaintainDictionary(_jobContextBasedSpotColors,isContextValue, newSpotColor);

                    // At most one call returns non-null, because the non-target call always
                    // returns null. A non-null result is an older instance with the same ID that
                    // must absorb the new values.
                    if (retSpotColor == null)
                    {
                    	retSpotColor = retSpotColorBasedOnContext;
                    }

                    // When the entry was newly added, or the same instance was already stored,
                    // there is nothing to copy and the new object itself is what the pool now
                    // holds.
                    if (retSpotColor != null)
                    {
                        if (!retSpotColor.UpdateFrom(newSpotColor, _spotColorPoolEnvironment.CaliContainerPool))
                        {
                            return false;
                        }
                    }
                }

                // The database write happens outside the lock and after the in-memory dictionaries
                // have been adjusted; its result becomes the method's result.
                return _spotColorPoolEnvironment.SystemDB.DBGUI.SetSpotColor(newSpotColor);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool UpdateSpotColorDetail(SpotColorDetail spotColorDetail, bool updateCalibrations = true)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // The database is updated first; only when that succeeds is the cached parent spot
            // color changed. Only the non-context dictionary is looked up, so a detail of a
            // job-context spot color is written to the database but not refreshed in the cache
            // here.
            if (!(_spotColorPoolEnvironment.SystemDB.DBGUI.SetSpotColorDetail(spotColorDetail, updateCalibrations)))
            {
                return false;
            }

            lock (_syncObject)
            {
                SpotColor sc = null;
                if (_spotColors.TryGetValue(spotColorDetail.ParentSpotColor.ID, out sc))
                {
                    sc.UpdateDetail(spotColorDetail, _spotColorPoolEnvironment.CaliContainerPool);
                }
            }



            return true;
        }

        public SpotColor[] Get()
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // Guid.Empty means no output filter, so this returns a snapshot of the non-context
            // cache, or null when it is empty.
            return GetSpotColors(Guid.Empty);
        }

        public SpotColorDetail GetDetail(Guid id)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // The non-context spot colors are searched before the job-context ones, so the first
            // match in that order wins. The null-coalescing guards are needed because
            // GetSpotColors returns null rather than an empty array for an empty pool.
            foreach (SpotColor spotColor in this.GetSpotColors(Guid.Empty) ?? new SpotColor[0])
            {
                SpotColorDetail detail = spotColor.GetDetail(id);
                if (detail != null)
                {
                    return detail;
                }
            }
            foreach (SpotColor contextSpotColor in GetContextSpotColors(Guid.Empty) ?? new SpotColor[0])
            {
                SpotColorDetail detail = contextSpotColor.GetDetail(id);
                if (detail != null)
                {
                    return detail;
                }
            }
            return null;
        }

        public List<SpotColorDetail> GetDetail()
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            SpotColor[] spotColors = GetSpotColors(Guid.Empty) ?? new SpotColor[0];
            List<SpotColorDetail> details = new List<SpotColorDetail>();
            // Flattens the details of all non-context spot colors into one list; an empty pool
            // gives an empty list, not null.
            Array.ForEach(spotColors, s => details.AddRange(s.GetDetails()));
            return details;
        }

        public List<Guid> GetDeactivatedDetailIDs()
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            SpotColor[] spotColors = GetSpotColors(Guid.Empty);
            List<Guid> retList = new List<Guid>();
            // Collects the ID of every detail of every non-context spot color, with no further
            // filter applied in this loop.
            foreach (SpotColor spotColor in spotColors)
            {
                foreach (SpotColorDetail detail in spotColor.GetDetails())
                {
                    retList.Add(detail.ID);
                }
            }

            return retList;
        }

        /// <summary>
        /// Guid.Empty returns the cached non-context spot colors; any other value triggers a
        /// database query for that output type.
        /// </summary>
        public SpotColor[] GetSpotColors(Guid outputType)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColors(_spotColors, outputType);
        }

        public SpotColor GetSpotColorCopy(Guid selSpotColor, Guid selSpotColorDetail, bool exportSpotColorCopy)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColorCopy(_spotColors, selSpotColor, selSpotColorDetail, exportSpotColorCopy);
        }

        public SpotColor GetSpotColorCopy(Guid selSpotColorID, List<Guid> selSpotColorDetailIDs, bool exportSpotColorCopy)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // Builds an independent copy by serializing the cached spot color to XML and loading
            // it into a new instance, so later edits to the copy do not touch the cache.
            SpotColor retSpotColor = new SpotColor();
            SpotColor spotColor = null;
            lock (_syncObject)
            {
                spotColor = _spotColors[selSpotColorID];
            }

            if (spotColor == null)
            {
                return null;
            }

            // Serializes with Guid.Empty as detail argument; the details not asked for are
            // stripped afterwards from the copy.
            string xml = spotColor.GetXML(Guid.Empty);

            if (!retSpotColor.SetXML(xml, _spotColorPoolEnvironment.CaliContainerPool))
            {
                return null;
            }

            // IDs are collected first and removed in a second loop so that the detail sequence is
            // not changed while it is being enumerated.
            List<Guid> detailIDToBeRemoved = new List<Guid>();
            foreach (SpotColorDetail detail in retSpotColor.GetDetails())
            {
                if (!selSpotColorDetailIDs.Contains(detail.ID))
                {
                    detailIDToBeRemoved.Add(detail.ID);
                }
            }
            foreach (Guid id in detailIDToBeRemoved)
            {
                retSpotColor.RemoveDetail(id, _spotColorPoolEnvironment.CaliContainerPool);
            }

            // For a non-export copy, details created by nobody or by the QUARORIO creator ID get
            // Creator set to Guid.Empty, while details from any other creator keep theirs.
            // Example: Creator equal to Standard.QUARORIOCreatorID becomes Guid.Empty; a third
            // creator GUID stays.
            if (!exportSpotColorCopy)
            {
                foreach (SpotColorDetail detail in retSpotColor.GetDetails())
                {
                    if (detail != null)
                    {
                        if (detail.Creator == Guid.Empty || detail.Creator == Standard.QUARORIOCreatorID)
                        {
                            detail.Creator = Guid.Empty;
                        }
                    }
                }
            }

            return retSpotColor;
        }

        /// <summary>
        /// Direct lookup in the non-context cache; returns null when the ID is absent instead of
        /// throwing.
        /// </summary>
        public SpotColor GetSpotColor(Guid selSpotColor)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            SpotColor ret = null;
            lock (_syncObject)
            {
                _spotColors.TryGetValue(selSpotColor, out ret);
            }

            return ret;
        }

        public SpotColor GetSpotColorByName(string name)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColorByName(_spotColors, name);
        }

        /// <summary>
        /// Removes a detail from the database first and then from the cached non-context spot
        /// color. When the database removal fails the cache is left unchanged.
        /// </summary>
        public bool RemoveSpotColorWithoutValidation(Guid selSpotColor, Guid selSpotColorDetail)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            IDbGUI DBgui = _spotColorPoolEnvironment.SystemDB.DBGUI;
            string errorMsg = string.Empty;

            if (DBgui.RemoveSpotColorDetail(selSpotColorDetail, out errorMsg) == false)
            {
                return false;
            }

            lock (_syncObject)
            {
                if (!_spotColors.ContainsKey(selSpotColor))
                {
                    return false;
                }

                if (!_spotColors[selSpotColor].RemoveDetail(selSpotColorDetail, _spotColorPoolEnvironment.CaliContainerPool))
                {
                    return false;
                }
                // A spot color whose last detail was removed is dropped from the cache, so the
                // pool holds no empty spot colors after this path.
                if (!_spotColors[selSpotColor].HasDetail())
                {
                    _spotColors.Remove(selSpotColor);
                }
            }

            return true;
        }

        /// <summary>
        /// Collects, across all non-context spot colors, the details that reference the given
        /// calibration container; an empty list means none do.
        /// </summary>
        public List<SpotColorDetail> DetailsUseCaliContainer(Guid selectedContainerID)
        {
            List<SpotColorDetail> retVal = new List<SpotColorDetail>();

            if (!_isLoaded)
            {
                LoadSpotColor();
            }

            lock (_syncObject)
            {
                foreach (SpotColor spotColor in _spotColors.Values)
                {
                    SpotColorDetail[] retDetails = spotColor.GetDetailsForCaliContainer(selectedContainerID);
                    if (retDetails.Length > 0)
                    {
                        retVal.AddRange(retDetails);
                    }
                }
            }

            return retVal;
        }

        public IQuarorioResult GetSpotColorDetailInfo(Guid scDetailID, out Guid scID, out string scName, out int proofType)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // All out values get defaults before any return; proofType stays -1 on every path in
            // this method.
            scID = Guid.Empty;
            scName = string.Empty;
            proofType = -1;

            // An empty detail ID is not an error: it reports the localized Custom name with an
            // empty spot color ID and succeeds.
            if (Guid.Empty == scDetailID)
            {
                scName = Resources.Custom;
                return QuarorioResultFactory.GetSuccess();
            }

            lock (_syncObject)
            {
                // Only the non-context cache is searched; the first spot color holding the detail
                // supplies the ID and name from the detail's parent.
                foreach (SpotColor sc in _spotColors.Values)
                {
                    SpotColorDetail scDetail = sc.GetDetail(scDetailID);

                    if (scDetail != null)
                    {
                        scID = scDetail.ParentSpotColor.ID;
                        scName = scDetail.ParentSpotColor.Name;
                        return QuarorioResultFactory.GetSuccess();
                    }
                }
            }

            // Not finding the detail yields an error result wrapping an
            // ArgumentOutOfRangeException rather than throwing it.
            return QuarorioResultFactory.GetErrorFromException(new ArgumentOutOfRangeException("No spot color detail"));
        }

        Guid[] ISpotColorPool.GetAllNonDevelopmentPrinterTypeIDs()
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            // Returns the activated printer type IDs from the printer pool, filtered to types that
            // have no virtual printer.
            return _spotColorPoolEnvironment.PrinterPool.GetAllActivatedPrinterTypeIDs(PrinterTypeFilter.HasNoVirtualPrinter);
        }

        QUARORIO.CP.CaliContainers.Interfaces.ICaliContainerCollection ISpotColorPool.GetCaliContainerCollection(QUARORIO.CP.SpotColors.SpotColorDetail detail)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return detail.GetCaliContainerCollection(_spotColorPoolEnvironment.CaliContainerPool);
        }

        public bool IsQuarorioDetail(Guid id)
        {
            return GetDetail(id).IsQUARORIO;
        }

        /// <summary>
        /// Same behaviour as GetSpotColors but on the job-context dictionary when no filter is
        /// given; a non-empty output type still queries the database.
        /// </summary>
        public SpotColor[] GetContextSpotColors(Guid outputType)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColors(_jobContextBasedSpotColors, outputType);
        }

        public SpotColor GetContextSpotColorCopy(Guid selSpotColor, Guid selSpotColorDetail, bool exportSpotColorCopy)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColorCopy(_jobContextBasedSpotColors, selSpotColor, selSpotColorDetail, exportSpotColorCopy);
        }

        public SpotColor GetContextSpotColorByName(string name)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            return GetSpotColorByName(_jobContextBasedSpotColors, name);
        }

        /// <summary>
        /// Fills the caller's lookup table in place; entries already present in gradationContextLUT
        /// are kept and new ones appended.
        /// </summary>
        public void GetGradationContextForSpotcolorSets(IDb3Connector connector, IList<ISpotSetItem> curSet, ref IDictionary<string, IList<KeyValuePair<string, string>>> gradationContextLUT)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            GetGradationContextForSpotcolorSetsIntern(connector, curSet, ref gradationContextLUT);
        }

        /// <summary>
        /// Linear scan of the job-context cache matching the exact context ID. The result is a new
        /// list, so callers may change the cache while iterating it.
        /// </summary>
        public List<SpotColorDetail> GetDetailsByContext(Guid contextId)
        {
            if (_isLoaded == false)
            {
                LoadSpotColor();
            }

            List<SpotColorDetail> ret = new List<SpotColorDetail>();

            lock (_syncObject)
            {
                foreach (var kvp in _jobContextBasedSpotColors)
                {
                    if (kvp.Value.ContextID == contextId)
                    {
                        ret.AddRange(kvp.Value.GetDetails());
                    }
                }
            }

            return ret;
        }

        public bool RemoveContextSpotColorsByContextID(Guid contextId)
        {
            if(_isLoaded == false)
            {
                LoadSpotColor();
            }

            try
            {
                lock(_syncObject)
                {
                    // Iterates a fresh list from GetDetailsByContext, so removing entries from
                    // _jobContextBasedSpotColors inside the loop does not disturb the enumeration.
                    // The loop moves on to the next detail whatever each removal returns, and the
                    // method reports true unless an exception is thrown.
                    foreach (SpotColorDetail scDetail in GetDetailsByContext(contextId))
                    {
                        RemoveContextSpotColorDetail(scDetail.ParentSpotColor.ID, scDetail.ID);                   
                    }
                    
                    return true;
                }
            }
            catch(Exception e)
            {
                Logging.Log(e);
                return false;
            }
        }
        #region private functions

        /// <summary>
        /// Called here only from inside the lock held in RemoveContextSpotColorsByContextID, so it
        /// touches the job-context dictionary without locking again.
        /// </summary>
        private bool RemoveContextSpotColorDetail(Guid selSpotColor, Guid selSpotColorDetail)
        {
            IDbGUI DBgui = _spotColorPoolEnvironment.SystemDB.DBGUI;
            // The wait cursor is shown while the database call runs and the previous cursor is
            // restored on both the failure and the success path.
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            string errorMsg = string.Empty;
            if (DBgui.RemoveSpotColorDetail(selSpotColorDetail, out errorMsg) == false)
            {
                Cursor.Current = oldCursor;
                return false;
            }

            Cursor.Current = oldCursor;
            
            // As with the non-context removal, a spot color left with no details is dropped from
            // the job-context cache.
            if (!_jobContextBasedSpotColors.ContainsKey(selSpotColor)) { return false; }
            if (!_jobContextBasedSpotColors[selSpotColor].RemoveDetail(selSpotColorDetail, _spotColorPoolEnvironment.CaliContainerPool)) { return false; }
            if (!_jobContextBasedSpotColors[selSpotColor].HasDetail())
            {
                _jobContextBasedSpotColors.Remove(selSpotColor);
             }

            return true;
        }

        /// <summary>
        /// For each spot set item, reads its color definitions from the connector and derives one
        /// gradation context name, then records it per database source under the set's internal
        /// name.
        /// </summary>
        private void GetGradationContextForSpotcolorSetsIntern(IDb3Connector connector, IList<ISpotSetItem> curSet, ref IDictionary<string, IList<KeyValuePair<string, string>>> gradationContextLUT)
        {
            foreach (ISpotSetItem item in curSet)
            {
                {
                    string gradationContext = string.Empty;
                    List<ColorDefinition> lstColorDefinitions = new List<ColorDefinition>();
                    connector.ReadColorDefinitions(item.SpotDBSource, item.InternalSetName, lstColorDefinitions);
                    // Distinct non-empty gradations in order of first appearance; empty or null
                    // gradations are skipped here but still count in the TrueForAll check below.
                    IList<string> gradationList = new List<string>();
                    foreach (ColorDefinition colorDef in lstColorDefinitions)
                    {
                        if (!string.IsNullOrEmpty(colorDef.Gradation))
                        {
                            if (!gradationList.Contains(colorDef.Gradation))
                            {
                                gradationList.Add(colorDef.Gradation);
                            }
                        }
                    }

                    // Start with the default context: no gradations means default. A single
                    // gradation is used only when every definition uses it; a definition without
                    // gradation makes it Multiple.
                    gradationContext = Resources.DefaultSpotDBGradation;
                    switch (gradationList.Count)
                    {
                        case 0:
                            //do nothing, use default gradation context then
                            break;
                        case 1:
                            if (lstColorDefinitions.TrueForAll(c => c.Gradation == gradationList[0]))
                            {
                                //all colors use the same gradation, take this
                                gradationContext = gradationList[0];
                            }
                            else
                            {
                                //at least one color uses a different gradation, take multiple context
                                gradationContext = Resources.Multiple;
                            }
                            break;
                        default:
                            //more than one gradation context found, take multiple
                            gradationContext = Resources.Multiple;
                            break;
                    }

                    // The table maps a database source to a list of (internal set name, gradation
                    // context) pairs, so one source can carry several sets.
                    if (!gradationContextLUT.ContainsKey(item.SpotDBSource))
                    {
                        //no entry found for the given db source, create source entry and give spotname and gradation context
                        IList<KeyValuePair<string, string>> entry = new List<KeyValuePair<string, string>>();
                        KeyValuePair<string, string> containedItem = new KeyValuePair<string, string>(item.InternalSetName, gradationContext);
                        entry.Add(containedItem);
                        gradationContextLUT.Add(item.SpotDBSource, entry);
                    }
                    else
                    {
                        KeyValuePair<string, string> foundItem;
                        bool alreadyContained = false;
                        foreach (KeyValuePair<string, string> val in gradationContextLUT[item.SpotDBSource])
                        {
                            if (val.Key == item.InternalSetName)
                            {
                                //Already in list..do nothing (assumption is, that the context name of a pset depends on the ref set name it is based)
                                alreadyContained = true;
                                break;
                            }
                        }

                        if (!alreadyContained)
                        {
                            foundItem = new KeyValuePair<string, string>(item.InternalSetName, gradationContext);
                            gradationContextLUT[item.SpotDBSource].Add(foundItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear, current-culture, case-insensitive match on Name; the first hit in dictionary
        /// enumeration order is returned, and null when nothing matches.
        /// </summary>
        private SpotColor GetSpotColorByName(Dictionary<Guid, SpotColor> pool, string name)
        {
            SpotColor retSpotcolor = null;
            foreach (SpotColor spot in pool.Values)
            {
                if (spot.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    retSpotcolor = spot;
                    break;
                }
            }
            return retSpotcolor;
        }

        /// <summary>
        /// Copy via an XML round trip limited to the requested detail. A missing spot color, a
        /// failed SetXML or any exception during the copy all give null.
        /// </summary>
        private SpotColor GetSpotColorCopy(Dictionary<Guid, SpotColor> pool, Guid selSpotColor, Guid selSpotColorDetail, bool exportSpotColorCopy)
        {
            SpotColor retSpotColor = new SpotColor();
            SpotColor spotColor = null;

            try
            {
                
                lock (_syncObject)
                {
                    if (pool.ContainsKey(selSpotColor))
                    {
                        spotColor = pool[selSpotColor];
                    }
                }

                if (spotColor == null)
                {
                    return null;
                }

                string xml = spotColor.GetXML(selSpotColorDetail);
                if (!retSpotColor.SetXML(xml, _spotColorPoolEnvironment.CaliContainerPool))
                {
                    return null;
                }

                if (!exportSpotColorCopy)
                {
                    // Only the first detail of the copy has its Creator reset, following the same
                    // empty-or-QUARORIO rule as the list-based overload.
                    SpotColorDetail detail = retSpotColor.GetFirstDetail();
                    if (detail != null)
                    {
                        if (detail.Creator == Guid.Empty || detail.Creator == Standard.QUARORIOCreatorID)
                        {
                            detail.Creator = Guid.Empty;
                        }
                    }
                }
            }
            catch
            {
                retSpotColor = null;
            }

            return retSpotColor;
        }

        /// <summary>
        /// With an empty output type the result is an array snapshot taken under the lock, so
        /// callers can enumerate it while the dictionaries change; an empty pool gives null.
        /// </summary>
        private SpotColor[] GetSpotColors(Dictionary<Guid, SpotColor> pool, Guid outputType)
        {
            //No outputfilter -> use existing spotcolorlist
            if (outputType == Guid.Empty)
            {
                lock (_syncObject)
                {
                    if (pool.Count == 0)
                    {
                        return null;
                    }
                    SpotColor[] ret = new SpotColor[pool.Values.Count];

                    int index = 0;
                    foreach (SpotColor scItem in pool.Values)
                    {
                        ret[index++] = scItem;
                    }

                    return ret;
                }
            }

            //Outputfilter -> request from DB
            IDbCommon DBCommon = _spotColorPoolEnvironment.SystemDB.DBCommon;

            if (DBCommon == null)
            {
                return null;
            }

            SpotColor[] spotColors = DBCommon.GetSpotColorsForOutputType(outputType);

            if (spotColors == null)
            {
                return null;
            }

            // Update SpotColorPool helper
            foreach (SpotColor spotColor in spotColors)
            {
                // Each database result has its helper lists refreshed against the calibration
                // container pool before it is returned.
                spotColor.RefreshHelperLists(_spotColorPoolEnvironment.CaliContainerPool);
            }

            // An empty database result is turned into null, matching the unfiltered branch.
            if (spotColors.Length == 0)
            {
                return null;
            }

            return spotColors;
        }

        /// <summary>
        /// Reloads both dictionaries from the database. When DBCommon or its result is null the
        /// existing cache and _isLoaded stay as they were, so a failed first load is retried by the
        /// next accessor.
        /// </summary>
        public void LoadSpotColor()
        {
            IDbCommon DBCommon = _spotColorPoolEnvironment.SystemDB.DBCommon;

            if (DBCommon == null)
            {
                return;
            }

            SpotColor[] spotColors = DBCommon.GetSpotColor();

            if (spotColors == null)
            {
                return;
            }

            lock (_syncObject)
            {
                // Both dictionaries are cleared and rebuilt in one locked step, so readers never
                // see a half-filled cache. Entries are routed by ContextID; when the database
                // returns an ID twice for the same dictionary, the first one is kept.
                _spotColors.Clear();
                _jobContextBasedSpotColors.Clear();
                // Update SpotColorPool helper
                foreach (SpotColor spotColor in spotColors)
                {
                    spotColor.RefreshHelperLists(_spotColorPoolEnvironment.CaliContainerPool);
                    Guid id = spotColor.ID;
                    if (spotColor.ContextID == Guid.Empty)
                    {
                        if (!_spotColors.ContainsKey(id))
                        {
                            _spotColors.Add(id, spotColor);
                        }
                    }
                    else
                    {
                        if (!_jobContextBasedSpotColors.ContainsKey(id))
                        {
                            _jobContextBasedSpotColors.Add(id, spotColor);
                        }
                    }
                }
            }

            // Unsubscribing before subscribing keeps exactly one handler per event even though
            // this method runs on every reload, because delegates built from the same target and
            // method compare equal. Both events share one handler.
            _spotColorPoolEnvironment.UpdateCollector.UpdatesSpotColorEvent -= new UpdatesDelegate(UpdateCollector_UpdatesSpotColorEvent);
            _spotColorPoolEnvironment.UpdateCollector.UpdatesSpotColorEvent += new UpdatesDelegate(UpdateCollector_UpdatesSpotColorEvent);
            _spotColorPoolEnvironment.UpdateCollector.UpdatesSpotColorDetailEvent -= new UpdatesDelegate(UpdateCollector_UpdatesSpotColorEvent);
            _spotColorPoolEnvironment.UpdateCollector.UpdatesSpotColorDetailEvent += new UpdatesDelegate(UpdateCollector_UpdatesSpotColorEvent);

            // This flag is written outside the lock.
            _isLoaded = true;
        }

        /// <summary>
        /// Ignores the update IDs and the fullRefresh flag and always reloads the whole pool.
        /// </summary>
        private void UpdateCollector_UpdatesSpotColorEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            LoadSpotColor();
        }

        /// <summary>
        /// used to maintain a dictionary.
        /// If spotColor exist, then keep the item
        /// else add the new spotcolor.
        /// </summary>
        private SpotColor MaintainDictionary(Dictionary<Guid, SpotColor> dic, bool isTargetDictionary, SpotColor spotEntry)
        {
            // In the target dictionary: an existing different instance with the same ID is
            // returned for the caller to update; the same instance gives null; a missing ID is
            // added and its helper lists refreshed. In the other dictionary the ID is simply
            // removed. Example: entry ID X, target holds another object with ID X, so that object
            // is returned and the dictionary is left as is.
            if (isTargetDictionary)
            {
                SpotColor existSpotColor = null;
                if (dic.TryGetValue(spotEntry.ID, out existSpotColor))
                {
                    if (existSpotColor == spotEntry)
                    {
                        return null;
                    }

                    return existSpotColor;
                }
                dic.Add(spotEntry.ID, spotEntry);
                spotEntry.RefreshHelperLists(_spotColorPoolEnvironment.CaliContainerPool);
                return null;
            }
            else
            {
                dic.Remove(spotEntry.ID);
                return null;
            }
        }
        #endregion
    }
}
