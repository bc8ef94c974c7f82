/*
 * Keeps a catalog of printer types that an initializer supplies, and answers queries about them:
 * license state, activation and support filters, names, class types and type settings. It also
 * builds objects for a type, such as printers, media configs, job and workflow settings, caliset
 * bindings and model capabilities. Each is built by pairing the type's class with an environment
 * drawn from the pool's shared dependencies. Reads of the catalog in this class take _contentLock,
 * while the media sync in InitDynamicPaperPrintModes runs outside that lock before each factory
 * method builds its object. License flags are loaded in the constructor and again on Refresh or
 * FreePrinterTypes, and printer search is handed to a search manager whose change event is passed
 * on.
 */
namespace QUARORIO.CP.Printer
{
    #region Usings

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;
    using global::BasicTools.Logging;
    using CPTools.Pools.Pools;
    using QUARORIO.CPTypes;
    using QUARORIO.CPTypes.Printer;
    using QUARORIO.CPTypes.ProductInfo;
    using QUARORIO.CPTypes.System;
    using QUARORIO.CPTypes.Types;
    using QUARORIO.Db;
    using QUARORIO.Printers;
    using QUARORIO.Printers.PrinterUtilities;
    using QUARORIO.Tools.Attributes;
    using QUARORIO.Tools.XML;
    using System.Diagnostics;

    #endregion Usings

