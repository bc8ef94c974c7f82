using System.Collections.Generic;
using CPTools.Pools.Base;
using CPTools.Pools.Pools;
using CPTools.ProductInfo;
using QUARORIO.Caching;
using QUARORIO.CP.ICCDefaults;
using QUARORIO.CP.Printer;
using QUARORIO.CP.Remote;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Util;
using QUARORIO.Util.Interfaces;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The system object: creates the database and the pools in the order their dependencies
    /// need, and hands them to the code under the names it reads.
    /// </summary>
    public class CPSystem : ICPSystem, ISystemPools
    {
        /// <summary>
        /// The database exists from the start, so that rows can be put in before the pools load.
        /// </summary>
        public CPSystem()
        {
            SystemDB = new CPDatabase();
        }

        public ICPDatabase SystemDB { get; private set; }

        public ISystemPools SystemPools => this;

        public IInfoTablePool InfoTablePool { get; private set; }

        public IUnitPool Units { get; private set; }

        public IPaperPool PaperPool { get; private set; }

        public IProductInfo ProductInfo { get; private set; }

        public IPathTranslate PathTranslator { get; private set; }

        public ICPSystemDefaults SystemDefaults { get; private set; }

        public ImagePlacement ImagePlacement { get; private set; }

        public IRemoteSitePool RemoteSitePool { get; private set; }

        public IMeasurementDevicePool MeasurementDevices { get; private set; }

        public ICP05EmailSettings EmailSettings { get; private set; }

        public ICP05SendingProofJobsSettings SendingProofJobsSettings { get; private set; }

        public ICP05ReceivingProofJobsSettings ReceivingProofJobsSettings { get; private set; }

        public IPrinterTypePool PrinterTypePool { get; private set; }

        /// <summary>
        /// The printer types' and printers' paper settings, handed to the printer pools'
        /// environments.
        /// </summary>
        public IPrinterPaperPool PrinterPaperPool { get; private set; }

        private PrinterTypePoolInitializerFrontend _printerTypePoolInitializer;

        private PrinterTypePaperUpdateOnFirstStart _printerTypePaperUpdate;

        public void Start()
        {
            ProductInfo = new ProductInfoProvider();
            PathTranslator = new PathTranslator();
            InfoTablePool = new InfoTablePool(SystemDB.DBCommon);
            ImagePlacement = new ImagePlacement();
            // The printer models load in the background while the other pools start.
            _printerTypePoolInitializer = new PrinterTypePoolInitializerFrontend(SystemDB, ProductInfo);

            // Init reads the RIP and ICC defaults and writes through SystemDefaults, so both are
            // set first and SystemDefaults is this same object.
            CPSystemDefaults defaults = new CPSystemDefaults(SystemDB, PathTranslator, ProductInfo);
            defaults.RipProperties = new RipProperties();
            defaults.ICCDefaults = new ICCDefaultSettings();
            SystemDefaults = defaults;
            defaults.Init(this);

            Units = new UnitPool(SystemDefaults);
            PaperPool = new PaperPool(SystemDB, Units, SystemDefaults.DefaultUnit);

            // The printer-paper pool and the printer-type pool need each other: the first loads
            // its rows, the second starts with it, then the first builds its indexes.
            PrinterPaperPool printerPaperPool = new PrinterPaperPool(SystemDB);
            printerPaperPool.PreInit(PaperPool);
            PrinterTypePoolEnvironment printerTypes = new PrinterTypePoolEnvironment(SystemDB, ProductInfo, Units);
            printerTypes.PaperPool = PaperPool;
            printerTypes.PrinterPaperPool = printerPaperPool;
            PrinterTypePool = new PrinterTypePool(printerTypes, _printerTypePoolInitializer);
            printerPaperPool.Init(PaperPool, PrinterTypePool);
            PrinterPaperPool = printerPaperPool;
            _printerTypePaperUpdate = PrinterTypePaperUpdateOnFirstStart.StartIfNeeded(PrinterTypePool, (IDbInfoDetails)SystemDB);

            RemoteSitePool = new RemoteSitePool(SystemDB.DBCommon);
            MeasurementDevices = MeasurementDevicePool.Create(SystemDB);

            EmailSettings = new CP05EmailBase(SystemDB.DBCommon, ProductInfo);
            EmailSettings.Init();
            SendingProofJobsSettings = new CP05SendingProofJobsSettings(SystemDB.DBCommon, ProductInfo);
            SendingProofJobsSettings.Init();
            ReceivingProofJobsSettings = new CP05ReceivingProofJobsSettings(SystemDB.DBCommon);
            ReceivingProofJobsSettings.Init();
        }

        /// <summary>
        /// One line for each part the system loaded.
        /// </summary>
        public List<string> Describe()
        {
            List<string> lines = new List<string>();
            lines.Add("Database: in memory");
            lines.Add("System settings: length unit " + SystemDefaults.DefaultUnit + ", job cleanup " + SystemDefaults.JobCleanupMode);
            lines.Add("Papers: " + PaperPool.GetAllActivatedPaperIDs().Count + " activated types, " + PaperPool.GetAllPaperSizeSettings().Length + " sizes");
            lines.Add("Printer types: " + PrinterTypePool.GetFilteredPrinterTypeIds(PrinterTypeFilter.ALL, false).Count + " models, "
                + PrinterTypePool.GetActivatedFilteredPrinterTypeIds(PrinterTypeFilter.ALL).Count + " activated, "
                + (PrinterTypePool.HasAvailablePrinterLicenses ? "licensed" : "no printer licence"));
            lines.Add("Printer papers: " + PrinterPaperPool.GetAllAdvancedPaperSettings().Length + " printer-type papers");
            lines.Add("Remote sites: " + RemoteSitePool.GetAllRemoteSites().Length);
            lines.Add("Measurement devices: " + MeasurementDevices.GetAllMeasurementDevices().Count);
            lines.Add("Proof-job mail: " + (EmailSettings.IsValidEmailSettings ? "SMTP server " + EmailSettings.SmtpServer : "not set up"));
            return lines;
        }

        public void Shutdown()
        {
            if (_printerTypePaperUpdate != null)
                _printerTypePaperUpdate.Dispose();
            if (_printerTypePoolInitializer != null)
                _printerTypePoolInitializer.Dispose();
            CPSystemDefaults defaults = SystemDefaults as CPSystemDefaults;
            if (defaults != null)
                defaults.CleanUp();
        }
    }
}
