/*
 * Holds the settings for FTP job download, hotfolder job import and imported-job handling, loads
 * them from an IDbCommon store when Init runs, and writes each change back under the
 * "ExportImport" section. The property setters carry display attributes for a settings screen.
 * Each setter stores a field and starts a save on a new worker thread, and the FTP and hotfolder
 * setters also raise change events. The Update* methods assign fields in bulk and start the same
 * saves, but raise no events. SaveSettingsToDb maps a property name to its store key and runs
 * under one lock, so save threads write one at a time. Each hot folder has Passwords.txt and
 * Errors.txt paths derived from it, and these are recomputed whenever the folder is assigned.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using BasicTools.Logging;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.Tools;
using QUARORIO.Tools.Attributes;
using QUARORIOLocRes = QUARORIO.Localized.Resources.Properties.Resources;
using IDbCommon = QUARORIO.Db.IDbCommon;

namespace QUARORIO.CP.Remote
{
    /// <summary>
    /// ComVisible(false) keeps this class out of COM type exposure, even if its assembly is marked
    /// COM-visible.
    /// </summary>
    [ComVisible(false)]
    public class CP05ReceivingProofJobsSettings : ICP05ReceivingProofJobsSettings
    {
        #region Declarations
        /// <summary>
        /// Every read in LoadSettingsFromDB and every write in SaveSettingsToDb goes through this
        /// store, always under the "ExportImport" section. The constructor sets it, and nothing
        /// else reassigns it.
        /// </summary>
        private IDbCommon _dbCommon;

        /// <summary>
        /// Persisted under the store key "FtpDownloadStartService", not under the property name.
        /// SaveSettingsToDb and LoadSettingsFromDB both use that key, so a rename must change both.
        /// </summary>
        private bool _automatedJobImportFromFtp;
        private string _ftpDownloadServerUrl = string.Empty;
        /// <summary>
        /// The defaults 21 here and 3 for retries below stay in effect when the store has no value,
        /// or has text that does not parse as an invariant-culture integer.
        /// </summary>
        private int _ftpDownloadPort = 21;
        private string _ftpDownloadUserName = string.Empty;
        private string _ftpDownloadPassword = string.Empty;
        private int _ftpDownloadNumberOfRetries = 3;
        private string _ftpDownloadTargetDir = string.Empty;
        /// <summary>
        /// UpdateFtpDownloadPasswordAndErrorFilePath derives both file paths below from this
        /// folder. Whenever this field changes, that method must run, or the files keep pointing
        /// into the old folder.
        /// </summary>
        private DirectoryInfo _ftpDownloadHotFolderPath;
        private FileInfo _ftpDownloadHotFolderPasswordFilePath;
        private FileInfo _ftpDownloadHotFolderErrorsFilePath;
        private bool _ftpDeleteJobAfterDownload;

        /// <summary>
        /// Persisted under "ImportWithHotFolder", and the folder below under "HotFolderPath". These
        /// store keys differ from the property names.
        /// </summary>
        private bool _importJobWithHotFolder;
        private DirectoryInfo _importHotFolderPath;
        private DirectoryInfo _defaultBackupFolderPath;
        /// <summary>
        /// Derived from _importHotFolderPath by UpdatePasswordAndErrorFilePath, in the same way as
        /// the FTP file paths.
        /// </summary>
        private FileInfo _importHotFolderPasswordFilePath;
        private FileInfo _importHotFolderErrorsFilePath;

        /// <summary>
        /// Kept when the stored text is missing or empty, or when
        /// QUARORIOEnumConverter.GetEnumValue returns null for it.
        /// </summary>
        private ImportBigPaperSizeJobHandlings _importJobsWithBigPaperSize = ImportBigPaperSizeJobHandlings.ApplyFitToPage;
        private bool _putImportedRemoteProofJobsOnHeld;

        /// <summary>
        /// Shared by all worker threads that SaveSettingsToDbFromThread starts, so only one of them
        /// calls WriteDbInfo at a time.
        /// </summary>
        private object _syncDbWrite = new object();
        #endregion

        #region Events
        /// <summary>
        /// Raised by every setter in the FTP group after its save thread has started. The
        /// UpdateJobImportFtp* methods write the fields directly and do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> AutomatedJobImportFromFtpChanged;

        /// <summary>
        /// Raised only by the ImportJobWithHotFolder and ImportHotFolderPath setters, and only when
        /// their value changed. DefaultBackupFolderPath never raises it.
        /// </summary>
        public event EventHandler<EventArgs> AutomatedJobImportChanged;

        /// <summary>
        /// Event invoked when the Edit button from Dongle Serial Number parameter is clicked in Devices Settings screen
        /// </summary>
        public event EventHandler<EventArgs> DongleSerialNumbersEditInvoked;

        #endregion

        #region Properties
        #region FTP Download Settings
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("Automated Job Import from FTP", "Job Import FTP Settings", "Select to start downloading of jobs from FTP server.",
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "AutomatedJobImportfromFTPJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "AutomatedJobImportfromFTPJobImportFTPSettingsDescription",
                    Priority = 10)]
        public bool AutomatedJobImportFromFtp
        {
            get { return _automatedJobImportFromFtp; }
            set
            {
                // Because of this equality check, assigning the current value neither saves nor
                // raises the event. The string and int FTP setters below do both on every
                // assignment.
                if (_automatedJobImportFromFtp != value)
                {
                    _automatedJobImportFromFtp = value;
                    // The save runs on a worker before the event fires. A handler sees the new
                    // field value, but cannot assume the store already holds it.
                    SaveSettingsToDbFromThread("AutomatedJobImportFromFtp");
                    AutomatedJobImportFromFtpChangedMethod();
                }
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download Server URL", "Job Import FTP Settings", "FTP server URL for jobs download.", Priority = 9,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadServerURLJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadServerURLJobImportFTPSettingsDescription")]
        public string FtpDownloadServerUrl
        {
            get { return _ftpDownloadServerUrl; }
            set
            {
                // There is no equality check here: each assignment, even of identical text, starts
                // a save thread and raises AutomatedJobImportFromFtpChanged.
                _ftpDownloadServerUrl = value;
                SaveSettingsToDbFromThread("FtpDownloadServerUrl");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download Port", "Job Import FTP Settings", "FTP port for jobs download.", Priority = 8,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadPortJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadPortJobImportFTPSettingsDescription",
                    ContainsDefaultValue = true)]
        public int FtpDownloadPort
        {
            get { return _ftpDownloadPort; }
            set
            {
                // Any int is accepted and saved without a range check, so 0 or a negative port is
                // stored as given.
                _ftpDownloadPort = value;
                SaveSettingsToDbFromThread("FtpDownloadPort");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download User Name", "Job Import FTP Settings", "FTP user name for jobs download.", Priority = 7,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadUserNameJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadUserNameJobImportFTPSettingsDescription")]
        public string FtpDownloadUserName
        {
            get { return _ftpDownloadUserName; }
            set
            {
                _ftpDownloadUserName = value;
                SaveSettingsToDbFromThread("FtpDownloadUserName");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download Password", "Job Import FTP Settings", "FTP password for jobs download.", Priority = 6,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadPasswordJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadPasswordJobImportFTPSettingsDescription",
                    MaskPassword = true)]
        public string FtpDownloadPassword
        {
            get { return _ftpDownloadPassword; }
            set
            {
                _ftpDownloadPassword = value;
                SaveSettingsToDbFromThread("FtpDownloadPassword");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download Number of Retries", "Job Import FTP Settings", "FTP number of retries for jobs download.", Priority = 5,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadNumberOfRetriesJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadNumberOfRetriesJobImportFTPSettingsDescription",
                    ContainsDefaultValue = true)]
        public int FtpDownloadNumberOfRetries
        {
            get { return _ftpDownloadNumberOfRetries; }
            set
            {
                // As with the port, any int is accepted here, including 0 or a negative count.
                _ftpDownloadNumberOfRetries = value;
                SaveSettingsToDbFromThread("FtpDownloadNumberOfRetries");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("FTP Download Target Directory", "Job Import FTP Settings", "FTP target directory for jobs download.", Priority = 4,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "FTPDownloadTargetDirectoryJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "FTPDownloadTargetDirectoryJobImportFTPSettingsDescription")]
        public string FtpDownloadTargetDir
        {
            get { return _ftpDownloadTargetDir; }
            set
            {
                // The value is normalized before it is stored, so the getter returns the cleaned
                // form: " in\ box/ jobs" becomes "in/box/jobs". The value must be non-null,
                // because CheckFtpDownloadTargetDirPath calls TrimStart on it.
                _ftpDownloadTargetDir = CheckFtpDownloadTargetDirPath(value);
                SaveSettingsToDbFromThread("FtpDownloadTargetDir");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("Download from FTP HotFolder", "Job Import FTP Settings", "Hotfolder for automatic import of jobs downloaded from FTP server.", Priority = 3,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "DownloadFromFTPHotFolderJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "DownloadFromFTPHotFolderJobImportFTPSettingsDescription")]
        public DirectoryInfo FtpDownloadHotFolderPath
        {
            get { return _ftpDownloadHotFolderPath; }
            set
            {
                // DirectoryInfo does not overload !=, so this compares references. A new instance
                // for the same path still counts as a change and is saved again.
                if (_ftpDownloadHotFolderPath != value)
                {
                    _ftpDownloadHotFolderPath = value;
                    // The derived file paths are refreshed before the save and the event, so
                    // handlers read paths that match the new folder. This call reads FullName, so
                    // the value must be non-null.
                    UpdateFtpDownloadPasswordAndErrorFilePath();

                    SaveSettingsToDbFromThread("FtpDownloadHotFolderPath");
                    AutomatedJobImportFromFtpChangedMethod();
                }
            }
        }
        [QUARORIOEnumGroup("Job Import FTP Settings", Priority = 10)]
        [QUARORIODisplay("Delete Job from FTP After Download", "Job Import FTP Settings", "Select to delete job from FTP server after downloading.", Priority = 2,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "DeleteJobFromFTPAfterDownloadJobImportFTPSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportFTPSettings",
                    DisplayDescriptionSearchValue = "DeleteJobFromFTPAfterDownloadJobImportFTPSettingsDescription")]
        public bool FtpDeleteJobAfterDownload
        {
            get { return _ftpDeleteJobAfterDownload; }
            set
            {
                _ftpDeleteJobAfterDownload = value;
                SaveSettingsToDbFromThread("FtpDeleteJobAfterDownload");
                AutomatedJobImportFromFtpChangedMethod();
            }
        }
        /// <summary>
        /// Read-only. It changes only through UpdateFtpDownloadPasswordAndErrorFilePath, and stays
        /// null until a folder has been assigned, loaded or defaulted.
        /// </summary>
        public FileInfo FtpDownloadHotFolderPasswordFilePath
        {
            get { return _ftpDownloadHotFolderPasswordFilePath; }
        }
        public FileInfo FtpDownloadHotFolderErrorsFilePath
        {
            get { return _ftpDownloadHotFolderErrorsFilePath; }
        }
        #endregion

        #region Import Hotfolder Settings
        [QUARORIOEnumGroup("Job Import Hotfolder Settings", Priority = 11)]
        [QUARORIODisplay("Automated Job Import via Hotfolder", "Job Import Hotfolder Settings", "Import job with hotfolder.", Priority = 10,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "AutomatedJobImportViaHotfolderJobImportHotfolderSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportHotfolderSettings",
                    DisplayDescriptionSearchValue = "AutomatedJobImportViaHotfolderJobImportHotfolderSettingsDescription")]
        public bool ImportJobWithHotFolder
        {
            get { return _importJobWithHotFolder; }
            set
            {
                if (_importJobWithHotFolder != value)
                {
                    _importJobWithHotFolder = value;
                    SaveSettingsToDbFromThread("ImportJobWithHotFolder");
                    OnAutomatedJobImportChanged();
                }
            }
        }
        [QUARORIOEnumGroup("Job Import Hotfolder Settings", Priority = 11)]
        [QUARORIODisplay("Job Import HotFolder", "Job Import Hotfolder Settings", "Import hotfolder.", Priority = 9,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "JobImportHotFolderJobImportHotfolderSettingsDisplayName",
                    CategoryNameSearchValue = "JobImportHotfolderSettings",
                    DisplayDescriptionSearchValue = "JobImportHotFolderJobImportHotfolderSettingsDescription")]
        public DirectoryInfo ImportHotFolderPath
        {
            get { return _importHotFolderPath; }
            set
            {
                // This is a reference comparison, as with the FTP hot folder. A new instance for
                // the same path is treated as a change.
                if (_importHotFolderPath != value)
                {
                    _importHotFolderPath = value;
                    // Recomputes the Passwords.txt and Errors.txt paths inside the new folder
                    // before saving, so ImportHotFolderPasswordFilePath and
                    // ImportHotFolderErrorsFilePath follow the folder.
                    UpdatePasswordAndErrorFilePath();

                    SaveSettingsToDbFromThread("ImportHotFolderPath");
                    OnAutomatedJobImportChanged();
                }
            }
        }

        [QUARORIOEnumGroup("Job Import Hotfolder Settings", Priority = 11)]
        [QUARORIODisplay("Default Backup Folder", "Job Import Hotfolder Settings", "When the backup folder of the imported job does not exist the Default Backup Folder will be used.", Priority = 8,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "DefaultBackupFolderPathDisplayName",
                    CategoryNameSearchValue = "JobImportHotfolderSettings",
                    DisplayDescriptionSearchValue = "DefaultBackupFolderPathDescription")]
        public DirectoryInfo DefaultBackupFolderPath
        {
            get { return _defaultBackupFolderPath; }
            set
            {
                // This is a reference comparison, and a change only saves. It raises no event and
                // has no derived file paths to refresh.
                if (_defaultBackupFolderPath != value)
                {
                    _defaultBackupFolderPath = value;
                    SaveSettingsToDbFromThread("DefaultBackupFolderPath");
                }
            }
        }

        /// <summary>
        /// Read-only. It is null until the import hot folder is assigned, loaded or defaulted,
        /// because only UpdatePasswordAndErrorFilePath sets it.
        /// </summary>
        public FileInfo ImportHotFolderPasswordFilePath
        {
            get { return _importHotFolderPasswordFilePath; }
        }
        public FileInfo ImportHotFolderErrorsFilePath
        {
            get { return _importHotFolderErrorsFilePath; }
        }
        #endregion

        #region Import Job Handling
        [QUARORIOEnumGroup("Import Job Handling", Priority = 12)]
        [QUARORIODisplay("When importing Jobs with too big paper size", "Import Job Handling", "When importing Jobs with too big paper size.", Priority = 10,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "WhenImportintgJobsWithTooBigPaperSizeImportJobHandlingDisplayName",
                    CategoryNameSearchValue = "ImportJobHandling",
                    DisplayDescriptionSearchValue = "WhenImportintgJobsWithTooBigPaperSizeImportJobHandlingDescription")]
        public ImportBigPaperSizeJobHandlings ImportJobsWithBigPaperSize
        {
            get { return _importJobsWithBigPaperSize; }
            set
            {
                // There is no equality check, so every assignment saves. The value is stored as
                // the enum name and read back by name in LoadSettingsFromDB.
                _importJobsWithBigPaperSize = value;
                SaveSettingsToDbFromThread("ImportJobsWithBigPaperSize");
            }
        }

        [QUARORIOEnumGroup("Import Job Handling", Priority = 12)]
        [QUARORIOView("QuarorioCustomButtonViewControl", true, 150, "Name=ManageDongleSerialNumbers, IndentFromLeft=10, Text=Edit",
                    typeof(QUARORIOLocRes),
                    "CP05ReceivingProofJobsSettings_EditBtn_Text",
                    "CP05ReceivingProofJobsSettings_EditBtn_Text")]
        [QUARORIODisplay("Serial Number Protection", "Import Job Handling", "Serial Number Protection.", Priority = 9,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "DongleSerialNumberProtectionDisplayName",
                    CategoryNameSearchValue = "ImportJobHandling",
                    DisplayDescriptionSearchValue = "DongleSerialNumberProtectionDescription")]
        public string ManageDongleSerialNumbers
        {
            // This property holds no data: the getter always returns an empty string, and the
            // setter discards its value.
            get { return String.Empty; }
            set
            {
                // Any assignment raises DongleSerialNumbersEditInvoked, whatever the value.
                // Nothing is stored or saved.
                OnDongleSerialNumbersEditInvoked();
            }
        }

        [QUARORIOEnumGroup("Import Job Handling", Priority = 14)]
        [QUARORIODisplay("Put Imported Remote Proof Jobs on Held", "Import Job Handling", "Put all imported jobs on held state.", Priority = 8,
                    ResourceType = typeof(QUARORIOLocRes),
                    DisplayNameSearchValue = "PutImportedRemoteProofJobsOnHeld_ImportJobHandling_DisplayName",
                    CategoryNameSearchValue = "ImportJobHandling",
                    DisplayDescriptionSearchValue = "PutImportedRemoteProofJobsOnHeld_ImportJobHandling_Description")]
        public bool PutImportedRemoteProofJobsOnHeld
        {
            get { return _putImportedRemoteProofJobsOnHeld; }
            set
            {
                // Assigning the current value does nothing. A change saves but raises no event.
                if (_putImportedRemoteProofJobsOnHeld != value)
                {
                    _putImportedRemoteProofJobsOnHeld = value;
                    SaveSettingsToDbFromThread("PutImportedRemoteProofJobsOnHeld");
                }
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for CP05ReceivingProofJobsSettings class
        /// </summary>
        public CP05ReceivingProofJobsSettings(IDbCommon dbCommon)
        {
            // Only the store reference is kept here. Fields hold their initializer defaults, and
            // the derived file paths stay null, until Init loads the stored values.
            _dbCommon = dbCommon;
        }
        #endregion

        #region Public methods
        public void Init()
        {
            // Call this once after construction, before reading settings. It does not raise any
            // change event, even when loaded values differ from the defaults.
            LoadSettingsFromDB();
        }

        public void UpdateJobImportFtpSettings(
            bool automatedJobImportFromFtp,
            string ftpDownloadServerUrl,
            int ftpDownloadPort,
            string ftpDownloadUserName,
            string ftpDownloadPassword,
            int ftpDownloadNumberOfRetries,
            string ftpDownloadTargetDir,
            DirectoryInfo ftpDownloadHotFolderPath,
            bool ftpDeleteJobAfterDownload)
        {
            try
            {
                // A null folder disables automated FTP import, whatever the first argument says.
                // It falls back to DownloadedFilesFromFtp under the suite's app-data path.
                if (ftpDownloadHotFolderPath == null)
                {
                    _automatedJobImportFromFtp = false;
                    _ftpDownloadHotFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "DownloadedFilesFromFtp"));
                    UpdateFtpDownloadPasswordAndErrorFilePath();
                }
                else
                {
                    _automatedJobImportFromFtp = automatedJobImportFromFtp;
                    // Keeps a separate DirectoryInfo built from the caller's path, rather than the
                    // caller's instance.
                    _ftpDownloadHotFolderPath = new DirectoryInfo(ftpDownloadHotFolderPath.FullName);
                    UpdateFtpDownloadPasswordAndErrorFilePath();
                }

                // These fields are written directly, bypassing the property setters. No event is
                // raised, and the target directory is stored as given, without the normalization
                // done by CheckFtpDownloadTargetDirPath.
                _ftpDownloadServerUrl = ftpDownloadServerUrl;
                _ftpDownloadPort = ftpDownloadPort;
                _ftpDownloadUserName = ftpDownloadUserName;
                _ftpDownloadPassword = ftpDownloadPassword;
                _ftpDownloadNumberOfRetries = ftpDownloadNumberOfRetries;
                _ftpDownloadTargetDir = ftpDownloadTargetDir;
                _ftpDeleteJobAfterDownload = ftpDeleteJobAfterDownload;

                // Nine separate save threads start here. Each one writes its field's value as it
                // stands when that thread runs.
                SaveSettingsToDbFromThread("AutomatedJobImportFromFtp");
                SaveSettingsToDbFromThread("FtpDownloadServerUrl");
                SaveSettingsToDbFromThread("FtpDownloadPort");
                SaveSettingsToDbFromThread("FtpDownloadUserName");
                SaveSettingsToDbFromThread("FtpDownloadPassword");
                SaveSettingsToDbFromThread("FtpDownloadNumberOfRetries");
                SaveSettingsToDbFromThread("FtpDownloadTargetDir");
                SaveSettingsToDbFromThread("FtpDownloadHotFolderPath");
                SaveSettingsToDbFromThread("FtpDeleteJobAfterDownload");
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Fields assigned before the failure
                // keep their new values.
                Logging.LogException(ex);
            }
        }

        public void UpdateJobImportFtpFunctionality(bool automatedJobImportFromFtp)
        {
            try
            {
                // Writes the field directly, so AutomatedJobImportFromFtpChanged is not raised,
                // unlike the AutomatedJobImportFromFtp setter.
                _automatedJobImportFromFtp = automatedJobImportFromFtp;
                SaveSettingsToDbFromThread("AutomatedJobImportFromFtp");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        public void UpdateHotfolderSettings(bool importJobWithHotfolder, DirectoryInfo importHotfolderPath)
        {
            try
            {
                // A null path disables hotfolder import and falls back to ImportJob under the
                // app-data path. The flag argument is ignored in that case.
                if (importHotfolderPath == null)
                {
                    _importJobWithHotFolder = false;
                    _importHotFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ImportJob"));
                    UpdatePasswordAndErrorFilePath();
                }
                else
                {
                    _importJobWithHotFolder = importJobWithHotfolder;
                    _importHotFolderPath = new DirectoryInfo(importHotfolderPath.FullName);
                    UpdatePasswordAndErrorFilePath();
                }

                // Both saves run even when the path is unchanged. No AutomatedJobImportChanged
                // event is raised from this method.
                SaveSettingsToDbFromThread("ImportJobWithHotFolder");
                SaveSettingsToDbFromThread("ImportHotFolderPath");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// This overload handles only the default backup folder. A null path falls back to
        /// ImportJob_BackupFolder under the app-data path.
        /// </summary>
        public void UpdateHotfolderSettings(DirectoryInfo defaultBackupFolderPath)
        {
            try
            {
                if (defaultBackupFolderPath == null)
                {
                    _defaultBackupFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ImportJob_BackupFolder"));
                    UpdatePasswordAndErrorFilePath();
                }
                else
                {
                    _defaultBackupFolderPath = defaultBackupFolderPath;
                    _defaultBackupFolderPath = new DirectoryInfo(defaultBackupFolderPath.FullName);
                }

                // The backup folder is saved through a worker thread, like the other settings, and
                // no event is raised.
                SaveSettingsToDbFromThread("DefaultBackupFolderPath");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        public void UpdateJobImportFunctionality(bool importJobWithHotfolder)
        {
            try
            {
                // Sets the flag without an equality check or event, unlike the
                // ImportJobWithHotFolder setter.
                _importJobWithHotFolder = importJobWithHotfolder;
                SaveSettingsToDbFromThread("ImportJobWithHotFolder");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        public void UpdateImportJobHandling(ImportBigPaperSizeJobHandlings importJobsWithBigPaperSize, bool putImportedRemoteProofJobsOnHeld)
        {
            try
            {
                // Each of the two values gets its own save thread. Neither raises an event.
                _importJobsWithBigPaperSize = importJobsWithBigPaperSize;
                SaveSettingsToDbFromThread("ImportJobsWithBigPaperSize");

                _putImportedRemoteProofJobsOnHeld = putImportedRemoteProofJobsOnHeld;
                SaveSettingsToDbFromThread("PutImportedRemoteProofJobsOnHeld");
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads each value from "ExportImport". A missing key keeps the field's initializer
        /// default, except for the three folder paths: those get a default under the app-data path
        /// that is written back at once.
        /// </summary>
        private void LoadSettingsFromDB()
        {
            try
            {
                string readValue = string.Empty;
                // For this flag, stored text that fails to parse leaves the field at false,
                // because the assignment sits inside the TryParse check.
                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadStartService", out readValue))
                {
                    bool result = false;
                    if (Boolean.TryParse(readValue, out result))
                    {
                        _automatedJobImportFromFtp = result;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadServerUrl", out readValue))
                {
                    _ftpDownloadServerUrl = readValue;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadPort", out readValue))
                {
                    int result = 0;
                    // Parsing with invariant culture matches the invariant ToString used when
                    // SaveSettingsToDb writes the number.
                    if (Int32.TryParse(readValue, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out result))
                    {
                        _ftpDownloadPort = result;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadUserName", out readValue))
                {
                    _ftpDownloadUserName = readValue;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadPassword", out readValue))
                {
                    _ftpDownloadPassword = readValue;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadNumberOfRetries", out readValue))
                {
                    int result = 0;
                    if (Int32.TryParse(readValue, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out result))
                    {
                        _ftpDownloadNumberOfRetries = result;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadTargetDir", out readValue))
                {
                    _ftpDownloadTargetDir = readValue;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDownloadHotFolderPath", out readValue))
                {
                    // The stored path is used as it is, and the code does not check that the
                    // folder exists.
                    _ftpDownloadHotFolderPath = new DirectoryInfo(readValue);
                    UpdateFtpDownloadPasswordAndErrorFilePath();
                }
                else
                {
                    // This has its own try, so a failure while building or storing the default is
                    // logged and the remaining settings still load.
                    try
                    {
                        _ftpDownloadHotFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "DownloadedFilesFromFtp"));
                        UpdateFtpDownloadPasswordAndErrorFilePath();
                        // Written synchronously rather than through a save thread, so the default
                        // is in the store by the time this branch finishes.
                        _dbCommon.WriteDbInfo("ExportImport", "FtpDownloadHotFolderPath", _ftpDownloadHotFolderPath.FullName);
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException(ex);
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "FtpDeleteJobAfterDownload", out readValue))
                {
                    bool result = false;
                    if (Boolean.TryParse(readValue, out result))
                    {
                        _ftpDeleteJobAfterDownload = result;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "ImportWithHotFolder", out readValue))
                {
                    // Unlike the FTP flags, the result is assigned even when parsing fails.
                    // TryParse sets it to false on failure, so text such as "yes" loads as false,
                    // and the initial true is never kept.
                    bool result = true;
                    Boolean.TryParse(readValue, out result);
                    _importJobWithHotFolder = result;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "HotFolderPath", out readValue))
                {
                    _importHotFolderPath = new DirectoryInfo(readValue);
                    UpdatePasswordAndErrorFilePath();
                }
                else
                {
                    try
                    {
                        _importHotFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ImportJob"));
                        UpdatePasswordAndErrorFilePath();
                        _dbCommon.WriteDbInfo("ExportImport", "HotFolderPath", _importHotFolderPath.FullName);
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException(ex);
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "DefaultBackupFolderPath", out readValue))
                {
                    // No derived file paths exist for the backup folder, so there is nothing else
                    // to refresh here.
                    _defaultBackupFolderPath = new DirectoryInfo(readValue);
                }
                else
                {
                    try
                    {
                        _defaultBackupFolderPath = new DirectoryInfo(Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ImportJob_BackupFolder"));
                        _dbCommon.WriteDbInfo("ExportImport", "DefaultBackupFolderPath", _defaultBackupFolderPath.FullName);
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException(ex);
                    }
                }



                // Empty stored text is skipped before conversion, so ApplyFitToPage stays in
                // effect.
                if (_dbCommon.ReadDbInfo("ExportImport", "ImportJobsWithBigPaperSize", out readValue) && !String.IsNullOrEmpty(readValue))
                {
                    object theEnum = QUARORIOEnumConverter.GetEnumValue(typeof(ImportBigPaperSizeJobHandlings), readValue);
                    if (theEnum != null)
                    {
                        _importJobsWithBigPaperSize = (ImportBigPaperSizeJobHandlings)theEnum;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "PutImportedRemoteProofJobsOnHeld", out readValue))
                {
                    // As with ImportWithHotFolder, unparsable text loads as false, because
                    // TryParse overwrites the initial true.
                    bool result = true;
                    Boolean.TryParse(readValue, out result);
                    _putImportedRemoteProofJobsOnHeld = result;
                }
            }
            catch (Exception ex)
            {
                // An exception that reaches here stops loading: settings after the one that failed
                // keep their defaults.
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Starts a new thread for each call and passes propertyName as the thread's start
        /// argument. IsBackground is not set, so these are foreground threads that the runtime
        /// waits for.
        /// </summary>
        private void SaveSettingsToDbFromThread(string propertyName)
        {
            try
            {
                Thread saveToDbThread = new Thread(SaveSettingsToDb);
                // The caller's cultures are copied, so any formatting on the worker uses the same
                // cultures as the calling thread.
                saveToDbThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                saveToDbThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                saveToDbThread.Start(propertyName);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }
        /// <summary>
        /// Maps a property name to its store key and its text form. A name that matches no case
        /// writes nothing and reports nothing.
        /// </summary>
        private void SaveSettingsToDb(object propName)
        {
            // The lock makes writes run one at a time but does not fix their order. Two threads
            // started back to back may run either way, and each writes the field value current
            // when it runs.
            lock (_syncDbWrite)
            {
                try
                {
                    switch (propName.ToString())
                    {
                        case "AutomatedJobImportFromFtp":
                            // Invariant formatting gives "True" or "False", which Boolean.TryParse
                            // in LoadSettingsFromDB accepts.
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadStartService",
                                                  _automatedJobImportFromFtp.ToString(CultureInfo.InvariantCulture));
                            break;

                        case "FtpDownloadServerUrl":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadServerUrl",
                                                  _ftpDownloadServerUrl);
                            break;

                        case "FtpDownloadPort":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadPort",
                                                  _ftpDownloadPort.ToString(CultureInfo.InvariantCulture));
                            break;

                        case "FtpDownloadUserName":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadUserName",
                                                  _ftpDownloadUserName);
                            break;

                        case "FtpDownloadPassword":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadPassword",
                                                  _ftpDownloadPassword);
                            break;

                        case "FtpDownloadNumberOfRetries":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadNumberOfRetries",
                                                  _ftpDownloadNumberOfRetries.ToString(CultureInfo.InvariantCulture));
                            break;

                        case "FtpDownloadTargetDir":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                  "FtpDownloadTargetDir",
                                                  _ftpDownloadTargetDir);
                            break;

                        case "FtpDownloadHotFolderPath":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "FtpDownloadHotFolderPath",
                                                    _ftpDownloadHotFolderPath.FullName);
                            break;
                        case "FtpDeleteJobAfterDownload":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "FtpDeleteJobAfterDownload",
                                                    _ftpDeleteJobAfterDownload.ToString(CultureInfo.InvariantCulture));
                            break;

                        case "ImportJobWithHotFolder":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "ImportWithHotFolder",
                                                    _importJobWithHotFolder.ToString());
                            break;
                        case "ImportHotFolderPath":
                            // Written under "HotFolderPath", matching the read in
                            // LoadSettingsFromDB.
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "HotFolderPath",
                                                    _importHotFolderPath.FullName);
                            break;
                        case "DefaultBackupFolderPath":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "DefaultBackupFolderPath",
                                                    _defaultBackupFolderPath.FullName);
                            break;

                        case "ImportJobsWithBigPaperSize":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "ImportJobsWithBigPaperSize",
                                                    _importJobsWithBigPaperSize.ToString());
                            break;

                        case "PutImportedRemoteProofJobsOnHeld":
                            _dbCommon.WriteDbInfo("ExportImport",
                                                    "PutImportedRemoteProofJobsOnHeld",
                                                    _putImportedRemoteProofJobsOnHeld.ToString());
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        /// <summary>
        /// The file names are fixed, so a folder C:\Jobs gives C:\Jobs\Passwords.txt and
        /// C:\Jobs\Errors.txt. The folder field must be non-null when this runs.
        /// </summary>
        private void UpdateFtpDownloadPasswordAndErrorFilePath()
        {
            _ftpDownloadHotFolderPasswordFilePath = new FileInfo(Path.Combine(_ftpDownloadHotFolderPath.FullName, "Passwords.txt"));
            _ftpDownloadHotFolderErrorsFilePath = new FileInfo(Path.Combine(_ftpDownloadHotFolderPath.FullName, "Errors.txt"));
        }
        /// <summary>
        /// Same rule as the FTP version, applied to _importHotFolderPath. The folder field must be
        /// non-null.
        /// </summary>
        private void UpdatePasswordAndErrorFilePath()
        {
            _importHotFolderPasswordFilePath = new FileInfo(Path.Combine(_importHotFolderPath.FullName, "Passwords.txt"));
            _importHotFolderErrorsFilePath = new FileInfo(Path.Combine(_importHotFolderPath.FullName, "Errors.txt"));
        }

        /// <summary>
        /// Returns at once when there are no subscribers. Handler exceptions are logged and not
        /// rethrown, so callers of the setters do not see them.
        /// </summary>
        private void AutomatedJobImportFromFtpChangedMethod()
        {
            try
            {
                if (AutomatedJobImportFromFtpChanged != null)
                    AutomatedJobImportFromFtpChanged(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        
        /// <summary>
        /// Normalizes an FTP directory path to forward slashes with single separators and no spaces
        /// around them. Example: " in\ box/ jobs" is trimmed to "in\ box/ jobs", slashed to "in/
        /// box/ jobs", and has its spaces cleared to give "in/box/jobs".
        /// </summary>
        private string CheckFtpDownloadTargetDirPath(string value)
        {
            string result = value;
            // Only leading whitespace is removed, so a trailing space stays: "jobs " remains "jobs
            // ".
            result = result.TrimStart();

            // Folds "/\" into one slash first, then turns each remaining backslash into '/', so
            // "a/\b" gives "a/b" rather than "a//b". One pass clears every backslash.
            while(result.Contains(@"/\") || result.Contains(@"\"))
            {
                result = result.Replace(@"/\", "/");
                result = result.Replace(@"\", "/");
            }

            // Each Replace pass roughly halves a run of slashes, and the loop repeats until none
            // are left: "a////b" gives "a//b", then "a/b".
            while (result.Contains(@"//") || result.Contains(@"\\"))
            {
                result = result.Replace(@"//", "/");
                result = result.Replace(@"\\", "/");
            }
            if (result.Length >= 1)
            {
                // Spaces are overwritten with '\0' rather than removed, so indices stay aligned
                // with result during the scan. The markers are stripped after the loop.
                StringBuilder normalizePath = new StringBuilder(result);
                // The loop below starts at index 1, so a space right after a leading slash is
                // cleared here. For example, "/ a" becomes "/a".
                if (normalizePath.Length > 1 && normalizePath[0] == '/' && normalizePath[1] == ' ')
                {
                    normalizePath[1] = '\0';
                }
              
                // Only the one character on each side of a slash is checked, so with two spaces
                // one survives: "a/  b" gives "a/ b".
                for (int i = 1; i < result.Length; i++)
                {
                    if (normalizePath[i] == '/')
                    {
                        try
                        {
                            // A slash at the last index is skipped, so i + 1 stays in range. The
                            // space before it is then kept: "a /" stays "a /".
                            if (i != 0 && i != normalizePath.Length - 1)
                            {
                                if (normalizePath[i - 1] == ' ')
                                {
                                    normalizePath[i - 1] = '\0';
                                }
                                if (normalizePath[i + 1] == ' ')
                                {
                                    normalizePath[i + 1] = '\0';
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                result = normalizePath.ToString();
                // Strips the '\0' markers, joining the text around each cleared space.
                while (result.Contains("\0"))
                {
                    result = result.Replace("\0", "");
                }
            }
            // Clearing spaces can bring slashes together, as "a/ /b" becomes "a//b" once the
            // markers are gone, so slashes are collapsed again to give "a/b".
            while (result.Contains("//") || result.Contains(@"\\"))
            {
                result = result.Replace(@"//", "/");
                result = result.Replace(@"\\", "/");
            }
            
            return result;
        }

        /// <summary>
        /// Returns at once when there are no subscribers. Handler exceptions are logged and not
        /// rethrown to the ImportJobWithHotFolder or ImportHotFolderPath setter.
        /// </summary>
        private void OnAutomatedJobImportChanged()
        {
            try
            {
                if (AutomatedJobImportChanged != null)
                    AutomatedJobImportChanged(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// There is no try/catch here, so an exception from a handler propagates out of the
        /// ManageDongleSerialNumbers setter.
        /// </summary>
        private void OnDongleSerialNumbersEditInvoked()
        {
            if (DongleSerialNumbersEditInvoked != null)
                DongleSerialNumbersEditInvoked(this, new EventArgs());
        }
        #endregion
    }
}