    /// <summary>
    ///
    /// </summary>
    public class PrinterTypePool : IPrinterTypePool
    {
        #region IPrinterTypePool Implementation

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypePoolEnvironment"></param>
        /// <param name="printerTypePoolInitializer"></param>
        public PrinterTypePool(PrinterTypePoolEnvironment printerTypePoolEnvironment, PrinterTypePoolInitializerFrontend printerTypePoolInitializer)
        {
            _printerTypePoolEnvironment = printerTypePoolEnvironment;

            // The pool refuses to start without the two database objects, product info, the unit
            // pool and the initializer. PaperPool, PrinterPaperPool, CaliContainerPool and Interop
            // are not checked here and are only read later, when objects are built.
            if ((_printerTypePoolEnvironment == null) ||
                (_printerTypePoolEnvironment.DbCommon == null) ||
                (_printerTypePoolEnvironment.DbGUI == null) ||
                (_printerTypePoolEnvironment.ProductInfo == null) ||
                (_printerTypePoolEnvironment.UnitPool == null) ||
                (printerTypePoolInitializer == null))
            {
                Trace.TraceError(String.Format("{0}: {1}: {2}", GetType().ToString(), "PrinterTypePool", "PrinterTypePool: Invalid Environment! Unable to initialize printer type pool correctly."));
                // Failure is reported as a NullReferenceException after the trace, so no
                // half-built pool is returned to the caller.
                throw new NullReferenceException();
            }

            // Blocks until the initializer has finished filling the catalog. The content must be
            // in place before the license and non-development flags below are computed from it.
            printerTypePoolInitializer.Initializer.WaitForEndOfInit();
            _content = printerTypePoolInitializer.Initializer.Content;

            // License flags come first, then the non-development flags; both walk the same content
            // under the lock.
            LoadLicensedPrinterTypes();
            LoadNonDevPrinterTypes();

            // The search manager is created last, so until the constructor returns _searchManager
            // is null, which the search methods below answer with false.
            _searchManager = new PrinterSearcherManager(_printerTypePoolEnvironment);
            _searchManager.PrinterSearchListChanged += PrinterSearchCompleteEvent;
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public bool StartPrinterSearch()
        {
            // Returns false only when no search manager exists; otherwise the manager's own result
            // is passed through unchanged.
            if (_searchManager == null)
                return false;

            return _searchManager.StartSearch();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="iPrinterTypeID"></param>
        /// <returns></returns>
        public bool StartPrinterSearch(Guid iPrinterTypeID)
        {
            if (_searchManager == null)
                return false;

            // Same as the parameterless overload, but the search is limited to one printer type
            // ID.
            return _searchManager.StartSearch(iPrinterTypeID);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="oPrinterList"></param>
        /// <returns></returns>
        public bool GetPrinterSearchList(out ArrayList oPrinterList)
        {
            if (_searchManager == null)
            {
                // Without a search manager the out list is null and the result false, so callers
                // must check the return value before using the list.
                oPrinterList = null;
                return false;
            }

            return _searchManager.GetSearchList(out oPrinterList);
        }

        /// <summary>
        ///
        /// </summary>
        public void Refresh()
        {
            // Only re-queries license availability; the non-development flags set in the
            // constructor are left as they are.
            LoadLicensedPrinterTypes();
        }

        /// <summary>
        /// Found at least one printer type with at least one valid license
        /// </summary>
        public bool HasAvailablePrinterLicenses
        {
            get
            {
                // True as soon as any entry is licensed; an empty catalog yields false.
                lock (_contentLock)
                {
                    foreach (PrinterTypePoolEntry entry in _content)
                        if (entry.IsLicensed)
                            return true;
                }

                return false;
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public PrinterMediaConfig CreatePrinterMediaConfigFromType(Guid typeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                // The lookup runs under the lock, but the media sync and construction below run
                // outside it on the entry found. An unknown ID returns null before any sync.
                if (!_content.TryGetByPrinterTypeID(typeID, out entry))
                    return null;
            }

            // The type's dynamic media is synced before the config is built; the same step comes
            // first in every factory method of this class.
            InitDynamicPaperPrintModes(entry);

            return CreatePrinterMediaConfig(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public PrinterWorkflowSettings CreatePrinterWorkflowSettingsFromType(String typeName)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                // Lookup by type name; an unknown name gives null.
                if (!_content.TryGetByPrinterTypeName(typeName, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterWorkflowSettings(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public PrinterWorkflowSettings CreatePrinterWorkflowSettingsFromType(Guid typeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(typeID, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterWorkflowSettings(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public PrinterJobSettings CreatePrinterJobSettingsFromType(String typeName)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeName(typeName, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterJobSettings(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public PrinterJobSettings CreatePrinterJobSettingsFromType(Guid typeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(typeID, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterJobSettings(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public PrinterCalisetBinding CreatePrinterCalisetBindingFromType(Guid typeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(typeID, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterCalisetBinding(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public PrinterCalisetBinding CreatePrinterCalisetBindingFromType(String typeName)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeName(typeName, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            return CreatePrinterCalisetBinding(entry);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="checkLicenses"></param>
        /// <param name="printerId"></param>
        /// <param name="printerPool"></param>
        /// <returns></returns>
        public PrinterBase CreatePrinterFromType(String typeName, bool checkLicenses, Guid printerId, QUARORIO.CPTypes.System.IPrinterPool printerPool)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeName(typeName, out entry))
                    return null;
            }

            // With checkLicenses set, an unlicensed type yields null before any media sync or
            // construction takes place.
            if (checkLicenses && !entry.IsLicensed)
                return null;

            InitDynamicPaperPrintModes(entry);

            // Printer classes are created through their public parameterless constructor. A class
            // without one, or an object that is not a PrinterBase, yields null rather than an
            // exception.
            ConstructorInfo constructorInfo = entry.PrinterClassType.GetConstructor(Type.EmptyTypes);
            if (constructorInfo == null)
                return null;

            PrinterBase result = constructorInfo.Invoke(null) as PrinterBase;
            if (result == null)
                return null;

            // An empty printerId means the new printer keeps the ID it produced itself; any other
            // value overrides it.
            if (printerId == Guid.Empty)
                printerId = result.PrinterID;

            // The type settings are looked up again by the instance's own PrinterTypeID rather
            // than taken from the entry found by name. The environment is wired before PrinterID
            // is assigned below.
            PrinterFactoryUtil.SetPrinterEnvironment(
                PrinterFactoryUtil.CreatePrinterEnvironment(result.Parts,
                result,
                GetTypeSettingsForPrinter(result.PrinterTypeID),
                _printerTypePoolEnvironment.ProductInfo,
                InstallationPath,
                _printerTypePoolEnvironment.UnitPool,
                _printerTypePoolEnvironment.PaperPool,
                _printerTypePoolEnvironment.PrinterPaperPool,
                this,
                printerPool,
                _printerTypePoolEnvironment.CaliContainerPool,
                printerId,
                _printerTypePoolEnvironment.Interop), result);

            // Assigned after the environment is set, so the returned printer carries the chosen
            // ID; for an empty input this writes back the instance's own ID.
            result.PrinterID = printerId;
            return result;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public PrinterBase.PrinterModelCapabilities GetPrinterModelCapabilities(Guid printerTypeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(printerTypeID, out entry))
                    return null;
            }

            InitDynamicPaperPrintModes(entry);

            // Capabilities come from the class type alone, without creating a printer instance,
            // and are then wired with the entry's type settings. Unlike CreatePrinterFromType
            // there is no license check here.
            PrinterBase.PrinterModelCapabilities printerModelCapabilities = PrinterFactoryUtil.CreatePrinterModelPart(entry.PrinterClassType);
            PrinterFactoryUtil.SetPrinterModelEnvironment(
                PrinterFactoryUtil.CreatePrinterModelEnvironment(
                    printerModelCapabilities,
                    entry.TypeSettings,
                    _printerTypePoolEnvironment.ProductInfo,
                    InstallationPath,
                    _printerTypePoolEnvironment.UnitPool,
                    _printerTypePoolEnvironment.PaperPool,
                    _printerTypePoolEnvironment.PrinterPaperPool,
                    this,
                    _printerTypePoolEnvironment.CaliContainerPool,
                    _printerTypePoolEnvironment.Interop
                    ),
                printerModelCapabilities);

            return printerModelCapabilities;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeFilter"></param>
        /// <returns></returns>
        public SortedList<String, Guid> GetActivatedFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter)
        {
            // Results are keyed and sorted by type name; SortedList.Add throws ArgumentException
            // if two entries share a name.
            SortedList<String, Guid> res = new SortedList<String, Guid>();
            lock (_contentLock)
            {
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    bool addEntry = false;
                    // Entries without type settings are logged and skipped, since their activation
                    // status cannot be read.
                    if (entry.TypeSettings == null)
                    {
                        Logging.LogMessage(string.Format("Missing TypeSettings for printer {0}.", entry.PrinterTypeName));
                        continue;
                    }
                    // Every case here also requires Activated status. Filters without a case, such
                    // as DynamicMediaPrinterTypesOnly, leave addEntry false and give an empty
                    // list. FILTER_NO_LICENSES throws only once the loop reaches an entry with
                    // settings, so an empty catalog returns an empty list.
                    switch (printerTypeFilter)
                    {
                        case PrinterTypeFilter.ALL:
                            addEntry = entry.TypeSettings.ActivationStatus == ActivationStatus.Activated;
                            break;
                        case PrinterTypeFilter.FILTER_NON_DEVELOPMENT:
                            addEntry = entry.TreatAsNonDevelopment && entry.TypeSettings.ActivationStatus == ActivationStatus.Activated;
                            break;
                        case PrinterTypeFilter.LICENSED:
                            addEntry = entry.IsLicensed && entry.TypeSettings.ActivationStatus == ActivationStatus.Activated;
                            break;
                        case PrinterTypeFilter.FILTER_NO_LICENSES:
                            //No longer valid: the non dev lic cannot be filtered out
                            throw new NotImplementedException();
                    }

                    // The value stored is the ID read from the class's id attribute via
                    // QUARORIOIdAttribute, not entry.PrinterTypeID.
                    if (addEntry)
                        res.Add(entry.PrinterTypeName, QUARORIOIdAttribute.GetIdForType(entry.PrinterClassType));
                }
            }

            return res;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeFilter"></param>
        /// <returns></returns>
        public SortedList<String, Type> GetFilteredPrinterTypes(PrinterTypeFilter printerTypeFilter)
        {
            SortedList<String, Type> res = new SortedList<String, Type>();
            lock (_contentLock)
            {
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    bool addEntry = false;
                    // No activation status is checked here, so entries without settings are
                    // included. DynamicMediaPrinterTypesOnly builds a model part for each entry to
                    // read HasDynamicMedia, which costs one construction per type.
                    switch (printerTypeFilter)
                    {
                        case PrinterTypeFilter.ALL:
                            addEntry = true;
                            break;
                        case PrinterTypeFilter.FILTER_NON_DEVELOPMENT:
                            addEntry = entry.TreatAsNonDevelopment;
                            break;
                        case PrinterTypeFilter.LICENSED:
                            addEntry = entry.IsLicensed;
                            break;
                        case PrinterTypeFilter.DynamicMediaPrinterTypesOnly:
                            addEntry = PrinterFactoryUtil.CreatePrinterModelPart(entry.PrinterClassType).HasDynamicMedia;
                            break;
                        case PrinterTypeFilter.FILTER_NO_LICENSES:
                            //No longer valid: the non dev lic cannot be filtered out
                            throw new NotImplementedException();
                    }

                    if (addEntry)
                        res.Add(entry.PrinterTypeName, entry.PrinterClassType);
                }
            }

            return res;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeFilter"></param>
        /// <param name="filterOutOfSupport"></param>
        /// <returns></returns>
        public SortedList<String, Guid> GetFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter, bool filterOutOfSupport)
        {
            SortedList<String, Guid> res = new SortedList<String, Guid>();
            lock (_contentLock)
            {
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    bool addEntry = false;
                    // ALL, NoNetworkPrinter and the combined value InstalledPrinterInstance |
                    // PrinterModel admit every entry; the combined case matches only that exact
                    // bit pattern, not either flag alone. Any other value without a case adds
                    // nothing.
                    switch (printerTypeFilter)
                    {
                        case PrinterTypeFilter.ALL:
                        case PrinterTypeFilter.NoNetworkPrinter:
                        case PrinterTypeFilter.InstalledPrinterInstance | PrinterTypeFilter.PrinterModel:
                            addEntry = true;
                            break;
                        case PrinterTypeFilter.FILTER_NON_DEVELOPMENT:
                            addEntry = entry.TreatAsNonDevelopment;
                            break;
                        case PrinterTypeFilter.LICENSED:
                            addEntry = entry.IsLicensed;
                            break;
                        case PrinterTypeFilter.FILTER_NO_LICENSES:
                            //No longer valid: the non dev lic cannot be filtered out
                            throw new NotImplementedException();
                    }

                    // With filterOutOfSupport true, out-of-service entries are dropped whatever
                    // the filter chose; with false they stay. The non-short-circuit & gives the
                    // same result as && for these two bools.
                    if (entry.OutOfService & filterOutOfSupport)
                    {
                        continue;
                    }

                    if (addEntry)
                        res.Add(entry.PrinterTypeName, QUARORIOIdAttribute.GetIdForType(entry.PrinterClassType));
                }
            }

            return res;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeFilter"></param>
        /// <returns></returns>
        public SortedList<String, Guid> GetDeactivatedFilteredPrinterTypeIds(PrinterTypeFilter printerTypeFilter)
        {
            SortedList<String, Guid> res = new SortedList<String, Guid>();
            lock (_contentLock)
            {
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    bool addEntry = false;
                    // The same filter cases as the other ID lists, after which only entries whose
                    // settings say Deactivated are kept.
                    switch (printerTypeFilter)
                    {
                        case PrinterTypeFilter.ALL:
                            addEntry = true;
                            break;
                        case PrinterTypeFilter.FILTER_NON_DEVELOPMENT:
                            addEntry = entry.TreatAsNonDevelopment;
                            break;
                        case PrinterTypeFilter.LICENSED:
                            addEntry = entry.IsLicensed;
                            break;
                        case PrinterTypeFilter.FILTER_NO_LICENSES:
                            //No longer valid: the non dev lic cannot be filtered out
                            throw new NotImplementedException();
                    }

                    // Entries without settings are skipped, as for activated types.
                    if (addEntry && entry.TypeSettings != null && entry.TypeSettings.ActivationStatus == ActivationStatus.Deactivated)
                        res.Add(entry.PrinterTypeName, QUARORIOIdAttribute.GetIdForType(entry.PrinterClassType));
                }
            }

            return res;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public Type GetPrinterTypeIfLicenseAvailable(String typeName)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeName(typeName, out entry))
                    return null;
            }

            // Known but unlicensed types give null, the same as unknown names, so callers cannot
            // tell the two cases apart.
            return entry.IsLicensed ? entry.PrinterClassType : null;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public Type GetPrinterClassType(Guid printerTypeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(printerTypeID, out entry))
                    return null;
            }

            // No license or activation check is made here.
            return entry.PrinterClassType;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public String GetPrinterTypeName(Guid printerTypeID)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                // Unknown IDs give an empty string rather than null.
                if (!_content.TryGetByPrinterTypeID(printerTypeID, out entry))
                    return String.Empty;
            }

            return entry.PrinterTypeName;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public PrinterTypeSettings GetTypeSettingsForPrinter(Guid printerTypeID)
        {

            PrinterTypePoolEntry entry;

            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeID(printerTypeID, out entry))
                    return null;
            }

            // Null both for unknown IDs and for entries that have no settings.
            return entry.TypeSettings;
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public List<PrinterTypeSettings> GetTypeSettings()
        {
            List<PrinterTypeSettings> result;
            lock (_contentLock)
            {
                // The content is copied into a list under the lock and mapped to settings. The
                // list has one item per entry, and entries without settings contribute null items.
                result = new List<PrinterTypePoolEntry>(_content).ConvertAll(
                    delegate(PrinterTypePoolEntry e)
                    {
                        return e.TypeSettings;
                    }
                    );
            }
            return result;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeSettingsForUpdate"></param>
        /// <returns></returns>
        public bool UpdateTypeSettingsForPrinter(List<Guid> printerTypeSettingsForUpdate)
        {
            // Collects the current settings for each requested ID in order; an ID unknown to the
            // pool adds a null item.
            List<PrinterTypeSettings> settings = new List<PrinterTypeSettings>();
            if (printerTypeSettingsForUpdate != null)
                printerTypeSettingsForUpdate.ForEach(item => settings.Add(GetTypeSettingsForPrinter(item)));

            // The database write is skipped for a null or empty list, and the method then returns
            // true with nothing changed.
            if (printerTypeSettingsForUpdate != null && printerTypeSettingsForUpdate.Count > 0)
            {
                String err = String.Empty;
                // A failed write returns false before any status is refreshed, and the error text
                // is dropped.
                if (!_printerTypePoolEnvironment.DbGUI.UpdateOutputTypes(settings, out err))
                {
                    return false;
                }
            }

            // After a successful write, each settings object takes the activation status read back
            // from the database for its ID, so the in-memory status follows the stored one.
            foreach (PrinterTypeSettings setting in settings)
            {
                setting.ActivationStatus = GetNewPrinterTypeSettings(setting.ID).ActivationStatus;
            }
            return true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="paperType"></param>
        /// <returns></returns>
        public GUIControlingElement[] GetPrinterTypesFilteredByPaper(Guid paperType)
        {
            if (_printerTypePoolEnvironment == null)
                return null;

            GUIControlingElement[] result = null;

            ICollection<IPrintersForPaperEntry> printerEntries = null;
            // A failed database query or a null result gives null, not an empty array.
            if (!_printerTypePoolEnvironment.DbGUI.GetPrintersForPaper(paperType, out printerEntries) || (printerEntries == null))
            {
                return null;
            }

            try
            {
                lock (_contentLock)
                {
                    List<GUIControlingElement> guiElements = new List<GUIControlingElement>();
                    foreach (IPrintersForPaperEntry printerEntry in printerEntries)
                    {
                        Guid printerTypeID = printerEntry.PrinterType;
                        PrinterTypePoolEntry poolEntry;
                        if (_content.TryGetByPrinterTypeID(printerTypeID, out poolEntry))
                        {
                            // Only types the pool holds and marks TreatAsNonDevelopment are
                            // offered; IDs from the database that are not in the catalog are
                            // skipped.
                            if (poolEntry.TreatAsNonDevelopment)
                            {
                                GUIControlingElement guiEl = new GUIControlingElement();
                                guiEl.id = printerTypeID;
                                guiEl.name = printerEntry.PrinterName;
                                // The description field carries the in-use flag as text, "True" or
                                // "False", and extraParams carries the advanced paper XML.
                                guiEl.description = printerEntry.IsInUse.ToString();
                                guiEl.extraParams = printerEntry.AdvancedPaperXml;
                                guiEl.type = GUIControlingType.eNonUniformMedia;
                                guiElements.Add(guiEl);
                            }
                        }
                    }
                    result = guiElements.ToArray();
                }
            }
            catch (XmlException xmlEx)
            {
                // An XmlException while the elements are built discards the partial list and
                // returns null.
                Trace.TraceError(String.Format("{0}: {1}: {2}", GetType().ToString(), "GetPrinterTypesFilteredByPaper", xmlEx.Message));
                return null;
            }

            return result;
        }

        /// <summary>
        ///
        /// </summary>
        public void FreePrinterTypes()
        {
            IProductInfo productInfo = _printerTypePoolEnvironment.ProductInfo;

            lock (_contentLock)
            {
                // Gives back the printer cookie of each entry whose license is not
                // INVALID_LICENSE, then reloads the license flags so they reflect what is left.
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    Licenses license = entry.License;
                    if (license == Licenses.INVALID_LICENSE)
                        continue;

                    // Guid.Empty is passed as the second argument for every entry.
                    productInfo.FreePrinterCookie((uint)license, Guid.Empty);
                }
            }

            // Runs after the lock is released; LoadLicensedPrinterTypes takes the lock itself.
            LoadLicensedPrinterTypes();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public PrinterTypeSettings GetNewPrinterTypeSettings(Guid printerType)
        {
            PrinterTypeSettings settings = null;

            // The string filled by GetOutputTypes is the output-type XML loaded below. If the
            // query fails, null is returned without parsing.
            String err = "";
            if (!_printerTypePoolEnvironment.DbGUI.GetOutputTypes(out err))
            {
                return settings;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(err);
                XmlNode res = null;

                // The document may have a single OutputType root or a container root; for a
                // container, the walk starts at the node XmlTool.GetXmlNode returns for that name.
                if (doc.DocumentElement.Name == "OutputType")
                {
                    res = doc.DocumentElement;
                }
                else
                    res = XmlTool.GetXmlNode(doc.DocumentElement, "OutputType");

                // Siblings are walked only while they are OutputType nodes, so the scan stops at
                // the first sibling with another name. The first node whose ID equals printerType
                // is deserialized; with no match the result stays null.
                while ((res != null) && (res.Name == "OutputType"))
                {
                    Guid id = XmlConvert.ToGuid(XmlTool.ReadXmlNode(res, "ID"));
                    if (id == printerType)
                    {
                        settings = GenericXmlClassSerializer<PrinterTypeSettings>.LoadXmlFromString(res.OuterXml);
                        break;
                    }
                    res = res.NextSibling;
                }
            }
            catch (XmlException xmlEx)
            {
                Trace.TraceError(String.Format("{0}: {1}: {2}", GetType().ToString(), "GetNewPrinterTypeSettings", xmlEx.Message));
                // XML errors are traced and then rethrown, unlike GetPrinterTypesFilteredByPaper,
                // which returns null on them.
                throw xmlEx;
            }

            return settings;
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public bool SomeWhiteInkPrinterLicenseWithWhiteChainLicenseAvailable()
        {
            var productInfo = _printerTypePoolEnvironment.ProductInfo;
            // Checks only the product-wide white license; no printer type is consulted.
            return productInfo.IsLicenseAvailable((uint)Licenses.WHITE_PRODUCT_LIC);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public bool IsWhiteProductPartSupportedForPrinterType(Guid printerTypeID)
        {
            // An empty ID returns false without any lookup.
            if (printerTypeID == Guid.Empty)
            {
                return false;
            }

            // This call also runs the media sync for the type. The result is true only when white
            // is in the ink color domain and the license named by the capabilities is available.
            PrinterBase.PrinterModelCapabilities printerModelCapabilities = GetPrinterModelCapabilities(printerTypeID);
            if(printerModelCapabilities != null)
            {
                bool isPrinterLicenseAvailable = _printerTypePoolEnvironment.ProductInfo.IsLicenseAvailable((uint)printerModelCapabilities.License);
                if (printerModelCapabilities.InkColorDomain.IsWhiteInInkColorDomain() && isPrinterLicenseAvailable)
                {
                    return true;
                }
            }
           
            return false;
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public bool SomeLayerInkPrinterLicenseWithLayerChainLicenseAvailable()
        {
            var productInfo = _printerTypePoolEnvironment.ProductInfo;
            // Checks only the product-wide layer color license; no printer type is consulted.
            return productInfo.IsLicenseAvailable((uint)Licenses.LAYER_COLOR_LIC);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public bool IsLayerProductPartSupportedForPrinterType(Guid printerTypeID)
        {

            // An empty ID returns false without any lookup.
            if (printerTypeID == Guid.Empty)
            {
                return false;
            }
            PrinterBase.PrinterModelCapabilities printerModelCapabilities = GetPrinterModelCapabilities(printerTypeID);

            if (printerModelCapabilities != null)
            {
                bool isPrinterLicenseAvailable = _printerTypePoolEnvironment.ProductInfo.IsLicenseAvailable((uint)printerModelCapabilities.License);
                // True when the ink domain has at least one additional layer sub-domain and the
                // capabilities' license is available; zero sub-domains gives false.
                if (printerModelCapabilities.InkColorDomain.AdditionalLayerInkColorSubDomainCollection.Count > 0 && isPrinterLicenseAvailable)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeName"></param>
        public void ForcedInitDynamicPaperPrintModes(String printerTypeName)
        {
            PrinterTypePoolEntry entry;
            lock (_contentLock)
            {
                if (!_content.TryGetByPrinterTypeName(printerTypeName, out entry))
                    return;
            }

            // Passes true so the media save forces the advanced paper settings update.
            InitDynamicPaperPrintModes(entry, true);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="printerTypeID"></param>
        /// <returns></returns>
        public static String GetPrinterName(Guid printerTypeID)
        {
            // Scans each type in the assembly that holds the printer base class and returns the
            // label of the first type whose id attribute matches; no match gives an empty string.
            // The pool content is not used, so this works without an instance.
            Assembly assembly = (typeof(EpsonBase)).Assembly;
            if (assembly == null)
            {
                throw new NullReferenceException("Loading of Printers.dll Assembly failed!!!");
            }
            Type[] types = assembly.GetTypes();

            if ((types == null) || (types.Length == 0))
            {
                throw new NullReferenceException("Loading of Printers.dll Assembly failed!!!");
            }
            foreach (Type type in types)
            {
                Guid printerID = QUARORIOIdAttribute.GetIdForType(type);
                if (printerTypeID == printerID)
                {
                    return QUARORIOLabelAttribute.GetLabelForType(type);
                }
            }
            return String.Empty;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="cpSystem"></param>
        /// <returns></returns>
        public List<string> GetNativePapers(ICPSystem cpSystem)
        {
            return NativePaperUtilities.GetNativePapers(cpSystem);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrinterSearchCompleteEvent(object sender, PrinterSearchEventArgs e)
        {
            // Relays the search manager's event with the original sender and arguments; nothing
            // happens when no handler is attached.
            if (PrinterSearchListChanged != null)
                PrinterSearchListChanged(sender, e);
        }

        /// <summary>
        ///
        /// </summary>
        public event PrinterSearchListChangedEventHandler PrinterSearchListChanged;

        #endregion IPrinterTypePool Implementation

        #region Initialization

        /// <summary>
        ///
        /// </summary>
        private void LoadNonDevPrinterTypes()
        {
            IProductInfo productInfo = _printerTypePoolEnvironment.ProductInfo;
            lock (_contentLock)
            {
                // The non-development license is checked once per call. Each entry is set to
                // TreatAsNonDevelopment except entries holding that license while it is
                // unavailable, and those keep their prior value because the flag is never cleared
                // here. With the license unavailable, an entry holding it is skipped and an entry
                // with another license becomes true.
                bool nonDevLicIsAvailable = productInfo.IsLicenseAvailable((uint)Licenses.PRODUCT_CHAIN_NON_DEV_LIC);
                foreach (PrinterTypePoolEntry entry in _content)
                {
                    bool treatAsNonDevelopment = false;

                    if ((!nonDevLicIsAvailable) && (entry.License == Licenses.PRODUCT_CHAIN_NON_DEV_LIC))
                    {
                        treatAsNonDevelopment = true;
                    }

                    if (!treatAsNonDevelopment)
                    {
                        entry.TreatAsNonDevelopment = true;
                    }
                }
            }
        }

        private string InstallationPath
        {
            get
            {
                // Read from the database on first use and cached. While the read leaves it null,
                // it is read again on each access.
                if (_installationPath == null)
                {
                    _printerTypePoolEnvironment.DbCommon.ReadDbInfo("CPPathVariable", "*FileSystem*", out _installationPath);
                }

                return _installationPath;
            }
        }

        /// <summary>
        ///
        /// </summary>
        private void LoadLicensedPrinterTypes()
        {
            IProductInfo productInfo = _printerTypePoolEnvironment.ProductInfo;
            lock (_contentLock)
            {
                // The license array must be sorted for the binary search below, and the results
                // array is aligned with it by index. For lics [A, C, F] and results [true, false,
                // true], an entry holding C finds index 1 and becomes unlicensed.
                Licenses[] lics = _content.AllInvolvedLicensesSorted;
                bool[] results = null;
                // The queries run on a separate thread while this thread waits for it and holds
                // the lock, so no other catalog access proceeds until every license is answered.
                using (IsPrinterLiceseAvailableRequest req = new IsPrinterLiceseAvailableRequest(productInfo, lics))
                {
                    results = req.WaitForEndOfInit();
                }

                foreach (PrinterTypePoolEntry entry in _content)
                {
                    Licenses lic = entry.License;
                    int index = Array.BinarySearch<Licenses>(lics, lic);
                    // An entry whose license is not in the array keeps its previous IsLicensed
                    // value.
                    if (index >= 0)
                        entry.IsLicensed = results[index];
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private PrinterCalisetBinding CreatePrinterCalisetBinding(PrinterTypePoolEntry entry)
        {
            // Built with a null printer, since no instance exists here, and with the entry's type
            // settings. The job settings, workflow settings and media config factories below
            // follow the same pattern for their own object types.
            PrinterCalisetBinding calisetBinding = new PrinterCalisetBinding(entry.PrinterClassType);
            PrinterFactoryUtil.SetCalisetEnvironment(
                PrinterFactoryUtil.CreateCalisetEnvironment(
                    calisetBinding.Parts,
                    null,
                    entry.TypeSettings,
                    _printerTypePoolEnvironment.ProductInfo,
                    InstallationPath,
                    _printerTypePoolEnvironment.UnitPool,
                    _printerTypePoolEnvironment.PaperPool,
                    _printerTypePoolEnvironment.PrinterPaperPool,
                    this,
                    _printerTypePoolEnvironment.CaliContainerPool,
                    _printerTypePoolEnvironment.Interop),
                calisetBinding);

            return calisetBinding;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private PrinterJobSettings CreatePrinterJobSettings(PrinterTypePoolEntry entry)
        {
            PrinterJobSettings jobSettings = new PrinterJobSettings(entry.PrinterClassType);
            PrinterFactoryUtil.SetJobSettingsEnvironment(
                PrinterFactoryUtil.CreateJobSettingsEnvironment(
                    jobSettings.Parts,
                    null,
                    entry.TypeSettings,
                    _printerTypePoolEnvironment.ProductInfo,
                    InstallationPath,
                    _printerTypePoolEnvironment.UnitPool,
                    _printerTypePoolEnvironment.PaperPool,
                    _printerTypePoolEnvironment.PrinterPaperPool,
                    this,
                    _printerTypePoolEnvironment.CaliContainerPool,
                    _printerTypePoolEnvironment.Interop),
                jobSettings);

            return jobSettings;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private PrinterWorkflowSettings CreatePrinterWorkflowSettings(PrinterTypePoolEntry entry)
        {
            PrinterWorkflowSettings workflowSettings = new PrinterWorkflowSettings(entry.PrinterClassType);
            PrinterFactoryUtil.SetWorkflowSettingsEnvironment(
                PrinterFactoryUtil.CreateWorkflowSettingsEnvironment(
                    workflowSettings.Parts,
                    null,
                    entry.TypeSettings,
                    _printerTypePoolEnvironment.ProductInfo,
                    InstallationPath,
                    _printerTypePoolEnvironment.UnitPool,
                    _printerTypePoolEnvironment.PaperPool,
                    _printerTypePoolEnvironment.PrinterPaperPool,
                    this,
                    _printerTypePoolEnvironment.CaliContainerPool,
                    _printerTypePoolEnvironment.Interop),
                workflowSettings);

            return workflowSettings;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private PrinterMediaConfig CreatePrinterMediaConfig(PrinterTypePoolEntry entry)
        {
            PrinterMediaConfig mediaConfig = new PrinterMediaConfig(entry.PrinterClassType);
            PrinterFactoryUtil.SetMediaConfigEnvironment(
                PrinterFactoryUtil.CreateMediaConfigEnvironment(
                    mediaConfig.Parts,
                    null,
                    entry.TypeSettings,
                    _printerTypePoolEnvironment.ProductInfo,
                    InstallationPath,
                    _printerTypePoolEnvironment.UnitPool,
                    _printerTypePoolEnvironment.PaperPool,
                    _printerTypePoolEnvironment.PrinterPaperPool,
                    this,
                    _printerTypePoolEnvironment.CaliContainerPool,
                    _printerTypePoolEnvironment.Interop),
                mediaConfig);

            return mediaConfig;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        private void InitDynamicPaperPrintModes(PrinterTypePoolEntry entry)
        {
            // The usual path passes false, so the advanced paper settings are not forcibly
            // updated.
            InitDynamicPaperPrintModes(entry, false);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="forceAdvancedPaperSettingsUpdate"></param>
        private void InitDynamicPaperPrintModes(PrinterTypePoolEntry entry, bool forceAdvancedPaperSettingsUpdate)
        {
            //Hack for 9.7 - MCP pass-through and native shall work simultaneously
            if (entry.PrinterTypeID == new Guid("dcd701bc-10f3-4403-8ffb-f3ea3f0f3af5") //Epson SC-P7000 Native
             || entry.PrinterTypeID == new Guid("71a7d908-5f77-4c04-849f-b543d59e72a0")) //Epson SC-P7000 MCP
            {
                // For these two fixed type IDs, a forced media init of the type registered under
                // this name runs before the entry's own sync below.
                ForcedInitDynamicPaperPrintModes("Epson SC-P7000");
            }

            // BeginMediaSync may return null, in which case the sync is skipped; otherwise the
            // token is disposed by the using block.
            PrinterTypePoolEntry.IMediaSyncToken syncToken = entry.BeginMediaSync();
            if (syncToken != null)
            {
                using (syncToken)
                {
                    // Only entries marked TreatAsNonDevelopment save their model media to the
                    // database; other entries just mark the token succeeded.
                    if (entry.TreatAsNonDevelopment)
                    {
                        PrinterMediaConfig mediaConfig = CreatePrinterMediaConfig(entry);
                        if (mediaConfig == null)
                        {
                            Trace.TraceError(String.Format("{0}: {1}: {2}", GetType().ToString(), "InitDynamicPaperPrintModes", string.Format("Internal Error: InitDynamicPaperPrintModes - cannot create printer of type {0}.", entry.PrinterTypeName)));
                        }
                        else
                        {
                            mediaConfig.Media.SaveModelMediaToDb(forceAdvancedPaperSettingsUpdate);
                        }
                    }

                    // The token is marked succeeded even when the media config could not be
                    // created, so only the traced error records that case.
                    syncToken.SetSucceeded();
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        private class IsPrinterLiceseAvailableRequest : IDisposable
        {
            /// <summary>
            ///
            /// </summary>
            /// <param name="productInfo"></param>
            /// <param name="lics"></param>
            public IsPrinterLiceseAvailableRequest(IProductInfo productInfo, Licenses[] lics)
            {
                // The license queries start at construction on a dedicated MTA thread that copies
                // the caller's culture and UI culture. Results are read through WaitForEndOfInit.
                _productInfo = productInfo;
                _lics = lics;
                _initializationThread = new System.Threading.Thread(new System.Threading.ThreadStart(InitializationCode));
                _initializationThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                _initializationThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                _initializationThread.SetApartmentState(System.Threading.ApartmentState.MTA);
                _initializationThread.Name = "COM communication";
                _initializationThread.Start();
            }

            /// <summary>
            ///
            /// </summary>
            /// <returns></returns>
            public bool[] WaitForEndOfInit()
            {
                // Joins the worker and returns one result per license, in the order of the array
                // passed in.
                if (_initializationThread != null)
                {
                    _initializationThread.Join();
                }

                return _results;
            }

            #region IDisposable Members

            /// <summary>
            ///
            /// </summary>
            public void Dispose()
            {
                // Disposing stops the worker if it is still running and skips the finalizer. Once
                // KillThread has run the thread field is null, so a second Dispose does nothing.
                if (_initializationThread != null)
                {
                    KillThread();
                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            ///
            /// </summary>
            ~IsPrinterLiceseAvailableRequest()
            {
                KillThread();
            }

            /// <summary>
            ///
            /// </summary>
            private void KillThread()
            {
                // Waits up to 100 ms for a running worker before aborting it. The field is cleared
                // in every case, so later calls return at once.
                if (_initializationThread != null)
                {
                    if (_initializationThread.IsAlive)
                    {
                        if (!_initializationThread.Join(100))
                        {
                            _initializationThread.Abort();
                        }
                    }
                    _initializationThread = null;
                }
            }

            #endregion IDisposable Members

            /// <summary>
            ///
            /// </summary>
            private void InitializationCode()
            {
                // Makes one IsPrinterLicenseAvailable call per license, in array order; an empty
                // array gives an empty result.
                _results = new bool[_lics.Length];
                for (int i = 0; i < _lics.Length; ++i)
                {
                    _results[i] = _productInfo.IsPrinterLicenseAvailable((uint)_lics[i]);
                }
            }

            private IProductInfo _productInfo;
            private Licenses[] _lics;
            private bool[] _results;
            private System.Threading.Thread _initializationThread;
        }

        #endregion Initialization

        #region Members

        /// <summary>
        /// Guards _content and the per-entry flags written in this class.
        /// </summary>
        private readonly object _contentLock = new object();
        /// <summary>
        /// Assigned once in the constructor from the initializer's content.
        /// </summary>
        private PrinterTypePoolContent _content;
        private readonly PrinterTypePoolEnvironment _printerTypePoolEnvironment;
        /// <summary>
        /// Cache for InstallationPath; null until the first read.
        /// </summary>
        private string _installationPath;
        /// <summary>
        /// Null until the end of the constructor; the search methods check for that.
        /// </summary>
        private PrinterSearcherManager _searchManager;

        #endregion Members
    }
}
