/*
 * Keeps an in-memory pool of printer instances, keyed by printer ID, that mirrors the printer
 * records in the database and keeps the two in step. LoadPrinters rebuilds the pool from the
 * database XML. SetPrinterIntern adds or updates one printer and writes its XML back. The
 * updates-collector handlers react to database change notifications by refreshing status, dropping
 * deleted printers or rewriting label templates. Around this the pool reserves and frees license
 * cookies per printer, creates default printer calibrations from the activated calibration
 * containers, holds queue status changes in a pending-status map, and finds network printers by
 * matching TXT record values against alias files.
 */
namespace QUARORIO.CP.Printer
{
    using global::BasicTools;
    using global::BasicTools.Logging;
    using QUARORIO.BasicTools;
    using QUARORIO.BasicTypes;
    using QUARORIO.BasicTypes.States;
    using QUARORIO.BasicTypes.Types;
    using QUARORIO.CP.CaliContainers;
    using QUARORIO.CP.CPClasses;
    using QUARORIO.CP.Zeroconfig;
    using QUARORIO.CP.Zeroconfig.Interfaces;
    using QUARORIO.CPTypes;
    using QUARORIO.CPTypes.ColorProcessing;
    using QUARORIO.CPTypes.QuarorioResult;
    using QUARORIO.CPTypes.Interfaces.Labels;
    using QUARORIO.CPTypes.Interfaces.Printers;
    using QUARORIO.CPTypes.PaperSettings;
    using QUARORIO.CPTypes.Printer;
    using QUARORIO.CPTypes.ProductInfo;
    using QUARORIO.CPTypes.System;
    using QUARORIO.CPTypes.Types;
    using QUARORIO.Db;
    using QUARORIO.Localized.Resources.Properties;
    using QUARORIO.Printers.PrinterUtilities;
    using QUARORIO.ServiceTools.Remoting;
    using QUARORIO.Tools.XML;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    [global::BasicTools.Logging.Log("Printer")]
    public class PrinterPool : TraceBase<PrinterPool>, IPrinterPool
    {
        /// <summary>
        /// Returned unchanged by GetDefaultCaliFilePathName; nothing else in this class reads it.
        /// </summary>
        private const string DEFAULT_CALI_FILE_PATH_NAME = "DefaultPrinterCali";

        /// <summary>
        /// Name and key under which ProductInfo_LicenseUpdate writes a seconds-since-epoch stamp
        /// through DbCommon.WriteDbInfo each time a license update is signalled.
        /// </summary>
        private const string JOBTICKET_LICUPDATE_INFO_STR = "LicenseUpdate";
        private const string JOBTICKET_LICUPDATE_STR = "ForceLicenseUpdate";

        /// <summary>
        /// Alias file names, resolved under the suite's root bin path. The standard file is tried
        /// first, and the custom file only when the standard file yields no match for a discovered
        /// service.
        /// </summary>
        private const string XML_FILENAME = "PrinterTypeAliases.xml";
        private const string XML_CUSTOMFILENAME = "CustomPrinterTypeAliases.xml";

        /// <summary>
        /// Bit flags tested against UpdateItem.Action. An action of 4 has neither the insert nor
        /// the delete bit, so the printer calibration handler processes it. An action of 5 carries
        /// the insert bit and is skipped there. The label handler only needs bit 4 set, so 6
        /// qualifies there.
        /// </summary>
        private const uint UPDATE_ACTION_INSERT = 1u;
        private const uint UPDATE_ACTION_DELETE = 2u;
        private const uint UPDATE_ACTION_UPDATE_PARAMETERS = 4u;

        /// <summary>
        /// Validated once in the constructor, so most members use it without checking it again.
        /// </summary>
        private PrinterPoolEnvironment _printerPoolEnvironment;
        private readonly ILabelsTool _labelsTool;

        #region Printers

        /// <summary>
        /// Printer type IDs compared in GetNetworkDiscoveredPrinters. When a discovered printer
        /// resolves to one of the three types without the LLK suffix, a second entry with the
        /// paired LLK type is listed for the same address.
        /// </summary>
        private Guid EpsonSCP7000 = Guid.Parse("609daece-8c77-4a68-a1d7-6ebd4e42daf2");
        private Guid EpsonSCP7000LLK = Guid.Parse("46270ff7-7957-4e85-967e-d2a1c94c065d");
        private Guid EpsonSCP9000 = Guid.Parse("52a94215-dff0-4c9a-b4d1-8be0db3523b1");
        private Guid EpsonSCP9000LLK = Guid.Parse("47580211-56da-49b7-9f8c-7257c7e96c6b");
        private Guid EpsonSCP5000 = Guid.Parse("048B27A0-8D79-4CC2-9981-34E5AE5E9A33");
        private Guid EpsonSCP5000LLK = Guid.Parse("EDE933C1-E5A9-4514-AC23-A1E7106361C6");

        #endregion Printers

        #region Members

        /// <summary>
        /// The pool itself, keyed by printer ID. LoadPrinters clears and refills it,
        /// SetPrinterIntern adds to it and the delete update removes from it.
        /// </summary>
        private Dictionary<Guid, PrinterBase> _printers = new Dictionary<Guid, PrinterBase>();
        /// <summary>
        /// Job count per printer ID. A count of zero is represented by having no entry, which
        /// GetPrinterJobCount reports as 0.
        /// </summary>
        private Dictionary<Guid, int> _JobCounts = new Dictionary<Guid, int>();
        /// <summary>
        /// Queue status to be written later, per printer ID. SetPrinterStatus stores the database
        /// status when asking for Ready, or stores the requested status when the database already
        /// says Ready. OnPrinterErrorSetCleared writes and removes the entry when a status-type
        /// error is cleared.
        /// </summary>
        private Dictionary<Guid, QueueStatus> _nextPrinterStatus = new Dictionary<Guid, QueueStatus>();

        /// <summary>
        /// Set once from the constructor argument. It gates freeing and reserving license cookies
        /// in LoadPrinters and on printer deletion, and whether ProductInfo_LicenseUpdate re-checks
        /// printer licenses.
        /// </summary>
        private bool _checkLics = true;

        //printer network discovery
        private readonly BonjourPrinters _bonjourPrinters = new BonjourPrinters();

        #endregion Members

        #region Events

