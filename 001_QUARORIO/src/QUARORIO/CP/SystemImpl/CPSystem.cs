using System.Collections.Generic;
using System.IO;
using CPTools.Pools.Base;
using CPTools.Pools.Boundaries;
using CPTools.Pools.ContainerServer.System;
using CPTools.Pools.Pools;
using CPTools.ProductInfo;
using QUARORIO.CP.CaliContainers;
using QUARORIO.Caching.Interfaces;
using QUARORIO.Caching;
using QUARORIO.CP.ICCDefaults;
using QUARORIO.CP.JobTemplate;
using QUARORIO.CP.Printer;
using QUARORIO.CP.Remote;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CP.Validation;
using QUARORIO.CP.Validation.Interfaces;
using QUARORIO.CPInterop;
using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.Interfaces.ConversionRules;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.JobTemplate;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Cz.ContainerServer;
using QUARORIO.Cz.Publisher.Communicator;
using QUARORIO.Db;
using QUARORIO.Shared.Tools.ExportImportTool;
using QUARORIO.BasicTools;
using QUARORIO.Util;
using QUARORIO.Util.Interfaces;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The system object: creates the database and the pools in the order their dependencies
    /// need, and hands them to the code under the names it reads.
    /// </summary>
    public class CPSystem : ICPSystem, IVisitorSystem, ISystemPools, IWorkflowPools, IWorkflowSystem, IExportImportSystem
    {
        /// <summary>
        /// The database exists from the start, so that rows can be put in before the pools load.
        /// </summary>
        public CPSystem()
        {
            _database = new CPDatabase();
            SystemDB = _database;
            UpdatesCollector = _database.UpdatesCollector;
        }

        private readonly CPDatabase _database;

        public ICPDatabase SystemDB { get; private set; }

        /// <summary>
        /// The database's change notifications.
        /// </summary>
        public IUpdatesCollector UpdatesCollector { get; private set; }

        public IPrinterCalibrationPool PrinterCalibrationPool { get; private set; }

        public ISystemPools SystemPools => this;

        public IWorkflowPools WorkflowPools => this;

        public IVisitorSystem VisitorSystem => this;

        /// <summary>
        /// The colour engine the standards' and calibration sets' profiles are read with.
        /// </summary>
        public IInterop Interop { get; private set; }

        /// <summary>
        /// Puts in place the missing files of the entities being activated.
        /// </summary>
        public IFileLoadService FileLoadService { get; private set; }

        /// <summary>
        /// Activates, deactivates and checks the entities of every pool.
        /// </summary>
        public IEntityActivation EntityActivation { get; private set; }

        /// <summary>
        /// The update entries: found, pending, installed and history.
        /// </summary>
        public IEntityUpdateItemPool EntityUpdateItemPool { get; private set; }

        /// <summary>
        /// Writes entities into export packages and reads them back.
        /// </summary>
        public IExportImportEngine ExportImportEngine { get; private set; }

        /// <summary>
        /// What the update searches, imports and installs work with.
        /// </summary>
        public IFileLoadServiceEnv FileLoadServiceEnv { get; private set; }

        /// <summary>
        /// Checks jobs before they are sent.
        /// </summary>
        public IValidationSystem ValidationSystem { get; private set; }

        /// <summary>
        /// Sends the jobs of remote proofing to their remote sites.
        /// </summary>
        public IRemoteService RemoteService { get; private set; }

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

        public ICaliContainerPool CaliContainers { get; private set; }

        public IStandardPool StdPool { get; private set; }

        public ISpotColorPool SpotColorPool { get; private set; }

        /// <summary>
        /// Reads the spot-colour database files.
        /// </summary>
        public IDb3Connector Db3Connector { get; private set; }

        public ISpotColorCache SpotColorCache { get; private set; }

        public ISpotSetCache SpotSetCache { get; private set; }

        public ICP05SendingProofJobsSettings SendingProofJobsSettings { get; private set; }

        public ICP05ReceivingProofJobsSettings ReceivingProofJobsSettings { get; private set; }

        public IJobAccessor JobAccessor { get; private set; }

        public IPrinterPool PrinterPool { get; private set; }

        public IJobTemplatePool JobTemplatePool { get; private set; }

        public IRuleSetTemplatePool RuleSetTemplatePool { get; private set; }

        public IEntityConversionPool EntityConversionPool { get; private set; }

        public IPrinterTypePool PrinterTypePool { get; private set; }

        /// <summary>
        /// The printer types' and printers' paper settings, handed to the printer pools'
        /// environments.
        /// </summary>
        public IPrinterPaperPool PrinterPaperPool { get; private set; }

        private PrinterTypePoolInitializerFrontend _printerTypePoolInitializer;

        private PrinterTypePaperUpdateOnFirstStart _printerTypePaperUpdate;

        /// <summary>
        /// Connects to the OpenColor servers with the system settings.
        /// </summary>
        public IOpenColorService OpenColorService { get; private set; }

        /// <summary>
        /// The OpenColor service of the job workflow.
        /// </summary>
        public IJobOpenColorService JobOpenColorService { get; private set; }

        /// <summary>
        /// The OpenColor service of the job workflow that keeps one connection to each server.
        /// </summary>
        public IJobOpenColorService WFMultiOpenColorService { get; private set; }

        /// <summary>
        /// The client of the CoZone container server, at the address of the CoZone settings.
        /// </summary>
        public ICzContainerServerSystem ContainerServerSystem { get; private set; }

        public void Start()
        {
            ProductInfo = new ProductInfoProvider();
            Interop = new ColorEngineInterop();
            PathTranslator = new PathTranslator(SystemDB.DBCommon);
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

            CaliContainers = new CaliContainerPool(SystemDB);

            // The printer-paper pool and the printer-type pool need each other: the first loads
            // its rows, the second starts with it, then the first builds its indexes.
            PrinterPaperPool printerPaperPool = new PrinterPaperPool(SystemDB);
            printerPaperPool.PreInit(PaperPool);
            PrinterTypePoolEnvironment printerTypes = new PrinterTypePoolEnvironment(SystemDB, ProductInfo, Units);
            printerTypes.PaperPool = PaperPool;
            printerTypes.PrinterPaperPool = printerPaperPool;
            printerTypes.CaliContainerPool = CaliContainers;
            printerTypes.Interop = Interop;
            PrinterTypePool = new PrinterTypePool(printerTypes, _printerTypePoolInitializer);
            printerPaperPool.Init(PaperPool, PrinterTypePool);
            PrinterPaperPool = printerPaperPool;
            _printerTypePaperUpdate = PrinterTypePaperUpdateOnFirstStart.StartIfNeeded(PrinterTypePool, (IDbInfoDetails)SystemDB);
            // Once started, the database's media count as synced to its version: the next start
            // on the same file is no first start.
            if (_printerTypePaperUpdate != null)
                _database.DbWfSyncVersion = _database.DbVersion;

            RemoteSitePool = new RemoteSitePool(SystemDB.DBCommon);
            MeasurementDevices = MeasurementDevicePool.Create(SystemDB);

            EmailSettings = new CP05EmailBase(SystemDB.DBCommon, ProductInfo);
            EmailSettings.Init();
            SendingProofJobsSettings = new CP05SendingProofJobsSettings(SystemDB.DBCommon, ProductInfo);
            SendingProofJobsSettings.Init();
            ReceivingProofJobsSettings = new CP05ReceivingProofJobsSettings(SystemDB.DBCommon);
            ReceivingProofJobsSettings.Init();

            // The printers load with licence checks on, their calibrations follow, and the
            // print-action pool starts with the jobs that are ready.
            PrinterCalibrationPool = new PrinterCalibrationPool(SystemDB);
            CPPrinterPoolEnvironment printers = new CPPrinterPoolEnvironment(SystemDB, ProductInfo, SystemDefaults, Units);
            printers.PaperPool = PaperPool;
            printers.PrinterTypePool = PrinterTypePool;
            printers.PrinterPaperPool = PrinterPaperPool;
            printers.CaliContainerPool = CaliContainers;
            printers.PrinterCalibrationPool = PrinterCalibrationPool;
            printers.UpdatesCollector = UpdatesCollector;
            PrinterPool = new PrinterPool(printers, true, new LabelsTool(), true);
            // The printer-type pool's printer search finds the printers this pool discovers.
            printerTypes.PrinterPool = PrinterPool;
            PrinterPool.InitPrinterConnections();
            PrinterClientSubsystemComposer.InitPrinterDriverFactory();
            PrinterClientSubsystemComposer.CreateActionPool(_database, _database);
            PrinterClientSubsystemComposer.StartActionPool(PrinterPool, UpdatesCollector);

            StdPool = new StandardPool(new StandardPoolEnvironment(SystemDB, CaliContainers, PrinterPool));
            SpotColorPoolEnvironment spotColors = new SpotColorPoolEnvironment(SystemDB, ProductInfo, _database.UpdatesCollector);
            spotColors.CaliContainerPool = CaliContainers;
            spotColors.PaperPool = PaperPool;
            spotColors.PrinterTypePool = PrinterTypePool;
            spotColors.PrinterPool = PrinterPool;
            SpotColorPool = new SpotColorPool(spotColors);
            Db3Connector = new Db3Connector();
            SpotColorCache = CPTools.Pools.Boundaries.SpotColorCache.Create();
            SpotSetCache = CPTools.Pools.Boundaries.SpotSetCache.Create(Db3Connector);

            JobAccessor = new JobAccessor();
            InstallDefaultJobTemplates();
            JobTemplatePool = new JobTemplatePool(SystemDB, SystemDefaults, PathTranslator);
            RuleSetTemplatePool = new RuleSetTemplatePool();
            EntityConversionPool = new EntityConversionPool(SystemDB);

            string appData = SoftwareSuiteEnvironment.GetAppDataPathForSuite();
            FileLoadService = new FileLoadService(appData);
            EntityActivation = new EntityActivation(VisitorSystem, FileLoadService);
            EntityUpdateItemPool = new EntityUpdateItemPool(SystemDB.Entities.EntityUpdateItem);
            ExportImportEngine = new ExportImportEngine(appData, SystemPools);
            FileLoadServiceEnv = new FileLoadServiceEnv(appData, SystemPools, SystemDB.DBCommon,
                EntityActivation, EntityUpdateItemPool, ExportImportEngine);
            ValidationSystem = new ValidationSystem();
            RemoteService = new ColorProofRemoteService(this);
            ContainerServerSystem = new CzContainerServerSystem(_database);
            ContainerServerSystem.Init(new CzCommunicator(new CzChannelFactory()), ProductInfo, SystemDefaults, UpdatesCollector);

            OpenColorService = new OpenColorService(SystemDefaults, ProductInfo.UintSerNumber, SystemDB.DBCommon);
            JobOpenColorService = new OpenColorJobManagerService(this, SystemDefaults);
            WFMultiOpenColorService = new OpenColorWFMultiService(this, SystemDefaults);
        }

        /// <summary>
        /// The default job templates ship inside the program; the file the settings name for them
        /// is written from there when it is missing.
        /// </summary>
        private void InstallDefaultJobTemplates()
        {
            object setting;
            string path = string.Empty;
            PathType type = PathType.CPAppData;
            if (SystemDefaults.GetAppConfigObject("DefaultJobTemplates", out setting)
                && PathTranslator.TranslateToAbsolutePath((string)setting, ref path, ref type) && !File.Exists(path))
            {
                using (Stream shipped = typeof(CPSystem).Assembly.GetManifestResourceStream("QUARORIO.CP.JobTemplate.DefaultJobTemplates.xml"))
                using (FileStream file = File.Create(path))
                    shipped.CopyTo(file);
            }
        }

        /// <summary>
        /// One line for each part the system loaded.
        /// </summary>
        public List<string> Describe()
        {
            List<string> lines = new List<string>();
            lines.Add("Database: " + _database.DatabaseFile);
            lines.Add("System settings: length unit " + SystemDefaults.DefaultUnit + ", job cleanup " + SystemDefaults.JobCleanupMode);
            lines.Add("Papers: " + PaperPool.GetAllActivatedPaperIDs().Count + " activated types, " + PaperPool.GetAllPaperSizeSettings().Length + " sizes");
            lines.Add("Printer types: " + PrinterTypePool.GetFilteredPrinterTypeIds(PrinterTypeFilter.ALL, false).Count + " models, "
                + PrinterTypePool.GetActivatedFilteredPrinterTypeIds(PrinterTypeFilter.ALL).Count + " activated, "
                + (PrinterTypePool.HasAvailablePrinterLicenses ? "licensed" : "no printer licence"));
            lines.Add("Printer papers: " + PrinterPaperPool.GetAllAdvancedPaperSettings().Length + " printer-type papers");
            lines.Add("Printers: " + PrinterPool.GetAllPrinters().Length + " installed");
            lines.Add("Remote sites: " + RemoteSitePool.GetAllRemoteSites().Length);
            lines.Add("Measurement devices: " + MeasurementDevices.GetAllMeasurementDevices().Count);
            lines.Add("Proof-job mail: " + (EmailSettings.IsValidEmailSettings ? "SMTP server " + EmailSettings.SmtpServer : "not set up"));
            lines.Add("Job templates: default template " + (string.IsNullOrEmpty(JobTemplatePool.GetJobTemplateParams(JobTemplateIDs.DefaultJobTID)) ? "missing" : "loaded"));
            lines.Add("Rule-set templates: " + RuleSetTemplatePool.GetAllRuleSetTemplates().Count);
            lines.Add("Entity conversion rules: " + EntityConversionPool.GetAllConversionRules().Count);
            lines.Add("Calibration sets: " + CaliContainers.Get().Count + ", " + CaliContainers.GetActivatedCalisets().Count + " activated");
            lines.Add("Proof standards: " + StdPool.GetDetail().Count + " details");
            lines.Add("Spot colours: " + SpotColorPool.GetDetail().Count + " details");
            lines.Add("Update entries: " + EntityUpdateItemPool.GetAllEntityUpdateItems().Count + ", "
                + EntityUpdateItemPool.GetPendingEntityUpdateItems(true).Count + " pending");
            string containerServer = ContainerServerSystem.GetCoZoneSettings().CoZoneContainerServerName;
            lines.Add("CoZone container server: " + (string.IsNullOrEmpty(containerServer) ? "not set" : containerServer));
            lines.Add("OpenColor server: " + (string.IsNullOrEmpty(SystemDefaults.SyncOpenColorServer) ? "not set" : SystemDefaults.SyncOpenColorServer));
            return lines;
        }

        public void Shutdown()
        {
            if (ContainerServerSystem != null)
                ContainerServerSystem.Dispose();
            PrinterClientSubsystemComposer.Shutdown();
            if (PrinterPool != null)
            {
                PrinterPool.Shutdown();
                PrinterPool.StopNetworkDiscoveryService();
            }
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
