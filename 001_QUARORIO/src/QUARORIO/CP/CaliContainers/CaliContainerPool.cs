/*
 * Keeps an in-memory index of calibration containers and their bindings, loaded from the database
 * through IDbGUI or, through the internal constructor, from an XML string. Four maps are rebuilt
 * together: container by ID, binding by ID, container by detail ID, and bindings grouped by
 * printer/paper pair and then by hardware/settings key. Set saves a container to the database
 * first, then swaps its old index entries for new ones under the writer lock. Lookups take the
 * reader lock and hand out copies. Reloaded fires after full reloads and successful Set calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Tools.XML;

namespace QUARORIO.CP.CaliContainers
{
    [Log("CaliContainer")]
    public class CaliContainerPool : TraceBase<CaliContainerPool>, ICaliContainerPool
    {
        /// <summary>
        /// Not assigned by the XML constructor, so reloading and Set need a pool built from the
        /// database.
        /// </summary>
        private IDbGUI _dbGui;

        /// <summary>
        /// Wait in milliseconds (60 s) for either the reader or the writer lock.
        /// </summary>
        private const int _lockTimeOut = 60000;
        /// <summary>
        /// Guards the four maps: writers rebuild or patch them, and readers copy results out before
        /// releasing.
        /// </summary>
        private ReaderWriterLock _rwLock = new ReaderWriterLock();

        /// <summary>
        /// Contains a mapping from CaliContainer.ID to CaliContainer.
        /// </summary>
        private SortedDictionary<Guid, CaliContainer> _caliContainerIDMap;

        /// <summary>
        /// Contains a mapping from printer and paper type ID to the CaliContainerBindings,
        /// grouped by their hardware and settings xml.
        /// </summary>
        private Dictionary<PrinterPaperTypeHash, Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>>> _caliContainerHashMap;

        /// <summary>
        /// Contains a mapping from CaliContainerDetails id to CaliContainer.
        /// For each CaliContainerDetail of an added CaliContainer an entry is going to be added.
        /// </summary>
        private Dictionary<Guid, CaliContainer> _caliContDetailIDMap;

        /// <summary>
        /// Contains a mapping from ID to CaliContainerBinding.
        /// For each added CaliContainer all of its CaliContainerBindings are going to be added.
        /// </summary>
        private SortedDictionary<Guid, CaliContainer.Binding> _caliContBindingIDMap;

        public CaliContainerPool(ICPDatabase systemDB)
            : this(systemDB.DBGUI)
        {
        }

        /// <summary>
        /// Loads from the database at once. If that read returns null, the maps stay null, which is
        /// why InUsePaperType and InUsePaperTypes check them.
        /// </summary>
        public CaliContainerPool(IDbGUI dbGui)
        {
            _dbGui = dbGui;
            this.UpdateCaliContainerPool();
        }

        /// <summary>
        /// Builds the pool from serialized XML without a database; the fill result is discarded and
        /// XML errors are only traced.
        /// </summary>
        internal CaliContainerPool(string CaliContainerPoolXml)
        {
            this.FillPoolFromXmlString(CaliContainerPoolXml);
        }

        /// <summary>
        /// Reads all printercalis from the db and fills them into the pool.
        /// </summary>
        public IQuarorioResult UpdateCaliContainerPool()
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            if (!this.GetWriteAccess())
            {
                return QuarorioResultFactory.GetCustomError(QUARORIO.Localized.Resources.Properties.Resources.CaliContainerPool_WriteAccessTimeOutError);
            }

            try
            {
                // The database read happens under the writer lock, so readers wait for it as well
                // as for the rebuild.
                CaliContainer[] content = _dbGui.Entities.CaliContainer.Get();
                // A null array counts as failure, and the current maps are kept unchanged.
                if (content == null)
                {
                    result = QuarorioResultFactory.GetCustomError(QUARORIO.Localized.Resources.Properties.Resources.CaliContainerPool_GetPrinterCaliContainerError);
                }

                if (result.Succeeded)
                {
                    result = this.FillPoolFromArray(content);
                }
            }
            finally
            {
                // Released on every path, also when the read or FillPoolFromArray throws.
                _rwLock.ReleaseWriterLock();
            }

            // Raised after the lock is released, even when the reload failed; it is skipped only
            // when the lock was not obtained.
            if (Reloaded != null)
            {
                Reloaded(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// Raises Reloaded only when both the save and the in-memory update succeed.
        /// </summary>
        public IQuarorioResult Set(CaliContainer caliContainer)
        {
            IQuarorioResult result = this.SetIntern(caliContainer);
            if (result.Succeeded)
            {
                if (Reloaded != null)
                {
                    Reloaded(this, EventArgs.Empty);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the stored version before saving, because after the save the database holds the
        /// new one and the old bindings' keys could not be found for removal. A failed save leaves
        /// the pool untouched. Does not raise Reloaded.
        /// </summary>
        public IQuarorioResult SetIntern(CaliContainer newCaliContainer)
        {
            CaliContainer oldCaliContainer = _dbGui.Entities.CaliContainer.Get(newCaliContainer.ID);

            if (!this._dbGui.SetPrinterCaliContainerObject(new[] { newCaliContainer }))
            {
                return QuarorioResultFactory.GetCustomError("Unable to save calicontainer in db.");
            }

            // do the cali container pool update
            return this.UpdateCaliContainerPool(newCaliContainer, oldCaliContainer);
        }

        /// <summary>
        /// Removes everything indexed for the previous version, if there is one, then indexes the
        /// new one. Without the removal, re-adding an existing ID would throw from
        /// SortedDictionary.Add.
        /// </summary>
        private IQuarorioResult UpdateCaliContainerPool(CaliContainer newCaliContainer, CaliContainer oldCaliContainer)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            if (!this.GetWriteAccess())
            {
                return QuarorioResultFactory.GetCustomError(QUARORIO.Localized.Resources.Properties.Resources.CaliContainerPool_WriteAccessTimeOutError);
            }

            try
            {
                if (oldCaliContainer != null)
                {
                    this.RemoveOldCaliContainerFromPools(oldCaliContainer);
                }

                // A fresh factory is enough: keys compare by string value, so new keys still find
                // the entries created by earlier fills.
                CaliContXmlHashKeyFactory xmlHashFactory = new CaliContXmlHashKeyFactory();
                this.AddCaliContainerToPools(newCaliContainer, xmlHashFactory);
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }

            return result;
        }

        /// <summary>
        /// Each Add in this path throws ArgumentException on an ID that is already present, so the
        /// container must not be indexed yet.
        /// </summary>
        private void AddCaliContainerToPools(CaliContainer caliContainer, CaliContXmlHashKeyFactory factory)
        {
            _caliContainerIDMap.Add(caliContainer.ID, caliContainer);

            this.MapPrinterPaperType(caliContainer, factory);
            this.MapDetailIDs(caliContainer);
            this.MapBindingIDs(caliContainer);
        }

        /// <summary>
        /// Reverses AddCaliContainerToPools using the old container's own IDs and strings.
        /// </summary>
        private void RemoveOldCaliContainerFromPools(CaliContainer oldCaliContainer)
        {
            _caliContainerIDMap.Remove(oldCaliContainer.ID);

            //Cali Container detais
            foreach (CaliContainerDetail detail in oldCaliContainer.DetailList.Values)
            {
                _caliContDetailIDMap.Remove(detail.ID);
            }

            //Cali Container bindings
            foreach (CaliContainer.Binding cBinding in oldCaliContainer.Bindings)
            {
                PrinterPaperTypeHash printerPaperTypeHash = new PrinterPaperTypeHash(cBinding.PrinterType, cBinding.PaperType);

                Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap = null;
                if (this._caliContainerHashMap.TryGetValue(printerPaperTypeHash, out xmlMap))
                {
                    // Rebuilds the keys CreateSet filed the binding under. Empty strings make some
                    // of them equal Empty or absent from the map, and RemoveBindingFromXmlMap
                    // tolerates both. Example: hardware "h" with empty settings gives Empty,
                    // (h,""), Empty again, and (h,"").
                    RemoveBindingFromXmlMap(cBinding, xmlMap, CaliContXmlHashKey.Empty);
                    RemoveBindingFromXmlMap(cBinding, xmlMap, new CaliContXmlHashKey(cBinding.Hardware, string.Empty));
                    RemoveBindingFromXmlMap(cBinding, xmlMap, new CaliContXmlHashKey(string.Empty, cBinding.Settings));
                    RemoveBindingFromXmlMap(cBinding, xmlMap, new CaliContXmlHashKey(cBinding.Hardware, cBinding.Settings));

                    // Drops the printer/paper entry once it holds no key, so later lookups treat
                    // the pair as unknown.
                    if (xmlMap.Values.Count == 0)
                    {
                        this._caliContainerHashMap.Remove(printerPaperTypeHash);
                    }
                }

                this._caliContBindingIDMap.Remove(cBinding.ID);
            }
        }

        /// <summary>
        /// Matches by binding ID rather than by reference, so a binding object read separately from
        /// the database still removes the instance stored in the list. A list that becomes empty is
        /// removed together with its key.
        /// </summary>
        private static void RemoveBindingFromXmlMap(
            CaliContainer.Binding binding,
            Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap,
            CaliContXmlHashKey caliHashKey)
        {
            List<CaliContainer.Binding> bindingsList = null;
            if (xmlMap.TryGetValue(caliHashKey, out bindingsList))
            {
                CaliContainer.Binding bindingToRemove = bindingsList.FirstOrDefault(s => s.ID == binding.ID);
                if (bindingToRemove != null)
                {
                    bindingsList.Remove(bindingToRemove);
                }

                if (bindingsList.Count == 0)
                {
                    xmlMap.Remove(caliHashKey);
                }
            }
        }

        /// <summary>
        /// Saves and indexes containers one by one and stops at the first failure, leaving earlier
        /// ones saved and indexed. Reloaded is raised once, and only if all succeed; an empty array
        /// returns success without raising it.
        /// </summary>
        public IQuarorioResult Set(CaliContainer[] caliCaliContainers)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            if (caliCaliContainers.Length == 0)
            {
                return result;
            }

            foreach (CaliContainer caliContainer in caliCaliContainers)
            {
                result = this.SetIntern(caliContainer);
                if (!result.Succeeded)
                {
                    return result;
                }
            }

            if (Reloaded != null)
            {
                Reloaded(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// Guid.Empty as printer type returns every container. A real printer type with an empty
        /// paper type returns an empty list. Otherwise the key selects among the keys each binding
        /// was filed under: ("","") matches all bindings of the pair, (h,"") all bindings with
        /// hardware h, and (h,s) only those with both.
        /// </summary>
        public List<CaliContainer> GetCaliContainers(Guid printerType, Guid paperType, string hardware, string settings)
        {
            List<CaliContainer> resultList = new List<CaliContainer>();

            if (this.GetReadAccess())
            {
                if (Guid.Empty == printerType)
                {
                    resultList = GetAllCaliContainers();
                }
                else if (paperType != Guid.Empty)
                {
                    PrinterPaperTypeHash printerPaperHash = new PrinterPaperTypeHash(printerType, paperType);
                    CaliContXmlHashKey xmlHashKey = new CaliContXmlHashKey(hardware, settings);

                    Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap = null;
                    if (this._caliContainerHashMap.TryGetValue(printerPaperHash, out xmlMap))
                    {
                        List<CaliContainer.Binding> bindingList = null;

                        if (xmlMap.TryGetValue(xmlHashKey, out bindingList))
                        {
                            foreach (CaliContainer.Binding cbinding in bindingList)
                            {
                                CaliContainer cc = cbinding.ParentCaliContainer;
                                // Several bindings of one container can share a key, so each
                                // parent is listed once.
                                if (!resultList.Contains(cc))
                                {
                                    resultList.Add(cc);
                                }
                            }
                        }
                    }
                }

                _rwLock.ReleaseReaderLock();
            }

            return resultList;
        }

        /// <summary>
        /// Throws for Guid.Empty. An unknown ID is traced as an error and returns null, and so does
        /// failing to obtain the reader lock.
        /// </summary>
        public CaliContainer Get(Guid id)
        {
            if (Guid.Empty == id)
            {
                throw new ArgumentException("Guid.Empty isn't allowed");
            }

            CaliContainer result = null;

            if (this.GetReadAccess())
            {
                if (!_caliContainerIDMap.TryGetValue(id, out result))
                {
                    this.Trace(TraceLevels.Error, "GetCaliContainers: no cali container for id: " + id.ToString());
                }

                _rwLock.ReleaseReaderLock();
            }

            return result;
        }

        /// <summary>
        /// Returns a new list ordered by container ID, or null when the reader lock is not
        /// obtained; the filters below all build on it.
        /// </summary>
        public List<CaliContainer> Get()
        {
            List<CaliContainer> resultList = null;
            if (this.GetReadAccess())
            {
                resultList = this.GetAllCaliContainers();
                _rwLock.ReleaseReaderLock();
            }

            return resultList;
        }

        /// <summary>
        /// Containers reached through the printer's bindings, each listed once; a null printer
        /// yields an empty list.
        /// </summary>
        public List<CaliContainer> Get(PrinterBase printer)
        {
            return GetCaliContainerBindings(printer)
                .Select(binding => binding.ParentCaliContainer)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// This and the next two methods filter the snapshot from Get() by ActivationStatus.
        /// </summary>
        public List<CaliContainer> GetActivatedCalisets()
        {
            return Get().Where(cali => cali.ActivationStatus == QUARORIO.CPTypes.ActivationStatus.Activated).ToList();
        }

        public List<CaliContainer> GetDeactivatedCalisets()
        {
            return Get().Where(cali => cali.ActivationStatus == QUARORIO.CPTypes.ActivationStatus.Deactivated).ToList();
        }

        public List<Guid> GetDeactivatedCaliContainerIDs()
        {
            return Get().Where(cali => cali.ActivationStatus == QUARORIO.CPTypes.ActivationStatus.Deactivated).Select(cali => cali.ID).ToList();
        }

        /// <summary>
        /// This function looks for a CaliContainer which contains the paper and printer type
        /// and which is not deactivated.
        /// If choosenCaliContainer can be found it is preferred over others when the latest is contained in GetCaliContainers(paperType, printerType).
        /// </summary>
        /// <param name="paperTypeID">Paper Type ID.</param>
        /// <param name="printerTypeID">Printer Type ID.</param>
        /// <param name="defaultCaliContainer">Preferred CaliContainer.</param>
        /// <returns>Returns a matching CaliContainer or null if nothing can be found. defaultCaliContainer is preferred.</returns>
        public CaliContainer.Binding GetDefaultCaliContainerBindingNotDeactivated(CaliContainer defaultCaliContainer, Guid printerTypeID, Guid paperTypeID)
        {
            // Scans in ascending ID order. Example: with matching containers A < B < C and default
            // C, the result comes from C; with no default, or a default that does not match, it
            // comes from A.
            List<CaliContainer> caliContainers = Get();
            CaliContainer firstMatching = null;
            CaliContainer choosenCaliContainer = null;

            foreach (CaliContainer container in caliContainers)
            {
                if (container.ActivationStatus != QUARORIO.CPTypes.ActivationStatus.Deactivated && container.ContainsPaperType(paperTypeID) && container.ContainsPrinterType(printerTypeID))
                {
                    if (defaultCaliContainer != null && container.ID == defaultCaliContainer.ID)
                    {
                        choosenCaliContainer = container;
                        break;
                    }

                    if (firstMatching == null)
                    {
                        firstMatching = container;
                    }
                }
            }

            if (choosenCaliContainer == null)
            {
                choosenCaliContainer = firstMatching;
            }

            if (choosenCaliContainer == null)
            {
                this.Trace(TraceLevels.Error, "GetDefaultCaliContainerBinding: choosenContainer not found");

                // no choosenCaliContainer
                return null;
            }

            // The container picks its own binding for the pair; a null result is traced but still
            // returned.
            CaliContainer.Binding result = choosenCaliContainer.GetDefaultBindingNG(printerTypeID, paperTypeID);
            this.TraceIf(result == null, TraceLevels.Error, "GetDefaultCaliContainerBinding: choosenContainer not found");
            return result;
        }

        /// <summary>
        /// Empty strings select the Empty key, under which every binding of the pair is filed, so
        /// this returns all of them.
        /// </summary>
        public CaliContainer.Binding[] GetCaliContainerBindings(Guid printerType, Guid paperType)
        {
            return this.GetCaliContainerBindings(printerType, paperType, string.Empty, string.Empty);
        }

        /// <summary>
        /// Passes the printer's configuration XML as hardware with no settings. The (hardware,"")
        /// key then matches bindings with that hardware whatever their settings, and an empty XML
        /// string falls back to all bindings of the pair.
        /// </summary>
        public CaliContainer.Binding[] GetCaliContainerBindings(PrinterBase printer)
        {
            if (printer != null)
            {
                string xml = QUARORIOXmlSerializableAttribute.GetXML(printer.CurrentInstanceConfigurationForCaliset);
                return GetCaliContainerBindings(printer.PrinterTypeID, printer.Media.PaperType, xml, string.Empty);
            }

            return new CaliContainer.Binding[0];
        }

        /// <summary>
        /// Same selection rules as GetCaliContainers, but returns the bindings in a new array; it
        /// never returns null.
        /// </summary>
        public CaliContainer.Binding[] GetCaliContainerBindings(Guid printerType, Guid paperType, string hardware, string settings)
        {
            CaliContainer.Binding[] result = null;

            if (this.GetReadAccess())
            {
                try
                {
                    if (Guid.Empty == printerType)
                    {
                        // Guid.Empty printer type returns every binding in the pool, ordered by
                        // binding ID.
                        result = new CaliContainer.Binding[_caliContBindingIDMap.Values.Count];
                        _caliContBindingIDMap.Values.CopyTo(result, 0);
                    }
                    else if (paperType != Guid.Empty)
                    {
                        PrinterPaperTypeHash printerPaperHash = new PrinterPaperTypeHash(printerType, paperType);
                        CaliContXmlHashKey xmlHashKey = new CaliContXmlHashKey(hardware, settings);

                        Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap = null;
                        if (this._caliContainerHashMap.TryGetValue(printerPaperHash, out xmlMap))
                        {
                            List<CaliContainer.Binding> bindingsList = null;
                            if (xmlMap.TryGetValue(xmlHashKey, out bindingsList))
                            {
                                result = bindingsList.ToArray();
                            }
                        }
                    }
                }
                finally
                {
                    _rwLock.ReleaseReaderLock();
                }
            }

            if (result == null)
            {
                return new CaliContainer.Binding[0];
            }

            return result;
        }


        /// <summary>
        /// All bindings ordered by ID. Unlike the filtered overload, this returns null when the
        /// reader lock is not obtained.
        /// </summary>
        public CaliContainer.Binding[] GetCaliContainerBindings()
        {
            CaliContainer.Binding[] result = null;

            if (this.GetReadAccess())
            {
                try
                {
                    result = new CaliContainer.Binding[_caliContBindingIDMap.Values.Count];
                    _caliContBindingIDMap.Values.CopyTo(result, 0);
                }
                finally
                {
                    _rwLock.ReleaseReaderLock();
                }
            }

            return result;
        }

        /// <summary>
        /// Guid.Empty returns null without locking. An unknown ID is traced at Debug level and also
        /// gives null, because TryGetValue leaves the out value null.
        /// </summary>
        public CaliContainer.Binding GetCaliContainerBinding(Guid caliContainerBindingID)
        {
            CaliContainer.Binding result = null;

            if (Guid.Empty == caliContainerBindingID)
            {
                return null;
            }

            if (this.GetReadAccess())
            {
                try
                {
                    CaliContainer.Binding caliBinding;
                    if (!_caliContBindingIDMap.TryGetValue(caliContainerBindingID, out caliBinding))
                    {
                        this.Trace(TraceLevels.Debug, "CaliContainer.Binding not found: " + caliContainerBindingID.ToString());
                    }

                    result = caliBinding;
                }
                finally
                {
                    _rwLock.ReleaseReaderLock();
                }
            }

            return result;
        }

        /// <summary>
        /// Filters all bindings of the pair, which the empty strings select through the Empty key.
        /// </summary>
        public CaliContainer.Binding[] GetCaliContainerMasterBindings(Guid printerType, Guid paperType)
        {
            return Array.FindAll(this.GetCaliContainerBindings(printerType, paperType, string.Empty, string.Empty), delegate(CaliContainer.Binding b) { return b.IsMaster; });
        }

        /// <summary>
        /// Reads _caliContDetailIDMap without taking the reader lock, as GetCaliContainerDetail
        /// does too.
        /// </summary>
        public bool CaliContainerDetailExist(Guid caliContainerDetailID)
        {
            bool result = false;

            if (_caliContDetailIDMap.ContainsKey(caliContainerDetailID))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the container that owns the detail, or null after a Debug trace.
        /// </summary>
        public CaliContainer GetCaliContainerDetail(Guid caliContainerDetailID)
        {
            CaliContainer result = null;

            if (!_caliContDetailIDMap.TryGetValue(caliContainerDetailID, out result))
            {
                this.Trace(TraceLevels.Debug, string.Format("GetCaliContainerDetail: given cali container detail ID is unknown! ({0})", caliContainerDetailID));
            }

            return result;
        }

        public bool CaliContainerExist(Guid caliContainerID)
        {
            bool result = false;
            if (this.GetReadAccess())
            {
                result = _caliContainerIDMap.ContainsKey(caliContainerID);

                _rwLock.ReleaseReaderLock();
            }

            return result;
        }

        /// <summary>
        /// Names of containers using the paper type, each name once. The null check covers a pool
        /// whose first load left the maps unset.
        /// </summary>
        public IList<string> InUsePaperType(Guid paperTypeID)
        {
            List<string> result = new List<string>();
            if (_caliContainerIDMap != null && _caliContainerIDMap.Values != null)
            {
                if (!this.GetReadAccess())
                {
                    return result;
                }
                foreach (CaliContainer c in _caliContainerIDMap.Values)
                {
                    if (c != null && c.ContainsPaperType(paperTypeID) && !result.Contains(c.Name))
                    {
                        result.Add(c.Name);
                    }
                }

                _rwLock.ReleaseReaderLock();
            }

            return result;
        }


        public List<CaliContainer> InUsePaperTypes(PaperTypeClass paper)
        {
            List<CaliContainer> result = new List<CaliContainer>();
            if (_caliContainerIDMap != null && _caliContainerIDMap.Values != null)
            {
                if (!this.GetReadAccess())
                {
                    return result;
                }
                foreach (CaliContainer c in _caliContainerIDMap.Values)
                {
                    if (c != null && c.ContainsPaperType(paper.ID) && !result.Contains(c))
                    {
                        result.Add(c);
                    }
                }

                _rwLock.ReleaseReaderLock();
            }

            return result;
        }

        /// <summary>
        /// This Method will check if a CaliSet file with identical content already exists
        /// </summary>
        /// <param name="caliContainer">Cali Container to check for dumplicates</param>
        /// <returns>True if it exists, false otherwise</returns>
        public bool HasDuplicate(CaliContainer caliContainer)
        {
            var allCaliContainers = Get(); //retrieve all current caliSet to compare them with the new one
            // Equality is whatever CaliContainerEqualityComparer defines; the scan returns at the
            // first match.
            var comparer = new CaliContainerEqualityComparer();
            foreach (var existingCaliContainer in allCaliContainers) //make comparisons between ALL cali contaiers (and not only between the default CaliContainer of each printer)
            {
                if (comparer.Equals(existingCaliContainer, caliContainer))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raised by full reloads and successful Set calls, always after the writer lock is
        /// released.
        /// </summary>
        public event EventHandler Reloaded;

        /// <summary>
        /// Verifies if the CaliContainer wich id equals <paramref name="id"/>
        /// is a QUARORIO CaliContainer (not customer one).
        /// </summary>
        /// <param name="id">The CaliContainer id.</param>
        /// <returns>Returns true if it's a QUARORIO CaliContainer.</returns>
        public bool IsQuarorio(Guid id)
        {
            // Goes through Get(id), so Guid.Empty throws ArgumentException.
            return this.Get(id).IsQUARORIOCaliContainer;
        }

        #region private functions

        /// <summary>
        /// Runs only from the internal constructor, before the pool is handed out, so it takes no
        /// lock.
        /// </summary>
        private IQuarorioResult FillPoolFromXmlString(string caliesXml)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            try
            {
                XmlDocument caliesDoc = new XmlDocument();
                // With a null resolver, no external DTDs or entities are fetched while loading.
                caliesDoc.XmlResolver = null;
                caliesDoc.LoadXml(caliesXml);
                XmlNode node = caliesDoc.DocumentElement.GetXmlNode("CaliContainer");

                // The maps are created only after parsing succeeded, so a parse error leaves them
                // null.
                _caliContainerIDMap = new SortedDictionary<Guid, CaliContainer>();
                _caliContainerHashMap = new Dictionary<PrinterPaperTypeHash, Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>>>();
                _caliContDetailIDMap = new Dictionary<Guid, CaliContainer>();
                _caliContBindingIDMap = new SortedDictionary<Guid, CaliContainer.Binding>();

                CaliContXmlHashKeyFactory xmlHashFactory = new CaliContXmlHashKeyFactory();

                // Walks consecutive siblings named CaliContainer and stops at the first sibling
                // with another name.
                for (; node != null && node.Name == "CaliContainer"; node = node.NextSibling)
                {
                    CaliContainer newCC = new CaliContainer();

                    // The node is cloned into a new CaliContainers wrapper because appending the
                    // original would move it out of the document and end the NextSibling walk.
                    XmlNode containersNode = caliesDoc.CreateNode(XmlNodeType.Element, "CaliContainers", string.Empty);
                    containersNode.AppendChild(node.Clone());
                    newCC.SetXml(containersNode);

                    // Indexed as AddCaliContainerToPools does, with one factory shared across all
                    // containers.
                    this._caliContainerIDMap.Add(newCC.ID, newCC);
                    this.MapPrinterPaperType(newCC, xmlHashFactory);
                    this.MapDetailIDs(newCC);
                    this.MapBindingIDs(newCC);
                }
            }
            catch (XmlException ex)
            {
                this.Trace(ex, "FillPoolFromXmlString");
                result = QuarorioResultFactory.GetErrorFromException(ex);
            }

            return result;
        }

        /// <summary>
        /// Called with the writer lock held. New maps are assigned before filling, so the next
        /// reader sees only the new content.
        /// </summary>
        private IQuarorioResult FillPoolFromArray(CaliContainer[] content)
        {
            IQuarorioResult result = QuarorioResultFactory.GetSuccess();

            try
            {
                _caliContainerIDMap = new SortedDictionary<Guid, CaliContainer>();
                _caliContainerHashMap = new Dictionary<PrinterPaperTypeHash, Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>>>();
                _caliContDetailIDMap = new Dictionary<Guid, CaliContainer>();
                _caliContBindingIDMap = new SortedDictionary<Guid, CaliContainer.Binding>();

                CaliContXmlHashKeyFactory xmlHashFactory = new CaliContXmlHashKeyFactory();

                // Only XmlException is caught. A duplicate ID throws ArgumentException, which
                // leaves the maps partly filled.
                foreach (CaliContainer container in content)
                {
                    AddCaliContainerToPools(container, xmlHashFactory);
                }
            }
            catch (XmlException ex)
            {
                this.Trace(ex, "FillPoolFromArray");
                result = QuarorioResultFactory.GetErrorFromException(ex);
            }

            return result;
        }

        /// <summary>
        /// Adds the binding to the list of every key in the set, creating lists as needed.
        /// Enumerating the set here is what makes the factory assign its IDs.
        /// </summary>
        private static void AddCaliContToXmlFilteredList(Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap, IEnumerable<CaliContXmlHashKey> xmlHashKeys, CaliContainer.Binding binding)
        {
            foreach (CaliContXmlHashKey hk in xmlHashKeys)
            {
                List<CaliContainer.Binding> list;
                if (!xmlMap.TryGetValue(hk, out list))
                {
                    list = new List<CaliContainer.Binding>();
                    xmlMap.Add(hk, list);
                }
                list.Add(binding);
            }
        }

        /// <summary>
        /// Caller must hold the lock; the copy stays usable after it is released.
        /// </summary>
        private List<CaliContainer> GetAllCaliContainers()
        {
            return new List<CaliContainer>(_caliContainerIDMap.Values);
        }

        /// <summary>
        /// Detail IDs, like binding IDs in MapBindingIDs, must be unique across the pool;
        /// Dictionary.Add throws on a repeat.
        /// </summary>
        private void MapDetailIDs(CaliContainer caliContainer)
        {
            foreach (CaliContainerDetail detail in caliContainer.Details)
            {
                _caliContDetailIDMap.Add(detail.ID, caliContainer);
            }
        }

        private void MapBindingIDs(CaliContainer caliContainer)
        {
            foreach (CaliContainer.Binding cb in caliContainer.Bindings)
            {
                _caliContBindingIDMap.Add(cb.ID, cb);
            }
        }

        /// <summary>
        /// Files each binding under its printer/paper pair and, inside that, under every key
        /// CreateSet returns. As a result, a lookup with fewer strings filled in matches more
        /// bindings.
        /// </summary>
        private void MapPrinterPaperType(CaliContainer caliContainer, CaliContXmlHashKeyFactory factory)
        {
            foreach (CaliContainer.Binding cb in caliContainer.Bindings)
            {
                PrinterPaperTypeHash p = new PrinterPaperTypeHash(cb.PrinterType, cb.PaperType);
                Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>> xmlMap = null;
                if (!_caliContainerHashMap.TryGetValue(p, out xmlMap))
                {
                    // A capacity of 4 covers the keys a single binding can add.
                    xmlMap = new Dictionary<CaliContXmlHashKey, List<CaliContainer.Binding>>(4);
                    _caliContainerHashMap.Add(p, xmlMap);
                }

                AddCaliContToXmlFilteredList(xmlMap, factory.CreateSet(cb.Hardware, cb.Settings), cb);
            }
        }

        /// <summary>
        /// Returns whether the writer lock is held after waiting up to _lockTimeOut; a caller that
        /// gets true must release it. GetReadAccess does the same for the reader lock.
        /// </summary>
        private bool GetWriteAccess()
        {
            _rwLock.AcquireWriterLock(_lockTimeOut);

            return _rwLock.IsWriterLockHeld;
        }

        private bool GetReadAccess()
        {
            _rwLock.AcquireReaderLock(_lockTimeOut);

            return _rwLock.IsReaderLockHeld;
        }


        /// <summary>
        /// Verifies if two printers share at least one CaliContainer
        /// through their Cali Bindings.
        /// </summary>
        /// <param name="printerOne">first printer</param>
        /// <param name="printerTwo">second printer</param>
        /// <returns>true or false</returns>
        public bool IsPrinterHaveCumulatedCaliSet(PrinterBase printerOne, PrinterBase printerTwo)
        {
            bool result = false;


            // Each side is the distinct container list reached through that printer's bindings;
            // the loop stops at the first container found in both.
            var printerOneCaliContainers = this.Get(printerOne);
            var printerTwoCaliContainers = this.Get(printerTwo);

            foreach (var container in printerOneCaliContainers)
            {
                if (printerTwoCaliContainers.Contains(container))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        #endregion
    }
}