        /// <summary>
        /// Raised through OnPrinterErrorStateChanged, which logs any exception thrown by a
        /// subscriber instead of passing it on.
        /// </summary>
        public event EventHandler<PrinterErrorMessageEventArgs> PrinterErrorStateChanged;
        /// <summary>
        /// Raised after LoadPrinters, when SetPrinterIntern adds a printer, when a printer's own
        /// network quality changes, and once per update batch that removed at least one printer.
        /// </summary>
        public event EventHandler<EventArgs> NetworkQualityChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// The order matters. Printers must be loaded before CleanQueueErrorsForStart, which only
        /// touches pooled printers, and before the update listeners are attached.
        /// InitPrinterConnections is not called here, so the paper-change subscription and the
        /// default calibrations wait until the caller invokes it.
        /// </summary>
        public PrinterPool(PrinterPoolEnvironment printerPoolEnvironment, bool checkLics, ILabelsTool labelsTool, bool startBonjour)
        {
            _labelsTool = labelsTool;

            _checkLics = checkLics;
            _printerPoolEnvironment = printerPoolEnvironment;
            // A null or invalid environment is logged and rejected with a NullReferenceException
            // before any printer is loaded or any listener attached.
            if (_printerPoolEnvironment == null || !_printerPoolEnvironment.IsValid())
            {
                Trace(TraceLevels.Error, "PrinterPool: Invalid Environment! Unable to initialize printer pool correctly.");
                throw new NullReferenceException();
            }
            LoadPrinters();
            // Clearing errors at start and the license-update subscription both depend on
            // checkLics. A pool built with false keeps the loaded error states and ignores license
            // updates.
            if (checkLics)
            {
                CleanQueueErrorsForStart();
            }
            ListenPrinterStatus();
            ListenLabelTemplates();

            if (checkLics)
            {
                _printerPoolEnvironment.ProductInfo.LicenseUpdate += ProductInfo_LicenseUpdate;
            }
            // Discovery only runs when asked. GetNetworkDiscoveredPrinters reads whatever the
            // listener has collected, and StopNetworkDiscoveryService stops it.
            if (startBonjour)
            {
                _bonjourPrinters.StartListening();
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// True as soon as any pooled printer reports a network quality other than NoProblems. An
        /// empty pool gives false, and any exception while scanning is logged and also gives false.
        /// </summary>
        public bool HasPrintersWithLowNetworkQuality
        {
            get
            {
                try
                {
                    bool result = false;
                    lock (_printers)
                    {
                        foreach (var p in _printers.Values)
                        {
                            if (p.NetworkQualityState != NetworkQuality.NoProblems)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }

                return false;
            }
        }

        #endregion Properties

        #region Public Methodes

        public void Refresh()
        {
            // Rebuilds the whole pool from the database, so pooled instances are replaced by new
            // objects and references held elsewhere no longer point into the pool.
            LoadPrinters();
        }

        public int GetPrinterJobCount(Guid iPrinterId)
        {
            // Guid.Empty and unknown IDs both give 0.
            int ret = 0;
            if (iPrinterId != Guid.Empty)
            {
                if (_JobCounts.ContainsKey(iPrinterId))
                {
                    ret = _JobCounts[iPrinterId];
                }
            }
            return ret;
        }

        public void SetPrinterJobCount(Guid iPrinterId, int iJobCount)
        {
            if (iPrinterId != Guid.Empty)
            {
                // A zero count deletes the entry instead of storing 0, which keeps the dictionary
                // limited to printers with jobs. Any non-zero value, negative included, is stored
                // as given. Empty IDs are ignored.
                if (iJobCount == 0)
                {
                    if (_JobCounts.ContainsKey(iPrinterId))
                    {
                        _JobCounts.Remove(iPrinterId);
                    }
                }
                else
                {
                    if (_JobCounts.ContainsKey(iPrinterId))
                    {
                        _JobCounts[iPrinterId] = iJobCount;
                    }
                    else
                    {
                        _JobCounts.Add(iPrinterId, iJobCount);
                    }
                }
            }
        }

        public void InitPrinterConnections()
        {
            // Subscribes to paper changes so that printers of the changed type and paper get their
            // XML rewritten. Each pooled printer is then marked in progress and gets default
            // calibrations for its activated calibration containers.
            _printerPoolEnvironment.PrinterPaperPool.PrinterTypePaperChanged += PrinterPaperPoolPrinterTypePaperChanged;
            PrinterBase[] prntrs = GetAllPrinters();
            Trace(TraceLevels.Debug, "InitPrinterConnections: printer count: " + prntrs.Length);
            for (int i = 0; i < prntrs.GetLength(0); i++)
            {
                prntrs[i].InitStatus = PrinterInitStatus.InProgress;
                CreateDefaultPrinterCali(prntrs[i]);
            }
        }

        public bool HasInstalledPrinters
        {
            get
            {
                // Any printer whose type is not the imposition proofer type counts. A pool that
                // holds only imposition proofers reports false.
                var hasInstalled = false;
                lock (_printers)
                {
                    foreach (var p in _printers.Values)
                    {
                        if (p.PrinterTypeID != QUARORIO.CPTypes.Interfaces.ImpositionProofer.ImpositionProoferConstants.ImpositionProoferTypeId)
                        {
                            hasInstalled = true;
                        }
                    }
                }
                return hasInstalled;
            }
        }

        public LengthUnit GetDefaultLenghtUnit()
        {
            return _printerPoolEnvironment.SystemDefaults.DefaultUnit;
        }

        public PrinterBase[] GetAllPrinters()
        {
            // Guid.Empty acts as a wildcard in the filter below, so this returns every pooled
            // printer.
            return GetAllPrinters(new[] { Guid.Empty });
        }

        public PrinterBase[] GetAllPrinters(IEnumerable<Guid> printerTypeIDs)
        {
            // A null filter gives null rather than an empty array, which
            // CreateDefaultPrinterCali(CaliContainer) checks for.
            if (printerTypeIDs == null)
            {
                return null;
            }
            var retVal = new List<PrinterBase>();
            lock (_printers)
            {
                foreach (var it in _printers.Values)
                {
                    // The break after the first matching type ID adds each printer at most once.
                    // With filter {T1, T2}, a printer of type T2 is added once. A filter
                    // containing Guid.Empty returns all printers, whatever its other entries.
                    foreach (Guid type in printerTypeIDs)
                    {
                        if (type == Guid.Empty || it.PrinterTypeID == type)
                        {
                            retVal.Add(it);
                            break;
                        }
                    }
                }
            }
            return retVal.ToArray();
        }

        public PrinterBase[] GetPrintersForPaperType(Guid paperType)
        {
            List<PrinterBase> retVal = new List<PrinterBase>();
            lock (_printers)
            {
                foreach (PrinterBase it in _printers.Values)
                {
                    // Compares against the paper type ID of the printer's current media, not its
                    // paper ID.
                    if (it.Media.PaperType == paperType)
                    {
                        retVal.Add(it);
                    }
                }
            }
            return retVal.ToArray();
        }

        public string[] GetNamesFromAllPrinter()
        {
            List<string> retVal = new List<string>();
            lock (_printers)
            {
                foreach (PrinterBase it in _printers.Values)
                {
                    retVal.Add(it.PrinterName);
                }
            }
            return retVal.ToArray();
        }

        public IPrinterPaper GetPrinterPaper(Guid printerPaperId)
        {
            // The printer paper ID is a composite that GuidTools.CreateGuid builds from a printer
            // ID and an advanced paper setting ID. Each pooled printer is paired with every
            // setting until one pair reproduces the requested ID. The first match is resolved
            // through the paper pool and ends both loops; no match gives null.
            IPrinterPaper retVal = null;
            var printers = GetAllPrinters();
            var advancedSets = _printerPoolEnvironment.PrinterPaperPool.GetAllAdvancedPaperSettings();

            foreach (var printerBase in printers)
            {
                foreach (PrinterTypePaper advancedSet in advancedSets.Where(x => GuidTools.CreateGuid(printerBase.PrinterID, x.ID) == printerPaperId))
                {
                    retVal = _printerPoolEnvironment.PrinterPaperPool.GetPrinterInstancePaper(advancedSet.PaperType, advancedSet.PrinterType, printerBase.PrinterID);
                    break;
                }
                if (retVal != null) break;
            }

            return retVal;
        }

        public IQuarorioResult UpdatePrinterPool(PrinterBase printer)
        {
            // Writes with doInsert true, which also re-creates default printer calibrations after
            // the database write. UpdatePrinterPoolOnly passes false and skips that step. Failures
            // are traced here and returned to the caller.
            IQuarorioResult ret = SetPrinterIntern(printer, true);
            TraceIf(!ret.Succeeded, ret);
            return ret;
        }

        public IQuarorioResult UpdatePrinterPoolOnly(PrinterBase printer)
        {
            IQuarorioResult ret = SetPrinterIntern(printer, false);
            TraceIf(!ret.Succeeded, ret);
            return ret;
        }

        public PrinterBase GetPrinter(Guid printerID)
        {
            lock (_printers)
            {
                PrinterBase prn = null;
                if (!_printers.TryGetValue(printerID, out prn))
                {
                    return null;
                }
                return prn;
            }
        }

        public PrinterBase GetPrinter(string printerName)
        {
            lock (_printers)
            {
                PrinterBase prnRet = null;
                // Matching ignores case under the current culture. If several printers share a
                // name, the one enumerated last is returned, and no match gives null.
                foreach (PrinterBase prn in _printers.Values)
                {
                    if (printerName.Equals(prn.PrinterName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        prnRet = prn;
                    }
                }
                return prnRet;
            }
        }

        public string GetPrinterName(Guid printerID)
        {
            PrinterBase prn;
            lock (_printers)
            {
                if (!_printers.TryGetValue(printerID, out prn))
                {
                    // An unknown ID yields String.Empty; GetPrinterTypeID likewise yields
                    // Guid.Empty.
                    return String.Empty;
                }
            }
            return prn.PrinterName;
        }

        public Guid GetPrinterTypeID(Guid printerID)
        {
            PrinterBase prn;
            lock (_printers)
            {
                if (!_printers.TryGetValue(printerID, out prn))
                {
                    return Guid.Empty;
                }
            }
            return prn.PrinterTypeID;
        }

        public PrinterBase CreateNewPrinter(Guid printerTypeID, bool checkLicenses)
        {
            // Passing Guid.Empty as the printer ID leaves it to the printer type pool how the new
            // instance's ID is set.
            return CreatePrinter(Guid.Empty, printerTypeID, checkLicenses);
        }

        public PrinterBase CreateNewPrinter(string printerTypeName, bool checkLicenses)
        {
            return CreatePrinter(Guid.Empty, printerTypeName, checkLicenses);
        }

        public PrinterBase CreatePrinter(Guid printerId, string typeName, bool checkLicenses)
        {
            // Returns null when the type pool yields no printer for this type name.
            PrinterBase prnObj = _printerPoolEnvironment.PrinterTypePool.CreatePrinterFromType(typeName, checkLicenses, printerId, this);
            if (prnObj == null)
            {
                return null;
            }
            // Every printer built here reports paper size changes, so the calculated medium width
            // can be stored in the database.
            prnObj.PrinterPaperSizeChanged += prnObj_PrinterPaperSizeChanged;

            string configName = string.Empty;
            // Label and strip XML are filled from the HotfolderDefault defaults only where the new
            // instance has none. The outer XML of the matched element is stored, so the stored
            // value keeps the element's own tag. configName receives the name chosen by
            // GetDefaultsFromFile and is not used further.
            string hotfolderXml = _printerPoolEnvironment.SystemDefaults.GetDefaultsFromFile("HotfolderDefault", ref configName);
            if (!string.IsNullOrEmpty(hotfolderXml))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(hotfolderXml);
                XmlElement root = document.DocumentElement;
                string xmlLabel;

                if (string.IsNullOrEmpty(prnObj.LabelXml))
                {
                    var labelXmlNode = root.GetXmlNode("WorkflowDef|DefaultAdditionalJobElements|Label");
                    if (labelXmlNode != null)
                    {
                        xmlLabel = labelXmlNode.OuterXml;
                        prnObj.LabelXml = xmlLabel;
                    }
                }

                if (string.IsNullOrEmpty(prnObj.StripXml))
                {
                    var stripXmlNode = root.GetXmlNode("WorkflowDef|DefaultAdditionalJobElements|DefaultJobStripList");
                    if (stripXmlNode != null)
                    {
                        var ret = stripXmlNode.OuterXml;
                        prnObj.StripXml = ret;
                    }
                }
            }

            return prnObj;
        }

        public PrinterBase CreatePrinter(Guid printerID, Guid typeID, bool checkLicenses)
        {
            // An unknown type ID gives no name and therefore null, without asking the type pool to
            // create anything.
            string typeName = _printerPoolEnvironment.PrinterTypePool.GetPrinterTypeName(typeID);
            if (String.IsNullOrEmpty(typeName))
            {
                return null;
            }

            return CreatePrinter(printerID, typeName, checkLicenses);
        }

        public PrinterBase ClonePrinter(Guid printerID)
        {
            PrinterBase prn = null;
            lock (_printers)
            {
                if (!_printers.TryGetValue(printerID, out prn))
                {
                    return null;
                }
            }
            return ClonePrinter(prn);
        }

        public PrinterBase ClonePrinter(PrinterBase prnSource)
        {
            if (prnSource == null)
            {
                return null;
            }

            // The clone starts as a fresh instance of the same type, created without a license
            // check, and then takes over the source's XML and CopyData. Any failing step,
            // including empty source XML, returns null instead of a half-filled printer.
            PrinterBase prnNew = CreatePrinter(Guid.Empty, prnSource.PrinterTypeID, false);
            if (prnNew == null)
            {
                return null;
            }
            string strXml = prnSource.GetXML();
            if (String.IsNullOrEmpty(strXml))
            {
                return null;
            }
            if (!prnNew.SetXML(strXml))
            {
                return null;
            }
            prnNew.CopyData(prnSource);
            return prnNew;
        }

        public bool IsPrinterTypeInUse(Guid printerTypeID)
        {
            lock (_printers)
            {
                foreach (PrinterBase prn in _printers.Values)
                {
                    if (prn.PrinterTypeID == printerTypeID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool GetPaperSizes(
            Guid printerID,
            ref PaperSizeSettings actualPaperSizeSettings,
            ref PrinterTypeSettings printerTypeSettings,
            ref bool printHorBorderless,
            ref bool printVerBorderless)
        {
            // On a false result the ref arguments are left exactly as the caller passed them. They
            // are only assigned after both the printer and its type settings are found.
            PrinterBase prn = GetPrinter(printerID);
            if (prn == null)
            {
                return false;
            }

            PrinterTypeSettings typeSettings = _printerPoolEnvironment.PrinterTypePool.GetTypeSettingsForPrinter(prn.PrinterTypeID);
            if (typeSettings == null)
            {
                return false;
            }

            printerTypeSettings = typeSettings;
            actualPaperSizeSettings = _printerPoolEnvironment.PaperPool.GetPaperSizeSettings(prn.Media.PaperSize);
            printHorBorderless = prn.CurrentJobSettings.HorizontalBorderless;
            printVerBorderless = prn.CurrentJobSettings.VerticalBorderless;

            return true;
        }

        public bool SetPrinterAction(Guid printerID, PrinterActionType action, string actionXml)
        {
            //According to the data commander currently the work queue id should not be used when calling the storeprocedure.
            //Regarding to this Guid.NewGuid() generates an unused and unmeaning id.
            Guid tmp = Guid.NewGuid();
            return _printerPoolEnvironment.DbGUI.Entities.PrinterAction.Set(printerID, tmp, action, actionXml);
        }

        public bool SetPrinterStatus(Guid printerID, int status, string msg)
        {
            // prn may be null. properties is read fresh from the database and decides which branch
            // runs.
            PrinterBase prn = GetPrinter(printerID);
            QUARORIO.CPTypes.Types.PrinterProperties properties = _printerPoolEnvironment.DbGUI.GetPrinterStatus(printerID);
            if (properties == null)
            {
                return false;
            }

            // A printer already marked Deleted in the database is left alone and the call still
            // counts as success, so a second removal request does nothing.
            if (properties.status == QueueStatus.Deleted)
            {
                return true;
            }

            // Suppose the database says Error and Ready is requested. Error is remembered as the
            // pending status, then Ready is written with the printer's current error text. When a
            // status-type error clears later, OnPrinterErrorSetCleared writes Error back.
            if (status == (int)QueueStatus.Ready)
            {
                if (properties.status != QueueStatus.Ready)
                {
                    lock (_nextPrinterStatus)
                    {
                        if (_nextPrinterStatus.ContainsKey(printerID))
                        {
                            _nextPrinterStatus[printerID] = properties.status;
                        }
                        else
                        {
                            _nextPrinterStatus.Add(printerID, properties.status);
                        }
                    }
                }
                // prn comes from the pool and may be missing. Then no printer error messages are
                // written here, and the Deleted branch writes only msg.
                return _printerPoolEnvironment.DbCommon.SetOutputStatus(printerID, status, prn != null ? prn.PrinterErrorMessagesString : String.Empty);
            }

            if (status == (int)QueueStatus.Deleted)
            {
                string newMsg = prn != null ? string.Format(Resources.LineSplitSentenceFormat, prn.PrinterErrorMessagesString, msg) : msg;
                return _printerPoolEnvironment.DbCommon.SetOutputStatus(printerID, status, newMsg);
            }

            // For any other requested status, a database status other than Ready gets the new
            // status written at once with msg. If the database says Ready, nothing is written now
            // and the status waits in _nextPrinterStatus until a status-type error is cleared.
            if (properties.status != QueueStatus.Ready)
            {
                return _printerPoolEnvironment.DbCommon.SetOutputStatus(printerID, status, msg);
            }
            _nextPrinterStatus[printerID] = (QueueStatus)status;
            return true;
        }

        public bool RemovePrinter(Guid prnID)
        {
            // Only sets the database status. The pool entry itself is removed by
            // UpdatesCollect_UpdatesPrinterEvent when a delete update for this printer arrives.
            return SetPrinterStatus(prnID, (int)QueueStatus.Deleted, Resources.Main_Printer_DeleteInProgress);
        }

        public KeyValuePair<string, Guid>[] GetAllActivatedPrinterTypes(PrinterTypeFilter printerTypeFilter)
        {
            // Both returned arrays follow the name order of the sorted list. An empty pool or an
            // unknown filter gives null, not an empty array.
            var sortedPrinterTypes = FilterPrinterTypes(printerTypeFilter);
            return sortedPrinterTypes == null || sortedPrinterTypes.Count == 0 ? null : sortedPrinterTypes.ToArray();
        }

        public List<Guid> GetAllPapersInInstalledPrinters()
        {
            List<Guid> papers = new List<Guid>();

            // Duplicates are kept, so two printers on the same paper add its ID twice.
            foreach (PrinterBase p in _printers.Values)
            {
                papers.Add(p.Media.PaperID);
            }

            return papers;
        }

        public List<PrinterBase> GetAllInstalledPrinters()
        {
            List<PrinterBase> retPrinters = new List<PrinterBase>();

            lock (_printers)
            {
                foreach (PrinterBase p in _printers.Values)
                {
                    // The Contains test keeps one entry per printer instance. The list is a copy,
                    // so callers may change it without affecting the pool.
                    if (!retPrinters.Contains(p))
                    {
                        retPrinters.Add(p);
                    }
                }
            }

            return retPrinters;
        }

        public Guid[] GetAllActivatedPrinterTypeIDs(PrinterTypeFilter printerTypeFilter)
        {
            var sortedPrinterTypes = FilterPrinterTypes(printerTypeFilter);
            if (sortedPrinterTypes == null || sortedPrinterTypes.Count == 0)
            {
                return null;
            }

            Guid[] printerIDs = new Guid[sortedPrinterTypes.Count];
            sortedPrinterTypes.Values.CopyTo(printerIDs, 0);

            return printerIDs;
        }

        public string[] GetAllActivatedPrinterTypeNames(PrinterTypeFilter printerTypeFilter)
        {
            var sortedPrinterTypes = FilterPrinterTypes(printerTypeFilter);
            if (sortedPrinterTypes == null || sortedPrinterTypes.Count == 0)
            {
                return null;
            }

            string[] printerIDs = new string[sortedPrinterTypes.Count];
            sortedPrinterTypes.Keys.CopyTo(printerIDs, 0);

            return printerIDs;
        }

        public string GetDefaultCaliFilePathName()
        {
            return DEFAULT_CALI_FILE_PATH_NAME;
        }

        /// <summary>
        /// Creates or refreshes one printer calibration for one calibration container. With
        /// updatePrinterCali false it only creates one when none exists yet; with true it also
        /// overwrites the existing one, keeping its ID.
        /// </summary>
        void SetDefaultPrinterCali(
            PrinterBase printer,
            PrinterCaliColection allPrinterCalis,
            CaliContainer cali,
            bool updatePrinterCali)
        {
            // A container without details has nothing to copy from, since Details[0] is used
            // below, so it is logged and skipped.
            if (cali.Details.Length == 0)
            {
                Trace(TraceLevels.Error, "Caliset does not have a detail: " + cali.ID);
                return;
            }
            // This only logs when none of the initial calibration files exist; processing still
            // goes on.
            if (!cali.Details.Any(x => File.Exists(x.InitialCalibration)))
            {
                var missingFiles = new StringBuilder();
                cali.Details.ToList().ForEach(x => missingFiles.Append(" " + x.InitialCalibration + ";"));
                Trace(TraceLevels.Error, "Initial calibrations does not exist for calibration " + cali.Name + ". Following files are missing:" + missingFiles);
            }
            // The master binding for printer type and paper type is preferred. Otherwise the
            // binding that matches the current instance configuration XML is used. With neither,
            // the container is skipped.
            CaliContainer.Binding masterBinding = cali.GetMasterBinding(printer.PrinterTypeID, printer.Media.PaperType);
            if (masterBinding == null)
            {
                // Fallback to the binding for the current configuration
                string configXml = printer.CurrentInstanceConfigurationForCaliset.GetXML();
                masterBinding = cali.GetBinding(printer.PrinterTypeID, printer.Media.PaperType, configXml);
                if (masterBinding == null)
                {
                    Trace(TraceLevels.Status, "No binding found for printer " + printer.PrinterName + " " + printer.Media.PaperType);
                    return;
                }
                Trace(TraceLevels.Status, "No master binding found for printer " + printer.PrinterName + " " + printer.Media.PaperType);
            }
            // An existing printer calibration belongs to this container when its detail ID is one
            // of the container's detail IDs. Its ID is passed on so SetPrinterCali works on that
            // record instead of adding a new one; Guid.Empty is passed when there is none.
            PrinterCali alreadyExistingCali = allPrinterCalis.Find(c => cali.DetailList.ContainsKey(c.CaliContainerDetail));
            Guid foundPrinterCaliID = alreadyExistingCali != null ? alreadyExistingCali.ID : Guid.Empty;
            if (alreadyExistingCali == null || updatePrinterCali)
            {
                PrinterCalisetBinding printerCalisetBinding = PrinterUtil.GetPrinterCalisetBinding(_printerPoolEnvironment.PrinterTypePool, masterBinding);

                // A printer calibration needs calibration when the chosen ink color domain
                // contains white or gloss and has no CMYK members. A white-only domain gives true,
                // while white together with CMYK gives false.
                bool printerCaliNeedsCalibration = (printerCalisetBinding.CurrentPrintmodeConfigurationForCaliset.CurrentChoosenInkColorDomain.IsWhiteInInkColorDomain() ||
                    printerCalisetBinding.CurrentPrintmodeConfigurationForCaliset.CurrentChoosenInkColorDomain.IsGlossInInkColorDomain()) &&
                        !printerCalisetBinding.CurrentPrintmodeConfigurationForCaliset.CurrentChoosenInkColorDomain.HasInkColorDomainCMYKMembers();

                _printerPoolEnvironment.PrinterCalisInternal.SetPrinterCali(printer, cali.Details[0], printerCaliNeedsCalibration, foundPrinterCaliID);
            }
        }

        /// <summary>
        /// Looks up the printer's calibrations and returns the first one whose container detail
        /// belongs to the binding's parent container. An empty printer ID, a null binding, a failed
        /// lookup or no calibrations all give false with printerCali null.
        /// </summary>
        public bool GetPrinterCalibration(Guid printerID, CaliContainer.Binding binding, out PrinterCali printerCali)
        {
            printerCali = null;
            if (printerID == Guid.Empty || binding == null)
            {
                Trace(TraceLevels.Error, "GetPrinterCalibration: Wrong input: " + printerID);
                return false;
            }
            PrinterCaliColection printerCalis = null;
            IQuarorioResult result = _printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliForPrinter(printerID, out printerCalis);
            if (!result.Succeeded || printerCalis == null || printerCalis.Count == 0)
            {
                TraceIf(!result.Succeeded, result);
                TraceIf(printerCalis == null || printerCalis.Count == 0, TraceLevels.Error, "GetPrinterCalibration: No printer cali found");
                return false;
            }

            foreach (PrinterCali pc in printerCalis)
            {
                if (binding.ParentCaliContainer.DetailList.ContainsKey(pc.CaliContainerDetail))
                {
                    TraceIf(printerCali != null, TraceLevels.Error, "GetPrinterCalibration: There is two printer calies based on the same cali set");
                    printerCali = pc;
                    Trace(TraceLevels.Debug, "GetPrinterCalibration: printer cali found");
                    return true;
                }
            }

            Trace(TraceLevels.Debug, "GetPrinterCalibration: searching printer cali failed out of " + printerCalis.Count + " " + binding.PaperType + " " + binding.PrinterType);
            return false;
        }

        /// <summary>
        /// Each printer calibration is mapped to its container through its detail ID. The last one
        /// whose container ID matches supplies the calibration path and the container's ICC
        /// profile. The result is true only when that path is not empty.
        /// </summary>
        public bool GetPrinterCalibrationFile(Guid printerID, Guid caliContainerID, out string printerCaliFile, out string printerICC)
        {
            printerCaliFile = string.Empty;
            printerICC = string.Empty;

            if (printerID == Guid.Empty)
            {
                return false;
            }
            if (caliContainerID == Guid.Empty)
            {
                return false;
            }

            PrinterCaliColection printerCalis = null;

            if (!_printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliForPrinter(printerID, out printerCalis).Succeeded || printerCalis == null)
            {
                Trace(TraceLevels.Error, "Printer Cali not found for " + printerID);
                return false;
            }

            foreach (PrinterCali pc in printerCalis)
            {
                CaliContainer cc = _printerPoolEnvironment.CaliContainerPool.GetCaliContainerDetail(pc.CaliContainerDetail);
                if (cc != null && cc.ID == caliContainerID)
                {
                    TraceIf(printerCaliFile != string.Empty, TraceLevels.Error, "There is two printer calies based on the same cali set");
                    printerCaliFile = pc.Calibration;
                    printerICC = cc.PrinterICC;
                }
            }

            return printerCaliFile != string.Empty;
        }

        /// <summary>
        /// Lists the names of printers whose current media uses the given paper type ID. An empty
        /// list means the paper type is unused.
        /// </summary>
        public IList<string> InUsePaper(Guid paperId)
        {
            List<string> retStringArr = new List<string>();
            lock (_printers)
            {
                foreach (PrinterBase p in _printers.Values)
                {
                    if (p.Media.PaperType == paperId)
                    {
                        retStringArr.Add(p.PrinterName);
                    }
                }
            }
            return retStringArr;
        }

        public IList<string> InUseStrip(Guid stripId)
        {
            List<string> retStringArr = new List<string>();
            lock (_printers)
            {
                foreach (PrinterBase p in _printers.Values)
                {
                    // Each printer's StripXml is parsed and its JobStrip children scanned. The
                    // first matching StripTypeID adds the printer name once and ends that
                    // printer's scan. A value that cannot be converted to a Guid is traced and
                    // skipped, but malformed StripXml itself throws out of the method.
                    if (!string.IsNullOrEmpty(p.StripXml))
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(p.StripXml);
                        foreach (XmlNode node in doc.DocumentElement.SelectNodes("/DefaultJobStripList/JobStrip"))
                        {
                            try
                            {
                                if (XmlConvert.ToGuid(node.ReadXmlNode("StripTypeID")) == stripId)
                                {
                                    retStringArr.Add(p.PrinterName);
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                Trace(e, string.Format("{0}: {1}: {2}", GetType(), "InUseStrip", e.Message));
                            }
                        }
                    }
                }
            }
            return retStringArr;
        }

        /// <summary>
        /// An unknown ID gives a null printer, which the private overload ignores.
        /// </summary>
        public void CreateDefaultPrinterCali(Guid printerID)
        {
            PrinterBase printer = GetPrinter(printerID);
            CreateDefaultPrinterCali(printer);
            return;
        }

        private void CreateDefaultPrinterCali(PrinterBase printer)
        {
            // if printer is null or if printer is just being deleted
            if (printer == null || printer.PrinterStatus == QueueStatus.Deleted)
            {
                return;
            }

            // get all cali containers
            var cali = _printerPoolEnvironment.CaliContainerPool.GetCaliContainers(
                    printer.PrinterTypeID, printer.Media.PaperType, string.Empty, string.Empty)
                        .Where(x => x.ActivationStatus == ActivationStatus.Activated)
                            .ToList();
            Trace(TraceLevels.Debug, "CreateDefaultPrinterCali: caliContainer count: " + cali.Count);

            // get existing printer calis
            PrinterCaliColection foundPrinterCalis;
            // Printer calibrations are fetched once for the printer. A failed lookup is treated
            // like an empty collection, so every activated container gets a new printer
            // calibration.
            var res = _printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliForPrinter(printer.PrinterID, out foundPrinterCalis);
            if (res.IsError || foundPrinterCalis == null)
            {
                Trace(TraceLevels.Debug, "No printer cali found for printer: " + res.UserMessage);
                foundPrinterCalis = new PrinterCaliColection();
            }

            // create new calis
            foreach (CaliContainer c in cali)
            {
                // With updatePrinterCali false, existing printer calibrations stay untouched.
                SetDefaultPrinterCali(printer, foundPrinterCalis, c, false);
            }
        }

        /// <summary>
        /// Every pooled printer of a type the given container supports gets its printer calibration
        /// created or overwritten, since updatePrinterCali is true here.
        /// </summary>
        public void CreateDefaultPrinterCali(CaliContainer newCaliCont)
        {
            var printerTypeIDs = newCaliCont.GetSupportedPrinterTypes();
            var printers = GetAllPrinters(printerTypeIDs);
            if (printers == null)
            {
                return;
            }

            foreach (PrinterBase printer in printers)
            {
                // get existing printer calis
                PrinterCaliColection foundPrinterCalis;
                var res = _printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliForPrinter(printer.PrinterID, out foundPrinterCalis);
                if (res.IsError || foundPrinterCalis == null)
                {
                    Trace(TraceLevels.Debug, "No printer cali found for printer: " + res.UserMessage);
                    foundPrinterCalis = new PrinterCaliColection();
                }

                SetDefaultPrinterCali(printer, foundPrinterCalis, newCaliCont, true);
            }
        }

        public bool HasCalibration(IColorProcessCalibration process, Guid printerId)
        {
            Trace(TraceLevels.Debug, "HasCalibration for IColorProcessCalibration custom: " + process.IsCustom + " and Printer: " + printerId);
            // An empty printer ID, an empty paper type or an empty hardware string give false
            // before the calibration pool is asked.
            if (printerId == Guid.Empty || process.PaperTypeID == Guid.Empty || string.IsNullOrEmpty(process.Hardware))
            {
                return false;
            }

            PrinterCaliColection printerCalis;
            var res = _printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliForPrinter(printerId, out printerCalis);
            if (!res.Succeeded)
            {
                return false;
            }
            // Only calibrations not marked outdated count. A custom process accepts the first such
            // calibration. Otherwise the calibration's container, found through its detail ID,
            // must match the process's container ID.
            foreach (PrinterCali pc in printerCalis)
            {
                if (pc.CalibrationOutdated == false)
                {
                    if (process.IsCustom)
                    {
                        return true;
                    }
                    CaliContainer container = _printerPoolEnvironment.CaliContainerPool.GetCaliContainerDetail(pc.CaliContainerDetail);
                    if (container != null && container.ID == process.CaliContainerID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool HasCalibration(PrinterBase printer)
        {
            Trace(TraceLevels.Debug, "HasCalibration for printer " + printer.PrinterName);
            string paperXml = printer.CurrentInstanceConfigurationForCaliset.GetXML();
            // Printer ID, paper type and configuration XML must all be set, otherwise false is
            // returned.
            if (printer.PrinterID == Guid.Empty || printer.Media.PaperType == Guid.Empty || string.IsNullOrEmpty(paperXml))
            {
                return false;
            }

            var bindings = _printerPoolEnvironment.CaliContainerPool.GetCaliContainerBindings(
                    printer.PrinterTypeID, printer.Media.PaperType, paperXml, string.Empty);

            var parentIDs = new List<Guid>();
            var detailIDs = new List<Guid>();
            // Bindings from the same parent container are counted once, and all detail IDs of each
            // parent are collected. The printer has a calibration if any of its printer
            // calibrations uses one of them.
            foreach (var binding in bindings)
            {
                if (!parentIDs.Contains(binding.ParentCaliContainer.ID))
                {
                    parentIDs.Add(binding.ParentCaliContainer.ID);
                    detailIDs.AddRange(binding.ParentCaliContainer.DetailList.Keys);
                }
            }

            return _printerPoolEnvironment.PrinterCalisInternal.HasCalibration(printer.PrinterID, detailIDs);
        }

        public bool HasCalibration(Guid caliContainerID, PrinterBase printer)
        {
            Trace(TraceLevels.Debug, "HasCalibration for caliSet " + caliContainerID + ", printer " + (printer != null ? printer.PrinterName : string.Empty));
            if (caliContainerID == Guid.Empty || printer == null)
            {
                return false;
            }

            // The container is looked up by ID first; an unknown ID gives false.
            var caliCont = _printerPoolEnvironment.CaliContainerPool.Get(caliContainerID);
            if (caliCont == null)
            {
                return false;
            }

            return _printerPoolEnvironment.PrinterCalisInternal.HasCalibration(caliCont, printer.PrinterID);
        }

        public bool HasCalibration(CaliContainer caliContainer, PrinterBase printer)
        {
            // Unlike the Guid overload, no arguments are checked here.
            return _printerPoolEnvironment.PrinterCalisInternal.HasCalibration(caliContainer, printer.PrinterID);
        }

        public List<Guid> GetPrintersForThisType(Guid printerTypeID)
        {
            var printerGuids = new List<Guid>();
            lock (_printers)
            {
                // The database status list decides membership. Printers missing from it, or marked
                // Deleted there, are left out even while still pooled, for example one whose
                // removal has not yet been processed.
                QUARORIO.CPTypes.Types.PrinterProperties[] printerAr = _printerPoolEnvironment.DbGUI.GetPrinterStatus();

                foreach (var kvp in _printers)
                {
                    var pVal = Array.Find(printerAr, p => p.id == kvp.Key);
                    if (pVal != null && pVal.status != QueueStatus.Deleted)
                    {
                        if (kvp.Value.PrinterTypeID != printerTypeID)
                        {
                            continue;
                        }
                        printerGuids.Add(kvp.Key);
                    }
                }
            }
            return printerGuids;
        }

        public PrinterBase DuplicatePrinter(PrinterBase origPrinter)
        {
            if (origPrinter == null)
            {
                return null;
            }
            PrinterBase duplicate = this.CreatePrinter(Guid.Empty, origPrinter.PrinterTypeID, false);
            if (duplicate == null)
            {
                return null;
            }
            // Same steps as ClonePrinter, except that IsDuplicate is set before the source XML is
            // applied.
            duplicate.IsDuplicate = true;
            string origXml = origPrinter.GetXML();
            if (string.IsNullOrEmpty(origXml))
            {
                return null;
            }
            if (!duplicate.SetXML(origXml))
            {
                return null;
            }
            duplicate.CopyData(origPrinter);

            return duplicate;
        }

        public string GetTypeName(Guid id)
        {
            var name = string.Empty;

            lock (_printers)
            {
                PrinterBase printer;
                // An unknown ID yields an empty string.
                if (_printers.TryGetValue(id, out printer))
                {
                    name = printer.PrinterTypeName;
                }
            }

            return name;
        }

        public IPrinterBaseInfo[] GetNetworkDiscoveredPrinters()
        {
            List<IPrinterBaseInfo> availablePrinterTypes = new List<IPrinterBaseInfo>();

            foreach (IResolvableService service in _bonjourPrinters.GetBonjourPrinters())
            {
                // The standard alias file is tried first, then the custom file. Both are read from
                // disk again for each discovered service.
                IPrinterBaseInfo foundPrinter = CreatePrinterFromNetworkService(service, Path.Combine(SoftwareSuiteEnvironment.GetRootBinPathForSuite(), XML_FILENAME));
                if (foundPrinter == null)
                {
                    foundPrinter = CreatePrinterFromNetworkService(service, Path.Combine(SoftwareSuiteEnvironment.GetRootBinPathForSuite(), XML_CUSTOMFILENAME));
                }

                if (foundPrinter != null)
                {
                    // The first address of the resolved host becomes the printer's address, and
                    // the matched entry is rebuilt keyed by that address.
                    string ip = service.HostEntry.AddressList[0].ToString().Trim();
                    foundPrinter = new NetworkPrinter(foundPrinter.PrinterTypeID, foundPrinter.PrinterTypeName, ip, this);
                    availablePrinterTypes.Add(foundPrinter);

                    // For the three paired types, a second entry is added with the same address
                    // but the paired type ID and that type's name, so one device appears under
                    // both types.
                    if (foundPrinter.PrinterTypeID == EpsonSCP7000)
                    {
                        string name = _printerPoolEnvironment.PrinterTypePool.GetPrinterTypeName(EpsonSCP7000LLK);
                        foundPrinter = new NetworkPrinter(EpsonSCP7000LLK, name, ip, this);
                        availablePrinterTypes.Add(foundPrinter);
                    }
                    else if (foundPrinter.PrinterTypeID == EpsonSCP9000)
                    {
                        string name = _printerPoolEnvironment.PrinterTypePool.GetPrinterTypeName(EpsonSCP9000LLK);
                        foundPrinter = new NetworkPrinter(EpsonSCP9000LLK, name, ip, this);
                        availablePrinterTypes.Add(foundPrinter);
                    }
                    else if (foundPrinter.PrinterTypeID == EpsonSCP5000)
                    {
                        string name = _printerPoolEnvironment.PrinterTypePool.GetPrinterTypeName(EpsonSCP5000LLK);
                        foundPrinter = new NetworkPrinter(EpsonSCP5000LLK, name, ip, this);
                        availablePrinterTypes.Add(foundPrinter);
                    }
                }
            }
            return availablePrinterTypes.ToArray();
        }

        /// <summary>
        /// Maps a discovered service to a printer type by matching TXT record values against the
        /// aliases in the given file. Any exception, such as a missing or unreadable file, is
        /// logged and gives null.
        /// </summary>
        private IPrinterBaseInfo CreatePrinterFromNetworkService(IResolvableService service, string xmlPath)
        {
            IPrinterBaseInfo foundPrinter = null;
            try
            {
                // Only alias entries whose ID is among the type IDs returned for the
                // NoNetworkPrinter filter are kept.
                var printerTypeIDs = _printerPoolEnvironment.PrinterTypePool.GetFilteredPrinterTypeIds(PrinterTypeFilter.NoNetworkPrinter, false).Values;
                var events = new List<PrinterAliasContainer>();

                XmlSerializer deserializer = new XmlSerializer(events.GetType());
                events = (List<PrinterAliasContainer>) deserializer.Deserialize(new StreamReader(xmlPath));
                events = events.FindAll(container => printerTypeIDs.Contains(container.ID));

                if (service.TxtRecord != null)
                {
                    for (int i = 0; i < service.TxtRecord.Count; i++)
                    {
                        TxtRecordItem item = service.TxtRecord.GetItemAt(i);

                        // Keys starting with usb_MDL are searched first, then ty, then product. A
                        // later key family is only tried when the earlier one matched nothing.
                        // Within one family every item is checked, so the last matching item
                        // decides.
                        if (item.Key.StartsWith("usb_MDL"))
                        {
                            if (events.Any(container => container.Aliases.Contains(item.ValueString)))
                            {
                                foundPrinter = new NetworkPrinter(events.Find(container => container.Aliases.Contains(item.ValueString)), service, this);
                            }
                        }
                    }

                    if (foundPrinter == null)
                    {
                        for (int i = 0; i < service.TxtRecord.Count; i++)
                        {
                            TxtRecordItem item = service.TxtRecord.GetItemAt(i);

                            if (item.Key.StartsWith("ty"))
                            {
                                if (events.Any(container => container.Aliases.Contains(item.ValueString)))
                                {
                                    foundPrinter = new NetworkPrinter(events.Find(container => container.Aliases.Contains(item.ValueString)), service, this);
                                }
                            }
                        }
                    }

                    if (foundPrinter == null)
                    {
                        for (int i = 0; i < service.TxtRecord.Count; i++)
                        {
                            TxtRecordItem item = service.TxtRecord.GetItemAt(i);
                            if (item.Key.StartsWith("product"))
                            {
                                if (events.Any(container => container.Aliases.Contains(item.ValueString)))
                                {
                                    foundPrinter = new NetworkPrinter(events.Find(container => container.Aliases.Contains(item.ValueString)), service, this);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logging.LogException(exc);
            }

            return foundPrinter;
        }

        public void StopNetworkDiscoveryService()
        {
            // Stops the discovery listener; Shutdown does not do this.
            _bonjourPrinters.StopListening();
        }

        #endregion Public Methodes

        #region Private Methodes

        void ProductInfo_LicenseUpdate(object sender, EventArgs e)
        {
            // Seconds from the Unix epoch to the local clock reading, rounded by Convert.ToInt64.
            // For example, 90.6 elapsed seconds are stored as "91", formatted with the invariant
            // culture.
            DateTime dtOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan tsUnix = DateTime.Now - dtOrigin;
            _printerPoolEnvironment.DbCommon.WriteDbInfo(
                JOBTICKET_LICUPDATE_INFO_STR,
                JOBTICKET_LICUPDATE_STR,
                Convert.ToInt64(tsUnix.TotalSeconds).ToString(CultureInfo.InvariantCulture));

            // Printers are copied under the lock and checked afterwards, so CheckLicense runs
            // without the pool lock held. The type pool is refreshed once at the end.
            List<PrinterBase> printers = new List<PrinterBase>();
            lock (_printers)
            {
                foreach (PrinterBase prn in _printers.Values)
                {
                    if (_checkLics)
                    {
                        printers.Add(prn);
                    }
                }
            }
            printers.ForEach(p => p.CheckLicense(Resources.ErrorMsg_PrinterLic));
            _printerPoolEnvironment.PrinterTypePool.Refresh();
        }

        /// <summary>
        /// All known filters return the same list, the distinct type names of the pooled
        /// printers sorted by name. The first printer seen with a name sets that name's ID. Any
        /// other filter returns null.
        /// </summary>
        SortedList<string, Guid> FilterPrinterTypes(PrinterTypeFilter printerTypeFilter)
        {
            switch (printerTypeFilter)
            {
                case PrinterTypeFilter.NoNetworkPrinter:
                case PrinterTypeFilter.ALL:
                case PrinterTypeFilter.Local:
                case PrinterTypeFilter.Virtual:
                case PrinterTypeFilter.SupportedByActivePrinters:
                case PrinterTypeFilter.HasNoVirtualPrinter:
                    {
                        SortedList<string, Guid> sortedList = new SortedList<string, Guid>();
                        lock (_printers)
                        {
                            foreach (PrinterBase prn in _printers.Values)
                            {
                                // For pooled types B, A and A, the keys come out as A then B.
                                if (!sortedList.ContainsKey(prn.PrinterTypeName))
                                {
                                    sortedList.Add(prn.PrinterTypeName, prn.PrinterTypeID);
                                }
                            }
                        }
                        return sortedList;
                    }
                default:
                    {
                        Trace(TraceLevels.Error, string.Format("{0}: {1}: {2}", GetType(), "FilterPrinterTypes", "Internal Error: Not defined printer type filter!"));
                        return null;
                    }
            }
        }

        /// <summary>
        /// Called from the constructor only when license checks are on, and after LoadPrinters, so
        /// it clears the errors of every printer just loaded.
        /// </summary>
        private void CleanQueueErrorsForStart()
        {
            lock (_printers)
            {
                foreach (PrinterBase p in _printers.Values)
                {
                    p.CleanUpErrors();
                }
            }
        }

        void LoadPrinters()
        {
            // Missing services, a failed read or an empty printer XML return before the lock,
            // leaving the current pool untouched.
            IDbCommon dbCommon = _printerPoolEnvironment.DbCommon;
            if (dbCommon == null)
            {
                return;
            }

            IProductInfo productInfo = _printerPoolEnvironment.ProductInfo;
            if (productInfo == null)
            {
                return;
            }

            string strXml = string.Empty;
            if (!dbCommon.GetPrinters(ref strXml) || strXml == null)
            {
                return;
            }
            if (strXml == string.Empty)
            {
                return;
            }

            lock (_printers)
            {
                try
                {
                    // Cookies of the old instances are released before the pool is cleared, and
                    // each reloaded printer reserves its own again below. Exceptions in this step
                    // and in the unsubscribe step are logged, so the rebuild still happens.
                    if (_checkLics)
                    {
                        foreach (PrinterBase prn in _printers.Values)
                        {
                            productInfo.FreePrinterCookie((uint)prn.License, prn.PrinterID);
                        }
                    }
                }
                catch (Exception exc)
                {
                    global::BasicTools.Logging.Logging.LogException(exc);
                }
                try
                {
                    foreach (PrinterBase printer in _printers.Values)
                    {
                        printer.ErrorSetCleared -= OnPrinterErrorSetCleared;
                        printer.ErrorStateChanged -= OnPrinterErrorStateChanged;
                        printer.NetworkQualityChanged -= OnNetworkQualityChanged;
                    }
                }
                catch (Exception exc)
                {
                    global::BasicTools.Logging.Logging.LogException(exc);
                }
                // From here the pool is empty. If the XML has no root element, the method returns
                // with the pool empty and without raising NetworkQualityChanged.
                _printers.Clear();

                XmlDocument document = new XmlDocument();
                document.LoadXml(strXml);
                XmlElement root = document.DocumentElement;
                if (root == null)
                {
                    return;
                }

                XmlNode node = root.FirstChild;
                string name = string.Empty;
                string strId = string.Empty;
                Guid id = Guid.Empty;

                // Database statuses are read once and applied to each printer as it is added.
                QUARORIO.CPTypes.Types.PrinterProperties[] printerPropertiesAr = _printerPoolEnvironment.DbGUI.GetPrinterStatus();

                while (node != null)
                {
                    name = node.ReadXmlNode("Name");
                    System.Diagnostics.Trace.WriteLine("OperationProgress" + name);
                    strId = node.ReadXmlNode("ID");
                    // id is reset to Guid.Empty at the end of every pass, so a node without an ID
                    // cannot reuse the previous node's ID and is skipped.
                    if (strId != null && strId != string.Empty)
                    {
                        id = new Guid(strId);
                    }
                    if (name != null && id != Guid.Empty && name != String.Empty)
                    {
                        // Printers are created without a license check, because licensing is
                        // handled through cookies just below. The type ID comes from the ID child
                        // of the node's Type element and must parse as a Guid.
                        string strType = node.GetXmlNode("Type").ReadXmlNode("ID");
                        PrinterBase prn = CreatePrinter(id, new Guid(strType), false);
                        string strPrinterXml = node.OuterXml;
                        // A printer enters the pool only when SetXML accepts its node XML.
                        if (prn != null && strPrinterXml != null && prn.SetXML(strPrinterXml))
                        {
                            _printers.Add(id, prn);
                            SetStatus(prn, printerPropertiesAr);
                            prn.ErrorSetCleared += OnPrinterErrorSetCleared;
                            prn.ErrorStateChanged += OnPrinterErrorStateChanged;
                            prn.NetworkQualityChanged += OnNetworkQualityChanged;

                            // A failed reservation does not keep the printer out of the pool. It
                            // is added with a runtime license error, which a later successful
                            // reservation clears.
                            if (prn.License != Licenses.NoLicenseCheck && _checkLics)
                            {
                                if (!productInfo.ReservePrinterCookie((uint)prn.License, prn.PrinterID))
                                {
                                    prn.SetError(ErrorType.Runtime, Resources.ErrorMsg_PrinterLic);
                                }
                                else
                                {
                                    prn.ClearError(ErrorType.Runtime, Resources.ErrorMsg_PrinterLic);
                                }
                                _printerPoolEnvironment.PrinterTypePool.Refresh();
                            }

                            prn.PrinterPaperSizeChanged += prnObj_PrinterPaperSizeChanged;
                        }

                        // Label and strip XML take the inner XML of their wrapper elements, and
                        // are set whenever an instance was created.
                        XmlNode labelNode = node.GetXmlNode("LabelXml");
                        if (prn != null && labelNode != null)
                        {
                            prn.LabelXml = labelNode.InnerXml;
                        }
                        XmlNode stripXmlNode = node.GetXmlNode("StripXml");
                        if (prn != null && stripXmlNode != null)
                        {
                            prn.StripXml = stripXmlNode.InnerXml;
                        }
                    }
                    node = node.NextSibling;
                    name = string.Empty;
                    strId = string.Empty;
                    id = Guid.Empty;
                }

            }//lock
            OnNetworkQualityChanged(this, new EventArgs());
        }

        void prnObj_PrinterPaperSizeChanged(object sender, PritnerPaperSizeEventArgs e)
        {
            // Zero or negative widths are ignored. A positive width is stored with the printer ID
            // string as its key.
            if (e.PrinterPaperWidth> 0)
            {
                _printerPoolEnvironment.DbCommon.WriteDbInfo("CalculatedPrinterMediumWidth", e.PrinterID.ToString(), e.PrinterPaperWidth.ToString());
            }
        }

        void SetStatus(PrinterBase prn, QUARORIO.CPTypes.Types.PrinterProperties[] printerPropertiesAr)
        {
            if (printerPropertiesAr == null)
            {
                return;
            }
            // A printer with no database status entry, or a null status array, keeps its current
            // status and message.
            var pVal = Array.Find(printerPropertiesAr, p => p.id == prn.PrinterID);
            if (pVal == null)
            {
                return;
            }
            prn.PrinterStatus = pVal.status;
            prn.PrinterErrorMessagesString = pVal.message;
        }

        void ListenPrinterStatus()
        {
            // Only a CPPrinterPoolEnvironment has an updates collector, so other environments get
            // no change notifications. Printer updates and print-status updates share one handler.
            if (_printerPoolEnvironment == null || !(_printerPoolEnvironment is CPPrinterPoolEnvironment))
            {
                return;
            }

            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrinterEvent += UpdatesCollect_UpdatesPrinterEvent;
            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrintStatusEvent += UpdatesCollect_UpdatesPrinterEvent;
            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrinterCaliEvent += UpdatesCollector_UpdatesPrinterCaliEvent;
        }

        void ListenLabelTemplates()
        {
            if (_printerPoolEnvironment == null || !(_printerPoolEnvironment is CPPrinterPoolEnvironment))
            {
                return;
            }

            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesLabelTemplateEvent += UpdatesCollect_UpdatesLabelTemplateEvent;
        }

        public void Shutdown()
        {
            // Detaches all four update handlers attached by the listen helpers. Network discovery
            // keeps running until StopNetworkDiscoveryService is called.
            if (_printerPoolEnvironment == null || !(_printerPoolEnvironment is CPPrinterPoolEnvironment))
            {
                return;
            }

            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrinterEvent -= UpdatesCollect_UpdatesPrinterEvent;
            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrintStatusEvent -= UpdatesCollect_UpdatesPrinterEvent;
            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesPrinterCaliEvent -= UpdatesCollector_UpdatesPrinterCaliEvent;
            (_printerPoolEnvironment as CPPrinterPoolEnvironment).UpdatesCollector.UpdatesLabelTemplateEvent -= UpdatesCollect_UpdatesLabelTemplateEvent;
        }

        void OnPrinterErrorSetCleared(object sender, ErrorMsgEventArgs e)
        {
            PrinterBase prn = (PrinterBase)sender;
            // A printer marked Deleted in memory keeps Deleted in the database, stored with the
            // cleared error's message.
            if (prn.PrinterStatus == QueueStatus.Deleted)
            {
                _printerPoolEnvironment.DbCommon.SetOutputStatus(prn.PrinterID, (int)QueueStatus.Deleted, e.Message);
                return;
            }
            // For status-type errors without a pending status, a database status of Running is
            // kept and anything else becomes Error. With a pending status, that status is written
            // and the entry removed. The message is cleared either way, and
            // PrinterErrorStateChanged is raised for the printer.
            if (e.Type == ErrorType.Status)
            {
                if (!_nextPrinterStatus.ContainsKey(prn.PrinterID))
                {
                    QUARORIO.CPTypes.Types.PrinterProperties props = _printerPoolEnvironment.DbGUI.GetPrinterStatus(prn.PrinterID);
                    if (props != null)
                    {
                        if (props.status == QueueStatus.Running)
                            _printerPoolEnvironment.DbCommon.SetOutputStatus(prn.PrinterID, (int)QueueStatus.Running, String.Empty);
                        else
                            _printerPoolEnvironment.DbCommon.SetOutputStatus(prn.PrinterID, (int)QueueStatus.Error, String.Empty);
                    }
                }
                else
                {
                    _printerPoolEnvironment.DbCommon.SetOutputStatus(prn.PrinterID, (int)_nextPrinterStatus[prn.PrinterID], String.Empty);
                    _nextPrinterStatus.Remove(prn.PrinterID);
                }
                OnPrinterErrorStateChanged(sender, new PrinterErrorMessageEventArgs(prn.PrinterID));
                return;
            }

            // Any other error type asks for Ready, which goes through the pending-status logic in
            // SetPrinterStatus.
            SetPrinterStatus(prn.PrinterID, (int)QueueStatus.Ready, e.Message);
        }

        void UpdatesCollector_UpdatesPrinterCaliEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            if (updateIDs == null || updateIDs.GetLength(0) == 0)
            {
                return;
            }

            foreach (UpdateItem u in updateIDs)
            {
                // Only items with neither the insert nor the delete bit are handled, for example a
                // pure parameter update with action 4. Each one resyncs the printer's
                // NeedsCalibration flag.
                if ((u.Action & UPDATE_ACTION_INSERT) == 0 && (u.Action & UPDATE_ACTION_DELETE) == 0)
                {
                    TraceIf(u.ID == Guid.Empty, TraceLevels.Error, "printerCaliId on update empty");
                    IQuarorioResult res = UpdatePrinterCali(u.ID);
                    TraceIf(!res.Succeeded, res);
                }
            }
        }

        void UpdatesCollect_UpdatesPrinterEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            // Statuses are read once per notification, before any branch runs.
            QUARORIO.CPTypes.Types.PrinterProperties[] printerPropertiesAr = _printerPoolEnvironment.DbGUI.GetPrinterStatus();

            #region ForceUpdate
            // force update all printers
            if (fullRefresh)
            {
                // A full refresh only reapplies database status and message to every pooled
                // printer; no printers are added or removed.
                lock (_printers)
                {
                    _printers.Values.ToList().ForEach(p => SetStatus(p, printerPropertiesAr));
                }
                return;
            }

            // there are no printers in AppUpdate table
            if (updateIDs == null)
            {
                return;
            }
            #endregion

            if (_printerPoolEnvironment == null)
            {
                return;
            }
            IProductInfo productInfo = _printerPoolEnvironment.ProductInfo;
            if (productInfo == null)
            {
                return;
            }

            bool networkQualityUpdate = false;
            foreach (UpdateItem item in updateIDs)
            {
                // Deletion runs in this order: mark the printer Deleted, remove its calibrations,
                // free its license cookie, stop its update timer and detach the handlers, then
                // drop it from the pool. A failed calibration removal is shown to the user in a
                // message box but does not stop the deletion.
                if (item.IsActionDelete)
                {
                    lock (_printers)
                    {
                        PrinterBase prn;
                        if (_printers.TryGetValue(item.ID, out prn))
                        {
                            prn.PrinterStatus = QueueStatus.Deleted;

                            QUARORIO.CPTypes.QuarorioResult.IQuarorioResult result = _printerPoolEnvironment.PrinterCalibrationPool.RemovePrinterCalibrationsForPrinter(prn.PrinterID);
                            TraceIf(!result.Succeeded, result);
                            if (!result.Succeeded)
                            {
                                MessageBox.Show(result.UserMessage, _printerPoolEnvironment.ProductInfo.ProductCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }

                            if (prn.License != Licenses.NoLicenseCheck && _checkLics)
                            {
                                productInfo.FreePrinterCookie((uint)prn.License, prn.PrinterID);
                                _printerPoolEnvironment.PrinterTypePool.Refresh();
                            }

                            prn.DisposeStatusAndInkUpdateTimer();
                            prn.ErrorSetCleared -= OnPrinterErrorSetCleared;
                            prn.ErrorStateChanged -= OnPrinterErrorStateChanged;
                            prn.NetworkQualityChanged -= OnNetworkQualityChanged;
                            prn.PrinterPaperSizeChanged -= prnObj_PrinterPaperSizeChanged;

                            networkQualityUpdate = true;
                        }
                        // Runs even when the ID was not pooled, so removing an unknown ID does
                        // nothing.
                        _printers.Remove(item.ID);
                    }
                }
                else if (item.IsActionUpdateParameters || item.IsActionUpdateStatus)
                {
                    // Parameter and status updates only refresh status and message from the
                    // database; the printer's own XML is not reloaded.
                    PrinterBase prnObj = null;
                    lock (_printers)
                    {
                        _printers.TryGetValue(item.ID, out prnObj);
                    }
                    if (prnObj != null)
                    {
                        SetStatus(prnObj, printerPropertiesAr);
                    }
                }
            }

            // The network quality event is raised once per batch, and only when a pooled printer
            // was removed.
            if (networkQualityUpdate)
            {
                OnNetworkQualityChanged(this, new EventArgs());
            }
        }

        void UpdatesCollect_UpdatesLabelTemplateEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            // Exceptions are logged with their message only, so a failing label update never
            // reaches the updates collector.
            try
            {
                if (updateIDs == null || updateIDs.GetLength(0) == 0)
                {
                    return;
                }

                List<Guid> updatedTemplateIDs = new List<Guid>();
                foreach (UpdateItem u in updateIDs)
                {
                    // Only items with the update-parameters bit count. An action of 6 qualifies,
                    // while 1 or 2 alone do not.
                    if ((u.Action & UPDATE_ACTION_UPDATE_PARAMETERS) != 0)
                    {
                        updatedTemplateIDs.Add(u.ID);
                    }
                }
                if (updatedTemplateIDs.Count > 0)
                {
                    UpdatePrinterLabelTemplate(updatedTemplateIDs);
                }
            }
            catch (Exception exc)
            {
                Logging.LogMessage(string.Format("{0}: {1}: {2}", GetType(), "UpdatesCollector_UpdatesLabelTemplateEvent", exc.Message));
            }
        }

        /// <summary>
        /// Holds the pool lock for the whole pass. SetPrinterIntern takes the same lock again,
        /// which the Monitor-based lock allows on the same thread.
        /// </summary>
        void UpdatePrinterLabelTemplate(List<Guid> updatedLabelTemplates)
        {
            lock (_printers)
            {
                foreach (PrinterBase p in _printers.Values)
                {
                    if (!string.IsNullOrEmpty(p.LabelXml) && _labelsTool != null)
                    {
                        // update label if contians current update
                        QUARORIO.Caching.Interfaces.ILabel label = _labelsTool.GetLabel(p.LabelXml);
                        // Labels not built from a template are left as they are.
                        if (label.LabelTemplateId == Guid.Empty)
                        {
                            continue;
                        }

                        if (updatedLabelTemplates.Contains(label.LabelTemplateId))
                        {
                            var template = _printerPoolEnvironment.DbLabelTemplate.GetSingleLabelTemplate(label.LabelTemplateId);
                            if (template == null)
                            {
                                Logging.LogMessage(string.Format("Missing label template ({0}) in printer pool update, for printer \"{1}\"", label.LabelTemplateId, p.PrinterID));
                                continue;
                            }

                            // The template's content types are reloaded, NotUsed is dropped and
                            // the rest are activated on the label. Its template ID and designer
                            // path are then refreshed and its XML rebuilt.
                            var contents = GenericXmlClassSerializer<List<LabelContentType>>.LoadXmlFromString(template.LabelTemplateXml);
                            contents.Remove(LabelContentType.NotUsed);
                            label.ActivateLabels(contents);

                            label.LabelTemplateId = template.Id;
                            label.LabelDesignerFilePath = template.LabelDesignerFilepath;
                            string xml = _labelsTool.GetLabelXmlWithoutDeclaration(label);
                            // The XML is only reassigned when it changed.
                            if (p.LabelXml != xml)
                            {
                                p.LabelXml = xml;
                            }
                        }
                    }

                    // Every pooled printer is written back with doInsert true, whether its label
                    // changed or not.
                    SetPrinterIntern(p, true);
                }
            }//lock
        }

        /// <summary>
        /// This function is used to update information about the calibration state of the color
        /// process after the paper and printer type settings have changed.
        /// </summary>
        /// <param name="sender">Triggerer of the event.</param>
        /// <param name="e">Event arguments.</param>
        void PrinterPaperPoolPrinterTypePaperChanged(object sender, PrinterPaperChangedEventArgs e)
        {
            // Both the printer type and the media paper type must match the event before a printer
            // is written back.
            if (_printers == null)
            {
                return;
            }
            foreach (PrinterBase printerbase in _printers.Values)
            {
                if (printerbase.PrinterTypeID == e.PrinterTypeID)
                {
                    if (printerbase.Media.PaperType == e.PaperTypeID)
                    {
                        SetPrinterIntern(printerbase, true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates one printer and writes it to the database. New printers must pass the
        /// license check, and are added to the pool with reserved cookies and default calibrations.
        /// For pooled printers, the caller's XML is copied into the pooled instance, so callers may
        /// pass a separate copy such as a clone.
        /// </summary>
        IQuarorioResult SetPrinterIntern(PrinterBase printer, bool doInsert)
        {
            // ID, type ID and name must all be set; otherwise nothing is changed and an error
            // result is returned.
            if (printer.PrinterID == Guid.Empty || printer.PrinterTypeID == Guid.Empty || string.IsNullOrEmpty(printer.PrinterName))
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Invalid printer instance can not be added."));
                return QuarorioResultFactory.GetCustomError("Internal Error: Invalid printer instance can not be added.");
            }

            bool isInPool = false;
            lock (_printers)
            {
                isInPool = _printers.ContainsKey(printer.PrinterID);
            }

            // no license
            if (!isInPool && _printerPoolEnvironment.PrinterTypePool.GetPrinterTypeIfLicenseAvailable(printer.PrinterTypeName) == null)
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: " + Resources.PrinterPool_NoLicenseToAddPrinter));
                return QuarorioResultFactory.GetCustomError(Resources.PrinterPool_NoLicenseToAddPrinter);
            }

            IProductInfo productInfo = _printerPoolEnvironment.ProductInfo;
            if (productInfo == null)
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Failed to retrieve product information."));
                return QuarorioResultFactory.GetCustomError("Internal Error: Failed to retrieve product information.");
            }

            // The check and the insert happen under one lock, so a second caller with the same ID
            // finds the first instance and takes the update path.
            PrinterBase existingPrinter = null;
            lock (_printers)
            {
                if (!_printers.TryGetValue(printer.PrinterID, out existingPrinter))
                {
                    _printers.Add(printer.PrinterID, printer);
                    printer.ErrorSetCleared += OnPrinterErrorSetCleared;
                    printer.ErrorStateChanged += OnPrinterErrorStateChanged;
                    printer.NetworkQualityChanged += OnNetworkQualityChanged;

                    // Here the reservation depends only on the printer's license, not on
                    // _checkLics. A failed reservation still adds the printer, flagged with a
                    // runtime license error.
                    if (printer.License != Licenses.NoLicenseCheck)
                    {
                        if (!productInfo.ReservePrinterCookie((uint)printer.License, printer.PrinterID))
                        {
                            printer.SetError(ErrorType.Runtime, Resources.ErrorMsg_PrinterLic);
                        }
                        else
                        {
                            printer.ClearError(ErrorType.Runtime, Resources.ErrorMsg_PrinterLic);
                        }
                        _printerPoolEnvironment.PrinterTypePool.Refresh();
                    }
                    printer.InitStatus = PrinterInitStatus.InProgress;
                    CreateDefaultPrinterCali(printer);
                    OnNetworkQualityChanged(this, new EventArgs());
                }
            }

            // For a new printer its own XML is written. For a pooled one the XML is read back
            // after SetXML, so the database gets what the pooled instance actually holds.
            string strPrinterNode = printer.GetXML();
            if (existingPrinter != null)
            {
                if (!existingPrinter.SetXML(strPrinterNode))
                {
                    Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: failed to update printer instance."));
                    return QuarorioResultFactory.GetCustomError("Internal Error: failed to update printer instance.");
                }
                else
                {
                    // from here printer (from printers_pool) will have all new settings
                    strPrinterNode = existingPrinter.GetXML();
                    if (string.IsNullOrEmpty(strPrinterNode))
                    {
                        Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Failed to retrieve printer Xml."));
                        return QuarorioResultFactory.GetCustomError("Internal Error: Failed to retrieve printer Xml.");
                    }
                }
            }
            // The single printer node is wrapped in a Printers element, the same root that
            // LoadPrinters reads from the database.
            string strXml = "<Printers>";
            strXml += strPrinterNode;
            strXml += "</Printers>";
            if (!_printerPoolEnvironment.DbGUI.SetPrinter(printer.PrinterID, printer.PrinterTypeID, strXml, doInsert))
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Failed to write printer Xml to DB."));
                return QuarorioResultFactory.GetCustomError("Internal Error: Failed to write printer Xml to DB.");
            }

            // With doInsert, a new printer gets CreateDefaultPrinterCali twice: once when pooled
            // and once after the write. Existing calibrations are not overwritten there, so the
            // second pass only adds what is still missing.
            if (doInsert)
            {
                CreateDefaultPrinterCali(printer);
            }

            // Other listeners are told that printers changed once the database write has
            // succeeded.
            StatusSession session = new StatusSession();
            session.SignalPrinterChanges();

            // These checks come after the write, so an empty paper type is stored first and only
            // then reported as an error.
            XmlDocument document = new XmlDocument();
            document.LoadXml(strXml);
            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Failed to process printer Xml."));
                return QuarorioResultFactory.GetCustomError("Internal Error: Failed to process printer Xml.");
            }
            if (root.FirstChild == null)
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: Failed to process printer Xml."));
                return QuarorioResultFactory.GetCustomError("Internal Error: Failed to process printer Xml.");
            }
            if (printer.Media.PaperType == Guid.Empty)
            {
                Trace(TraceLevels.Error, string.Format("{0}.SetPrinterIntern(): {1}", GetType().FullName, "Internal Error: invalid paper ID for printer."));
                return QuarorioResultFactory.GetCustomError("Internal Error: invalid paper ID for printer.");
            }
            return QuarorioResultFactory.GetSuccess();
        }

        void OnPrinterErrorStateChanged(object sender, PrinterErrorMessageEventArgs e)
        {
            try
            {
                if (PrinterErrorStateChanged != null)
                {
                    PrinterErrorStateChanged(sender, e);
                }
            }
            catch (Exception exc)
            {
                global::BasicTools.Logging.Logging.LogException(exc);
            }
        }

        /// <summary>
        /// As in OnPrinterErrorStateChanged, subscriber exceptions are logged and not rethrown. The
        /// sender is the pool itself or the printer whose quality changed.
        /// </summary>
        void OnNetworkQualityChanged(object sender, EventArgs e)
        {
            try
            {
                if (NetworkQualityChanged != null)
                {
                    NetworkQualityChanged(sender, e);
                }
            }
            catch (Exception exc)
            {
                global::BasicTools.Logging.Logging.LogException(exc);
            }
        }

        public bool Contains(Guid printerID)
        {
            lock (_printers)
            {
                return _printers.ContainsKey(printerID);
            }
        }

        /// <summary>
        /// Loads a printer calibration, custom ones included, and copies its outdated flag into the
        /// printer's NeedsCalibration. The printer is written back only when the flag actually
        /// changes; otherwise success is returned without a database write.
        /// </summary>
        public IQuarorioResult UpdatePrinterCali(Guid printerCaliID)
        {
            PrinterCali printerCali = null;

            IQuarorioResult result = _printerPoolEnvironment.PrinterCalibrationPool.GetPrinterCaliOrCustom(printerCaliID, out printerCali);
            if (!result.Succeeded || printerCali == null)
            {
                return result;
            }

            PrinterBase printer = GetPrinter(printerCali.Printer);
            if (printer == null)
            {
                return QuarorioResultFactory.GetCustomError("Printer not found or empty id");
            }

            if (printer.CurrentPrintmodeConfigurationForCaliset.NeedsCalibration != printerCali.CalibrationOutdated)
            {
                printer.CurrentPrintmodeConfigurationForCaliset.NeedsCalibration = printerCali.CalibrationOutdated;
                return SetPrinterIntern(printer, true);
            }

            return QuarorioResultFactory.GetSuccess();
        }

        #endregion Private Methodes
    }
}//namespace
