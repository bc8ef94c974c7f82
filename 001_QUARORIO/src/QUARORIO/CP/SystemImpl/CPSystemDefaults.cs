using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Drawing.Design;
using System.Globalization;

using QUARORIO.Caching.Interfaces;
using CPTools.Pools.Properties;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Types;
using QUARORIO.CPTypes.StaticFct;
using QUARORIO.BasicTypes.Types;
using QUARORIO.Tools;
using QUARORIO.Tools.Attributes;
using QUARORIO.Tools.XML;

using BasicTools;
using BasicTools.Logging;
using QUARORIO.Controls.PropertyControls;
using QUARORIO.CPTypes.Scheduler;
using QUARORIO.BasicTools;
using QUARORIO.Db;
using QUARORIO.Util.Interfaces;
using QUARORIO.Interfaces.QuarorioResult;
using PropertyValueChangedEventArgs = QUARORIO.Controls.PropertyControls.PropertyValueChangedEventArgs;

namespace QUARORIO.CP.SystemImpl
{
  using Properties = QUARORIO.Localized.Resources.Properties;

  [Log("Configuration")]
  public class CPSystemDefaults : TraceBase<CPSystemDefaults>, ICPSystemDefaults
  {
    const string MAX_REPEAT_INTERVAL_IN_WEEKS = "52";
    const string MIN_REPEAT_INTERVAL_IN_WEEKS = "1";
    bool _activateProofReport;
    bool _colorProofUpdateCenterAutomaticallyInstallUpdates;
    bool _colorProofUpdateCenterAutomaticallySearchUpdates;
    SelectedDaysInWeek _colorProofUpdateCenterSelectedDaysInWeek;
    Configuration _config;
    string _configFilePath;
    int _cleanupCountValue = 200;
    DayTimeUnit _cleanupTimeUnit = DayTimeUnit.WEEK;
    int _cleanupTimeValue = 7;
    string _colorProofUpdateCenterFileUpdateSourceFolder = string.Empty;
    string _colorProofUpdateCenterFTPAddress = string.Empty;
    string _colorProofUpdateCenterFTPPassword = string.Empty;
    string _colorProofUpdateCenterFTPUsername = string.Empty;
    DateTime _colorProofUpdateCenterLastExecuteDate = DateTime.MinValue;
    DateTime _colorProofUpdateCenterStartSchedulerDate = DateTime.MinValue;
    ICPSystem _cpSystem;    
    string _defaultGamutFile = string.Empty;
    ResolutionUnit _defaultResolutionUnit = ResolutionUnit.INCH;
    ScreenSizeUnit _defaultScreenUnit = ScreenSizeUnit.INCH;
    IDbCommon _dbCommon;
    LengthUnit _defaultUnit;
    EntriesMethod _deleteEntriesMethod;
    int _historyCenterCleanupPeriodWeeks = -1;
    ICCDefaults.IICCDefaults _iccDefaults;
    int _imagesInJobMax = 128;
    bool _isAutoReassignPrinterOn;
    bool _isCP05ConnectActive;
    bool _isHoldOnDuplicateOn;
    bool _isTempCleanupEnabled = true;
    bool _isAnalyticsEnabled = true;
    bool _isUpdateEnabled = true;
    JobCleanupMode _jobCleanupMode = JobCleanupMode.VALUE_BASED;
    bool _isMeasurementOutputDataCleanupEnabled;
    bool _loggerEnableBackup;
    string _loggerFilePath = string.Empty;
    int _loggerTime = 7;
    TimeUnits _loggerTimeUnits;
    int _maxNumberOfEntries = 100;
    int _measurementOutputDataCleanupPeriodDays = 60;
    string _openColorProfilesReservedFolderPath = string.Empty;
    string _outputFormat;
    IPathTranslate _pathTranslator;
    CPTypes.ProductInfo.IProductInfo _productInfo;
    int _repeatInterval = -1;
    IRipProperties _ripProperties;
    ScaleOption _scaleType = ScaleOption.LOGEW;
    bool _sendUserStatistics;
    bool _showWarningsToUser = true;
    DateTime _startAt = DateTime.MinValue;
    string _syncOpenColorKeywords = string.Empty;
    string _syncOpenColorServer = string.Empty;
    bool? _syncUseEnhancedProfilingGlobal = null;
    bool? _isEnhancedProfilingAllowed = null;
    int _tempCleanupValue = 90;
    ICPDatabase _systemDB;
    ClientSettingsSection _userSection;

    public event EventHandler<PropertyValueChangedEventArgs> OnAutomaticallyInstallUpdates;
    public event EventHandler<EventArgs> OCBatchIpUpdateEditInvoked;

    public readonly string ConfigFile = "ColorProof.exe.config";
    public readonly string Repository = "Repository";

    /// <summary>
    /// Constructor. Creates a new instance of the CPSystemDefaults class.
    /// </summary>
    /// <param name="systemDB">CPDatabase instance.</param>
    public CPSystemDefaults(ICPDatabase systemDB, IPathTranslate pathTranslator, CPTypes.ProductInfo.IProductInfo productInfo)
      : this(systemDB, pathTranslator)
    {        
      _productInfo = productInfo;
    }
    public CPSystemDefaults(ICPDatabase systemDB, IPathTranslate pathTranslator)
    {
      _systemDB = systemDB;
      
      Init(pathTranslator);
    }

    /// <summary>
    /// Constructor. Creates a new instance of the CPSystemDefaults class.
    /// </summary>
    /// <param name="dbCommon">Database access object.</param>
    public CPSystemDefaults(IDbCommon dbCommon, IPathTranslate pathTranslator)
    {
      _dbCommon = dbCommon;
      Init(pathTranslator);
    }

 
    private void Init(IPathTranslate pathTranslator)
    {
      _pathTranslator = pathTranslator;

      // Reinitialize _configFilePath.
      _configFilePath = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), ConfigFile);

      // The configuration file in the shipped startup folder seeds the per-suite copy only when
      // that copy is missing. An existing per-suite file is never overwritten.
      if (!File.Exists(_configFilePath))
      {
        string p = Path.Combine(Application.StartupPath, ConfigFile);
        if (File.Exists(p))
        {
          File.Copy(p, _configFilePath, true);
        }
      }

      OpenConfigFile();
      SetValue();
      // The profiles folder is fixed under the user's temp directory and is not read from
      // settings.
      _openColorProfilesReservedFolderPath = Path.Combine(Path.GetTempPath(), "QUARORIO_JobContainer");
    }
    #region [Properties from CPTools.Pools.Properties.Settings.settings(deprecated) ]

    /// <summary>
    /// Gets or sets the configuration opened from the config file.
    /// </summary>
    public Configuration Config
    {
      get
      {
        return _config;
      }
      set
      {
        _config = value;
      }
    }

    /// <summary>
    /// Indicates what unit is used by the system to view jobs size and position.
    /// </summary>
    [QUARORIODisplay("Unit", "Units", "Length unit used by the system.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "Unit", CategoryNameSearchValue = "Units", DisplayDescriptionSearchValue = "LengthUnitOfSystem", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Units" }, Priority = 17)]
    public LengthUnit DefaultUnit
    {
      get
      {
        return _defaultUnit;
      }
      set
      {
        _defaultUnit = value;
      }
    }

    /// <summary>
    /// Gets the area unit deduced from the length unit
    /// </summary>
    public AreaUnit DefaultAreaUnit
    {
      get
      {
        // Only CM and INCH have area equivalents. Any other length unit is traced and reported as
        // CM.
        switch (_defaultUnit)
        {
          case LengthUnit.CM:
            return AreaUnit.CM;
          case LengthUnit.INCH:
            return AreaUnit.INCH;
          default:
            {
              Trace(TraceLevels.Error, "DefaultAreaUnit - CPSystemDefaults.DefaultAreaUnit: Cannot deduce area unit from unkown length unit " + _defaultUnit);
              return AreaUnit.CM;
            }
        }
      }
    }

    /// <summary>
    /// Gets or sets the default gamut file.
    /// </summary>
    public string DefaultGamutFile
    {
      get
      {
        return _defaultGamutFile;
      }
      set
      {
        _defaultGamutFile = value;
      }
    }

    /// <summary>
    /// Returns the local repository.
    /// </summary>
    public string DefaultRepositoryPath
    {
      get
      {
        return Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), Repository);
      }
    }

    /// <summary>
    /// Gets or sets the IccDefaults.
    /// </summary>
    public ICCDefaults.IICCDefaults ICCDefaults
    {
      get
      {

        return _iccDefaults;
      }
      set
      {
        _iccDefaults = value;
      }
    }

    /// <summary>
    /// Indicates what unit is used by the system to view job's resolution.
    /// </summary>
    [QUARORIODisplay("Resolution Unit", "Units", "Resolution unit used by the system.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "ResolutionUnit", CategoryNameSearchValue = "Units", DisplayDescriptionSearchValue = "ResolutionUnitOfSystem", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Units" }, Priority = 17)]
    public ResolutionUnit DefaultResolutionUnit
    {
      get
      {
        return _defaultResolutionUnit;
      }
      set
      {
        _defaultResolutionUnit = value;
      }
    }

    /// <summary>
    /// Indicatesw what unit is used by the system to view job's screening.
    /// </summary>
    [QUARORIODisplay("Screen Unit", "Units", "Screen frequency unit used by the system.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "ScreenUnit", CategoryNameSearchValue = "Units", DisplayDescriptionSearchValue = "ScreenFrequencyUnitOfSystem", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Units" }, Priority = 17)]
    public ScreenSizeUnit DefaultScreenUnit
    {
      get
      {
        return _defaultScreenUnit;
      }
      set
      {
        _defaultScreenUnit = value;
      }
    }

    /// <summary>
    /// Gets or sets the scale type.
    /// </summary>
    [QUARORIODisplay("Scaling Method", "Scaling", "The Scaling Method.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "ScalingMethod", CategoryNameSearchValue = "Scaling", DisplayDescriptionSearchValue = "TheScalingMethod", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Scaling" }, Priority = 16)]
    public ScaleOption ScaleType
    {
      get
      {
        return _scaleType;
      }
      set
      {
        _scaleType = value;
      }
    }
   
    /// <summary>
    /// Gets or sets the folder where the job report is saved.
    /// </summary>
    [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
    [QUARORIODisplay("Job Report Folder", "Job Report Settings", "File path used to save report file by the system for report file settings.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "JobReportFolder", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "JobReportFolderDescription", Priority = 3)]
    [QUARORIOEnumGroup(new[] { "Job Report Settings" }, Priority = 12)]
    public string LoggerFilePath
    {
      get 
      {
        return _loggerFilePath; 
      }
      set 
      {
        _loggerFilePath = value;
      }
    }

    /// <summary>
    /// Gets or sets a value determining the time units for the job report cleanup.
    /// </summary>
    [QUARORIODisplay("Time Unit for Report", "Job Report Settings", "Time units for the job report cleanup.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "CPSystemDefaults_LoggerTimeUnit_DisplayValue", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "CPSystemDefaults_LoggerTimeUnits_Description", ContainsDefaultValue = true, Priority = 1)]
    [QUARORIOEnumGroup(new[] { "Job Report Time Settings" }, Priority = 12)]
    public TimeUnits LoggerTimeUnits
    {
      get
      {
        return _loggerTimeUnits;
      }
      set
      {
        _loggerTimeUnits = value;
      }
    }
    /// <summary>
    /// Gets or sets a value determining the time for the job report cleanup.
    /// </summary>
    [QUARORIODisplay("Time Limit for Report", "Job Report Settings", "Time used by the system for report file settings.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "CPSystemDefaults_LoggerTimeLimit_DisplayValue", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "TimeLimitDescription", ContainsDefaultValue = true, Priority = 2)]
    [QUARORIOEnumGroup(new[] { "Job Report Time Settings Count" }, Priority = 12)]
    public int LoggerTime
    {
      get
      {
        return _loggerTime;
      }
      set
      {
        _loggerTime = value;
      }
    }

    /// <summary>
    /// Gets or sets a value determining the max number of entries in report file.
    /// </summary>
    [QUARORIODisplay("Maximum Number of Jobs in Report", "Job Report Settings", "Max number of entries in report file used by the system for report file settings.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "MaximumNumberOfJobsInReport", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "MaximumNumberOfJobsInReportDescription", ContainsDefaultValue = true, Priority = 1)]
    [QUARORIOEnumGroup(new[] { "Job Report Count Settings" }, Priority = 12)]
    public int LoggerMaxNumberOfEntries
    {
      get
      {
        return _maxNumberOfEntries;
      }
      set
      {
        _maxNumberOfEntries = value;
      }
    }
    /// <summary>
    /// Gets or sets a value determining whether the job report is backed up.
    /// </summary>
    [QUARORIODisplay("Backup Report", "Job Report Settings", "Automatic backup of the job report. Clean report file is created after the backup.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "CPSystemDefaults_LoggerEnableBackup_DisplayValue", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "CPSystemDefaults_LoggerEnableBackup_Description", Priority = 0)]
    [QUARORIOEnumGroup(new[] { "Job Report Settings" }, Priority = 12)]
    public bool LoggerEnableBackup
    {
      get
      {
        return _loggerEnableBackup;
      }
      set
      {
        _loggerEnableBackup = value;
      }
    }
    /// <summary>
    /// Gets or sets a value determining the entries method used by the system.
    /// </summary>
    [QUARORIODisplay("Job Report Cleanup", "Job Report Settings", "Delete entries method used by the system for report file settings.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "CPSystemDefaults_JobReportCleanup_DisplayValue", CategoryNameSearchValue = "CPSystemDefaults_JobReportSettings_CategoryValue", DisplayDescriptionSearchValue = "JobReportCleanupDescription", ContainsDefaultValue = true, Priority = 4)]
    [QUARORIOEnumGroup(new[] { "Job Report Settings" }, Priority = 12)]
    public EntriesMethod LoggerEntriesMethod
    {
      get
      {
        return _deleteEntriesMethod;
      }
      set
      {
        _deleteEntriesMethod = value;
      }
    }

    /// <summary>
    /// Returns or sets the OutputFormat for the Proof Report.
    /// </summary>
    [QUARORIODisplay("Report Folder", "Job Ticket Report", "Location path of Job Ticket Reports. The variables &lt;identifier&gt; and &lt;filename&gt; must be part of the path and will be replaced by the corresponding information within the job ticket.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ProofReport_OutputFormat", CategoryNameSearchValue = "SystemSettings_ProofReport_GroupName", DisplayDescriptionSearchValue = "SystemSettings_ProofReport_OutputFormatDescription", ContainsDefaultValue = true, Priority = 4)]
    [QUARORIOEnumGroup(new[] { "ProofReport" }, Priority = 20)]
    public string OutputFormat
    {
      get { return _outputFormat; }
      set { _outputFormat = value; }
    }

    /// <summary>
    /// Returns or sets if the ProofReportGenerator should be started.
    /// </summary>
    [QUARORIODisplay("Generate Report", "Job Ticket Report", "Generates a report with all processing steps for each job created by a job ticket.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ProofReport_ActivateProofReport", CategoryNameSearchValue = "SystemSettings_ProofReport_GroupName", DisplayDescriptionSearchValue = "SystemSettings_ProofReport_ActivateProofReportDescription", ContainsDefaultValue = true, Priority = 4)]
    [QUARORIOEnumGroup(new[] { "ProofReport" }, Priority = 20)]
    public bool ActivateProofReport
    {
      get { return _activateProofReport; }
      set { _activateProofReport = value; }
    }

    public QUARORIO.Caching.Interfaces.IRipProperties RipProperties
    {
      get { return _ripProperties; }
      set { _ripProperties = value; }
    }

    /// <summary>
    /// Defines expiry period in days, starting from file creation time, for the files in ProofControl Output folder to be deleted.
    /// </summary>
    [QUARORIODisplay("Cleanup Period [Days]", "Measurement Output Data Folder", "Defines expiry period in days, starting from file creation time, for the files in ProofControl Output folder to be deleted.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_MeasurementFolder_CleanupPeriodDays", CategoryNameSearchValue = "SystemSettings_MeasurementFolder_GroupName", DisplayDescriptionSearchValue = "SystemSettings_MeasurementFolder_CleanupPeriodDaysDescription", ContainsDefaultValue = true, Priority = 2)]
    [QUARORIOEnumGroup(new[] { "MeasurementOutputDataFolder" }, Priority = 22)]
    public int MeasurementOutputDataCleanupPeriodDays
    {
      get
      {
        return _measurementOutputDataCleanupPeriodDays;
      }
      set
      {
        _measurementOutputDataCleanupPeriodDays = value;
      }
    }

    /// <summary>
    /// Indicates whether a proof has to be hold or not after duplicating.
    /// </summary>
    [QUARORIODisplay("Set duplicated jobs on Hold", "Productivity", "Automatically Hold Jobs after duplicating.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "HoldOnDuplicate", CategoryNameSearchValue = "SystemSettings_Productivity", DisplayDescriptionSearchValue = "HoldOnDuplicateDescr", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Productivity" }, Priority = -1)]
    public bool IsHoldOnDuplicateOn
    {
      get
      {
        return _isHoldOnDuplicateOn;
      }
      set
      {
        _isHoldOnDuplicateOn = value;
      }
    }

    /// <summary>
    /// Indicates whether a job has to be printed on other printer with same calibration status.
    /// </summary>
    [QUARORIODisplay("Move Jobs Between Printers if Printer Unable to Print", "Productivity", "Automatically Re-assign Jobs to another Printer with Same Calibration if Jobs will be Printed Faster that Way.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "AutoReassign", CategoryNameSearchValue = "SystemSettings_Productivity", DisplayDescriptionSearchValue = "AutoReassignDescr", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Productivity" }, Priority = -1)]
    public bool IsAutoReassignPrinterOn
    {
      get
      {
        return _isAutoReassignPrinterOn;
      }
      set
      {
        _isAutoReassignPrinterOn = value;
      }
    }

    /// <summary>
    /// Indicates whether the CP05 Connect system is active.
    /// </summary>
    [QUARORIODisplay("Activate CP05 Connect", "CP05 Connect", "Indicates whether to activate or not CP05 Connect system.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "IsCP05ConnectActive", CategoryNameSearchValue = "DefaultConnectorDescriptionValue", DisplayDescriptionSearchValue = "IsCP05ConnectActiveDescription")]
    [QUARORIOEnumGroup(new[] { "CP05 Connect" }, Priority = 0)]
    public bool IsCP05ConnectActive
    {
      get
      {
        return _isCP05ConnectActive;
      }
      set
      {
        _isCP05ConnectActive = value;
      }
    }

    /// <summary>
    /// Indicates whether analytics are enabled or not.
    /// </summary>
    public bool IsAnalyticsEnabled
    {
      get
      {
        return _isAnalyticsEnabled;
      }
      set
      {
        _isAnalyticsEnabled = value;
      }
    }

    /// <summary>
    /// Indicates whether update are enabled or not.
    /// </summary>
    public bool IsUpdateEnabled
    {
      get
      {
        return _isUpdateEnabled;
      }
      set
      {
        _isUpdateEnabled = value;
      }
    }

    /// <summary>
    /// Indicates whether cleanup of temp folder is enabled.
    /// </summary>
    public bool IsTempCleanupEnabled
    {
      get
      {
        return _isTempCleanupEnabled;
      }
      set
      {
        _isTempCleanupEnabled = value;
      }
    }

    /// <summary>
    /// Gets the maximum number of images processed withing a Job.
    /// </summary>
    public int MaxImagesInJob
    {
      get
      {
        return _imagesInJobMax;
      }
    }

    /// <summary>
    /// Indicates what mode to use while cleaning up entries from database.
    /// </summary>
    public JobCleanupMode JobCleanupMode
    {
      get
      {
        return _jobCleanupMode;
      }
      set
      {
        _jobCleanupMode = value;
      }
    }

    /// <summary>
    /// Indicates the time(days/weeks/months) used while cleaning up entries from database.
    /// </summary>
    public int CleanupTimeValue
    {
      get
      {
        return _cleanupTimeValue;
      }
      set
      {
        _cleanupTimeValue = value;
      }
    }

    /// <summary>
    /// Indicates the time(days/weeks/months) value used while cleaning up entries from database.
    /// </summary>
    public DayTimeUnit CleanupTimeUnit
    {
      get
      {
        return _cleanupTimeUnit;
      }
      set
      {
        _cleanupTimeUnit = value;
      }
    }

    /// <summary>
    /// Indicates the number of jobs to be kept in database when cleaning up entries.
    /// </summary>
    public int CleanupCountValue
    {
      get
      {
        return _cleanupCountValue;
      }
      set
      {
        _cleanupCountValue = value;
      }
    }

    /// <summary>
    /// Gets or sets the value indicating the Time(days/weeks/months) from temp folder to cleanup.
    /// </summary>
    public int TempCleanupValue
    {
      get
      {
        return _tempCleanupValue;
      }
      set
      {
        _tempCleanupValue = value;
      }
    }

    [QUARORIODisplay("Usage Statistics", "Statistics", "Send usage statistics.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemDiverse_SendUserStatistics", CategoryNameSearchValue = "SystemDiverse_StatisticsGroup", DisplayDescriptionSearchValue = "SystemDiverse_SendUserStatistics_Description", ContainsDefaultValue = true)]
    [QUARORIOEnumGroup(new[] { "Statistics" }, Priority = 18)]
    public bool SendUserStatistics
    {
      get { return _sendUserStatistics; }
      set { _sendUserStatistics = value; }
    }

    [QUARORIODisplay("Enable Cleanup", "Measurement Output Data Folder", "Enables periodical auto deleting of files in ProofControl Output folder.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_MeasurementFolder_CleanupEnabled", CategoryNameSearchValue = "SystemSettings_MeasurementFolder_GroupName", DisplayDescriptionSearchValue = "SystemSettings_MeasurementFolder_CleanupEnabledDescription", ContainsDefaultValue = true, Priority = 1)]
    [QUARORIOEnumGroup(new[] { "MeasurementOutputDataFolder" }, Priority = 22)]
    public bool IsMeasurementOutputDataCleanupEnabled
    {
      get
      {
        return _isMeasurementOutputDataCleanupEnabled;
      }
      set
      {
        _isMeasurementOutputDataCleanupEnabled = value;
      }
    }
    /// <summary>
    /// Gets or sets the repeat interval in weeks of the update center scheduler.
    /// </summary>
    [QUARORIODisplay("Repeat Week Interval", "ColorProof Update Center Settings", "Repeat Week Interval for Update Center Settings", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter__RepeatWeekIntervalDisplayName", CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter__RepeatWeekInterval_Desc", Priority = 5, MinimumValueMethod = "MinIntervalInWeeks", MaximumValueMethod = "MaxIntervalInWeeks")]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter_AutomaticUpdates" }, Priority = 19)]
    public int RepeatWeekInterval
    {
      get
      {
        // -1 marks "not loaded yet". The value is read once, from the database first and then from
        // the application settings, and is cached after that.
        if (_repeatInterval == -1)
        {
          string val = string.Empty;
          ReadDbInfoInternal("UpdateBackup", "UpdateCenterSchedulerRepeatWeekInterval", out val);

          if (string.IsNullOrEmpty(val))
          {
            GetConfigAppSetting("UpdateCenterSchedulerRepeatWeekInterval", out val);
          }

          // TryParse writes 0 into the field when it fails, so the default of 2 must be assigned
          // after it. The default is written back so that later reads find a stored value.
          if (!int.TryParse(val, out _repeatInterval))
          {
            _repeatInterval = 2; //Every two weeks by default.
            WriteDbInfoInternal("UpdateBackup", "UpdateCenterSchedulerRepeatWeekInterval", _repeatInterval.ToString());
          }
        }
        return _repeatInterval;
      }
      set
      {
        if (_repeatInterval != value)
        {
          // Values below 1 are ignored without notice. The property editor limits input to 1..52
          // through MinIntervalInWeeks and MaxIntervalInWeeks.
          if (value >= 1)
          {
            _repeatInterval = value;
            WriteDbInfoInternal("UpdateBackup", "UpdateCenterSchedulerRepeatWeekInterval", value.ToString());
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the History Center cleanup period in weeks.
    /// </summary>
    [QUARORIODisplay("Cleanup Time Limit [Weeks]", "History Center", "Time limit after which all application events will be automatically deleted.", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_HistoryCenter_CleanupPeriod_PropertyEditorName", CategoryNameSearchValue = "SystemSettings_HistoryCenter_PropertyEditorGroupName", DisplayDescriptionSearchValue = "SystemSettings_HistoryCenter_CleanupPeriod_PropertyEditorDescrption", Priority = 1, MinimumValueMethod = "MinIntervalInWeeks", MaximumValueMethod = "MaxIntervalInWeeks")]
    [QUARORIOEnumGroup(new[] { "HistoryCenter" }, Priority = 21)]
    public int HistoryCenterCleanupPeriodWeeks
    {
      get
      {
        if (_historyCenterCleanupPeriodWeeks == -1)
        {
          string val;
          ReadDbInfoInternal("HistoryCenter", "HistoryCenterCleanupPeriodWeeks", out val);

          // An unreadable value falls back to 2 weeks. Unlike RepeatWeekInterval, this default is
          // not written back to the database.
          if (string.IsNullOrEmpty(val) || !int.TryParse(val, out _historyCenterCleanupPeriodWeeks))
          {
            _historyCenterCleanupPeriodWeeks = 2;
          }
        }
        return _historyCenterCleanupPeriodWeeks;
      }
      set
      {
        // The setter accepts any value of 1 or more. Only the editor enforces the upper limit of
        // 52.
        if (_historyCenterCleanupPeriodWeeks != value && value >= 1)
        {
          _historyCenterCleanupPeriodWeeks = value;
          WriteDbInfoInternal("HistoryCenter", "HistoryCenterCleanupPeriodWeeks", value.ToString());
        }
      }
    }

    /// <summary>
    /// Displays warning messages about Server to Client Network Quality Issues.
    /// </summary>
    [QUARORIODisplay("Display Warnings About Network Quality", "ColorProof Warnings Settings", "Display Warnings About Network Quality", ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofNetworkQualityWarningsSettings_DisplayWarnings", CategoryNameSearchValue = "SystemSettings_ColorProofWarningsSettings", DisplayDescriptionSearchValue = "SystemSettings_ColorProofNetworkQualityWarningsSettings_DisplayWarnings_Desc", ContainsDefaultValue = true, Priority = 4)]
    [QUARORIOEnumGroup(new[] { "ColorProofWarningsSettings_DisplayWarnings" }, Priority = 19)]
    public bool ShowWarningsAboutNetworkQualityToUser
    {
      get
      {
        return _showWarningsToUser;
      }
      set
      {
        _showWarningsToUser = value;

        WriteDbInfoInternal("ShowWarningsToUserSettings", "ShowWarningsAboutNetworkQualityToUser", value.ToString());


      }
    }

    /// <summary>
    /// Writes to Db in the pool or to database directly.
    /// </summary>
    bool WriteDbInfoInternal(string id, string key, string value)
    {
      try
      {
        // The info table pool is preferred when the system and its pools are present. Otherwise
        // the database given to the constructor is used, and the last branch goes through the
        // system's own database.
        if (_cpSystem != null && _cpSystem.SystemPools != null && _cpSystem.SystemPools.InfoTablePool != null)
        {
          return _cpSystem.SystemPools.InfoTablePool.WriteInfo(id, key, value).Succeeded;
        }
        else if (_systemDB != null)
        {
          return _systemDB.DBCommon.WriteDbInfo(id, key, value);
        }
        else if (_dbCommon != null)
        {
          return _dbCommon.WriteDbInfo(id, key, value);
        }
        else
        {
          return _cpSystem.SystemDB.DBCommon.WriteDbInfo(id, key, value);
        }
      }
      catch (NullReferenceException)
      {
        return _cpSystem.SystemDB.DBCommon.WriteDbInfo(id, key, value);
      }
    }

    /// <summary>
    /// Reads from Db in the pool or from database directly.
    /// </summary>
    bool ReadDbInfoInternal(string id, string key, out string value)
    {
      try
      {
        if (_cpSystem != null && _cpSystem.SystemPools != null && _cpSystem.SystemPools.InfoTablePool != null)
        {
          return _cpSystem.SystemPools.InfoTablePool.ReadInfo(id, key, out value).Succeeded;
        }
        else if (_systemDB != null)
        {
          return _systemDB.DBCommon.ReadDbInfo(id, key, out value);
        }
        else if (_dbCommon != null)
        {
          return _dbCommon.ReadDbInfo(id, key, out value);
        }
        else
        {
          return _cpSystem.SystemDB.DBCommon.ReadDbInfo(id, key, out value);
        }
      }
      catch (NullReferenceException)
      {
        return _cpSystem.SystemDB.DBCommon.ReadDbInfo(id, key, out value);
      }
    }

    [QUARORIODisplay("Automatically Install Updates", "ColorProof Update Center Settings", "*Description*",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_AutomaticallyInstallUpdates", CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter",
      DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_AutomaticallyInstallUpdates_Desc", ContainsDefaultValue = true,
      Priority = 6)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter_AutomaticUpdates" }, Priority = 19)]
    public bool ColorProofUpdateCenterAutomaticallyInstallUpdates
    {
      get
      {
        return _colorProofUpdateCenterAutomaticallyInstallUpdates;
      }
      set
      {
        _colorProofUpdateCenterAutomaticallyInstallUpdates = value;

        if (OnAutomaticallyInstallUpdates != null)
        {
          OnAutomaticallyInstallUpdates(this, new PropertyValueChangedEventArgs("ColorProofUpdateCenterAutomaticallyInstallUpdates", string.Empty, string.Empty));
        }
      }
    }

    [QUARORIODisplay("Automatically Search Updates", "ColorProof Update Center Settings", "*Description*",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_AutomaticallySearchUpdates",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_AutomaticallySearchUpdates_Desc",
      ContainsDefaultValue = true, Priority = 7)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public bool ColorProofUpdateCenterAutomaticallySearchUpdates
    {
      get
      {
        return _colorProofUpdateCenterAutomaticallySearchUpdates;
      }
      set
      {
        // The start date is restamped when the flag is switched on.
        if (value && !ColorProofUpdateCenterAutomaticallySearchUpdates)
        {
          // Setting this property writes to the database whenever the date differs from the held
          // one, so switching the flag on persists a new start date.
          ColorProofUpdateCenterStartSchedulerDate = DateTime.Now;
        }

        _colorProofUpdateCenterAutomaticallySearchUpdates = value;
      }
    }

    [QUARORIODisplay("Selected Days In Weeks", "ColorProof Update Center Settings", "Selected Days In Weeks",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_SelectedDaysDisplayName",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_SelectedDaysDisplayName_Desc",
      ContainsDefaultValue = true, Priority = 4)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter_AutomaticUpdates" }, Priority = 19)]
    public SelectedDaysInWeek ColorProofUpdateCenterSelectedDays
    {
      get
      {
        // A null field means "not loaded". The read value is routed through the setter, so it is
        // written straight back to the database.
        if (_colorProofUpdateCenterSelectedDaysInWeek == null)
        {
          string val = string.Empty;
          ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterSelectedDays", out val);
          ColorProofUpdateCenterSelectedDays = new SelectedDaysInWeek(val);
        }
        return _colorProofUpdateCenterSelectedDaysInWeek;
      }
      set
      {
        if (value != null)
        {
          _colorProofUpdateCenterSelectedDaysInWeek = value;
          WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterSelectedDays", value.ToString());
        }
      }
    }

    [QUARORIODisplay("Start at (24h Time Format)", "ColorProof Update Center Settings", "Start Time for Update Center Settings",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_StartAtDisplayName",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_StartAt_Des",
      Priority = 3)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter_AutomaticUpdates" }, Priority = 19)]
    public string StartAt
    {
      get
      {
        if (_startAt == DateTime.MinValue)
        {
          string val = string.Empty;
          ReadDbInfoInternal("UpdateBackup", "UpdateBackupSchedulerStartAt", out val);

          if (string.IsNullOrEmpty(val))
          {
            GetConfigAppSetting("UpdateBackupSchedulerStartAt", out val);
          }

          // The invariant time formats used for storage are tried first. Current-culture formats
          // follow, so that values entered under the local culture still parse.
          if (
            !DateTime.TryParseExact(val, TimeFormatsFactory.GetInvariantHourMinutesTimeFormats(),
                                    CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces,
                                    out _startAt))
          {
            if (
              !DateTime.TryParseExact(val, TimeFormatsFactory.GetHourMinutesTimeFormats(),
                                      CultureInfo.CurrentCulture,
                                      DateTimeStyles.AllowWhiteSpaces, out _startAt))
            {
              // If both parses fail, _startAt stays at DateTime.MinValue (TryParseExact resets
              // it). The database is then read again on the next get.
              Logging.LogMessage("Update Backup Scheduler - StartAt from DB cannot be parsed");
            }
          }
        }
        // The time is shown in the current-culture hour/minute format but stored in the invariant
        // one. For example, 14:30 is kept as the invariant string and displayed locally.
        return _startAt.ToString(TimeFormatsFactory.GetHourMinutesTimeFormat());
      }
      set
      {
        try
        {
          DateTime dt = _startAt;
          if (
            !DateTime.TryParseExact(value, TimeFormatsFactory.GetHourMinutesTimeFormats(),
                                    CultureInfo.CurrentCulture,
                                    DateTimeStyles.AllowWhiteSpaces, out dt))
          {
            Logging.LogMessage("ColorProof Update Center Settings - StartAt cannot be parsed");
            dt = _startAt;
          }

          if (_startAt != dt)
          {
            _startAt = dt;
            WriteDbInfoInternal("UpdateBackup", "UpdateBackupSchedulerStartAt", _startAt.ToString(TimeFormatsFactory.GetInvariantHourMinutesTimeFormat(), DateTimeFormatInfo.InvariantInfo));
          }
        }
        catch (Exception ex)
        {
          Logging.LogException(ex);
        }
      }
    }

    public string SyncOpenColorServer
    {
      get
      {
        return _syncOpenColorServer;
      }
      set
      {
        _syncOpenColorServer = value;
      }
    }
    [QUARORIODisplay("OpenColor Server", "ColorProof Update Center Settings", "Address that will be used to establish connection with OpenColor server for Update Center",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorServer",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorServer_Desc",
      ContainsDefaultValue = true, Priority = 13)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public string SyncOpenColorServerDisplayProperty
    {
      get
      {
        return SyncOpenColorServer;
      }
      set
      {
        bool isCorrect = true;

        if (!string.IsNullOrEmpty(value))
        {
          if (value.Contains("."))
          {
            System.Text.RegularExpressions.Regex IpAddressRegex = new System.Text.RegularExpressions.Regex(@"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
            if (!IpAddressRegex.IsMatch(value))
            {
              MessageBox.Show(Properties.Resources.SystemGeneral_CentralizedColorManagementSettings_InvalidOpenColorServerAddressError,
                _productInfo.ProductCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              isCorrect = false;
            }
          }
          else if (value.StartsWith(@"\"))
          {
            MessageBox.Show(Properties.Resources.SystemGeneral_CentralizedColorManagementSettings_InvalidOpenColorServerAddressError, _productInfo.ProductCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            isCorrect = false;
          }
        }

        if (isCorrect)
        {
          SyncOpenColorServer = value;

          WriteDbInfoInternal("ColorProofUpdateCenter", "SyncOpenColorServer", SyncOpenColorServer);
        }
      }
    }

    /// <summary>
    /// Indicates whether to use or not sub space profiling. This only applies when requesting profiles through an OpenColorStandard.
    /// </summary>
    [QUARORIODisplay("Use latest MXN profiling", "ColorProof Update Center Settings", "Option specifying whether to use or not subspace option when reqeusting profiles through the configured OC standard",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_OC_UseEnhancedProfilingGlobal",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_OC_UseEnhancedProfilingGlobal_Desc",
      ContainsDefaultValue = true, Priority = 11)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public bool SyncUseEnhancedProfilingGlobal
    {
      get
      {
        if (_syncUseEnhancedProfilingGlobal.HasValue)
        {
          return _syncUseEnhancedProfilingGlobal.Value;
        }

        // The default is false. Values are read from the database only when enhanced profiling is
        // allowed, and a missing stored value then means true.
        _syncUseEnhancedProfilingGlobal = false;

        if (IsEnhancedProfilingAllowed)
        {
          string databaseValue;
          ReadDbInfoInternal("ColorProofUpdateCenter", "SyncUseEnhancedProfilingGlobal", out databaseValue);

          if (string.IsNullOrEmpty(databaseValue))
          {
            _syncUseEnhancedProfilingGlobal = true;
          }
          else
          {
            bool parsedValue;
            if (bool.TryParse(databaseValue, out parsedValue))
            {
              _syncUseEnhancedProfilingGlobal = parsedValue;
            }
          }
        }

        return _syncUseEnhancedProfilingGlobal.Value;
      }
      // Reading IsEnhancedProfilingAllowed here can trigger its one-time database read.
      set
      {
        // in case somebody just want to set the value even though it is not permitted -> set to false
        if (IsEnhancedProfilingAllowed)
        {
          _syncUseEnhancedProfilingGlobal = value;
        }
        else
        {
          _syncUseEnhancedProfilingGlobal = false;
        }

      }

    }

    public bool IsEnhancedProfilingAllowed
    {
      get
      {
        if (_isEnhancedProfilingAllowed.HasValue)
        {
          return _isEnhancedProfilingAllowed.Value;
        }

        // A missing or unparsable SubSpaceEngine/Enable entry leaves the feature allowed. The
        // result is cached for the lifetime of this object.
        _isEnhancedProfilingAllowed = true;

        string databaseValue;
        ReadDbInfoInternal("SubSpaceEngine", "Enable", out databaseValue);

        bool parsedValue;
        if (!string.IsNullOrEmpty(databaseValue) && bool.TryParse(databaseValue, out parsedValue))
        {
          _isEnhancedProfilingAllowed = parsedValue;
        }


        return _isEnhancedProfilingAllowed.Value;
      }
      set
      {
        _isEnhancedProfilingAllowed = value;
      }

    }

    public string ColorProofUpdateCenterFTPAddress
    {
      get
      {
        return _colorProofUpdateCenterFTPAddress;
      }
      set
      {
        _colorProofUpdateCenterFTPAddress = value;
      }
    }

    public string ColorProofUpdateCenterFTPUsername
    {
      get
      {
        return _colorProofUpdateCenterFTPUsername;
      }
      set
      {
        _colorProofUpdateCenterFTPUsername = value;
      }
    }

    public string ColorProofUpdateCenterFTPPassword
    {
      get
      {
        return _colorProofUpdateCenterFTPPassword;
      }
      set
      {
        _colorProofUpdateCenterFTPPassword = value;
      }
    }

    public DateTime ColorProofUpdateCenterLastExecuteDate
    {
      get
      {
        // DateTime.MinValue is used as the "not loaded" marker. A stored MinValue therefore causes
        // a re-read on every get.
        if (_colorProofUpdateCenterLastExecuteDate == DateTime.MinValue)
        {
          string lastExecDateStr = string.Empty;
          ReadDbInfoInternal("UpdateBackup", "UpdateSchedulerLastExecutionDate", out lastExecDateStr);

          if (string.IsNullOrEmpty(lastExecDateStr))
          {
            GetConfigAppSetting("UpdateSchedulerLastExecutionDate", out lastExecDateStr);
          }

          if (!string.IsNullOrEmpty(lastExecDateStr))
          {
            if (!DateTime.TryParse(lastExecDateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out _colorProofUpdateCenterLastExecuteDate))
            {
              Logging.LogMessage(
                    "LastExecutedDate cannot be parsed.");
            }
          }
        }
        return _colorProofUpdateCenterLastExecuteDate;
      }
      set
      {
        if (_colorProofUpdateCenterLastExecuteDate != value)
        {
          _colorProofUpdateCenterLastExecuteDate = value;
          // The date is stored with the invariant culture so that the invariant parse in the
          // getter can read it back.
          WriteDbInfoInternal("UpdateBackup", "UpdateSchedulerLastExecutionDate", value.ToString(CultureInfo.InvariantCulture));
        }
      }
    }

    public DateTime ColorProofUpdateCenterStartSchedulerDate
    {
      get
      {
        if (_colorProofUpdateCenterStartSchedulerDate == DateTime.MinValue)
        {
          string startSchedulerDateStr = string.Empty;
          ReadDbInfoInternal("UpdateBackup", "ColorProofUpdateCenterStartSchedulerDate", out startSchedulerDateStr);

          if (string.IsNullOrEmpty(startSchedulerDateStr))
          {
            GetConfigAppSetting("ColorProofUpdateCenterStartSchedulerDate", out startSchedulerDateStr);
          }

          if (!string.IsNullOrEmpty(startSchedulerDateStr))
          {
            if (!DateTime.TryParse(startSchedulerDateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out _colorProofUpdateCenterStartSchedulerDate))
            {
              Logging.LogMessage(
                "StartSchedulerDate cannot be parsed.");
            }
          }
        }
        return _colorProofUpdateCenterStartSchedulerDate;
      }
      set
      {
        if (_colorProofUpdateCenterStartSchedulerDate != value)
        {
          _colorProofUpdateCenterStartSchedulerDate = value;
          WriteDbInfoInternal("UpdateBackup", "ColorProofUpdateCenterStartSchedulerDate", value.ToString(CultureInfo.InvariantCulture));
        }
      }
    }

    [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
    [QUARORIODisplay("File Update Source Folder", "ColorProof Update Center Settings", "You can run the update from an File Update Source Folder without needing an active internet connection.",
     ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_FileUpdateSourceFolder",
     CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_FileUpdateSourceFolder_Desc",
     ContainsDefaultValue = true, Priority = 14)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public string ColorProofUpdateCenterFileUpdateSourceFolder
    {
      get
      {
        return _colorProofUpdateCenterFileUpdateSourceFolder;
      }
      set
      {
        _colorProofUpdateCenterFileUpdateSourceFolder = value;
      }
    }

    [QUARORIODisplay("OpenColor Keywords", "ColorProof Update Center Settings", "Keywords that will be used to filter OpenColor project entities for Update Center",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorKeywords",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorKeywords_Desc",
      ContainsDefaultValue = true, Priority = 12)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public string SyncOpenColorKeywords
    {
      get
      {
        return _syncOpenColorKeywords;
      }
      set
      {
        _syncOpenColorKeywords = value;
      }
    }

    [QUARORIOView("QuarorioCustomButtonViewControl", true, 150, "Name=ManageDongleSerialNumbers, IndentFromLeft=10, Text=Edit",
      typeof(Properties.Resources), "CP05ReceivingProofJobsSettings_EditBtn_Text", "CP05ReceivingProofJobsSettings_EditBtn_Text")]
    [QUARORIODisplay("OpenColor Server", "ColorProof Update Center Settings", "Address that will be used to establish connection with OpenColor server for Update Center",
      ResourceType = typeof(Properties.Resources), DisplayNameSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorServerBatchIpUpdate",
      CategoryNameSearchValue = "SystemSettings_ColorProofUpdateCenter", DisplayDescriptionSearchValue = "SystemSettings_ColorProofUpdateCenter_OpenColorServerBatchIpUpdate_Desc",
      Priority = 13)]
    [QUARORIOEnumGroup(new[] { "ColorProofUpdateCenter" }, Priority = 19)]
    public string ManageDongleSerialNumbers
    {
      get
      {
        return string.Empty;
      }
      set
      {
        OnOCBatchIpUpdateEditInvoked();
      }
    }

    private void OnOCBatchIpUpdateEditInvoked()
    {
      if (OCBatchIpUpdateEditInvoked != null)
      {
        OCBatchIpUpdateEditInvoked(this, new EventArgs());
      }
    }

    /// <summary>
    /// Update all data related to ColorProof Update Center functionality
    /// </summary>
    /// <returns>true if settings were written to db with success. false otherwise</returns>
    public bool UpdateColorProofUpdateCenter(
      string fileUpdateSourceFolder,
      string ftpAddress,
      string ftpUsername,
      string ftpPassword,
      string syncOpenColorServer, string syncOpenColorKeywords,
      bool syncUseEnhancedProfiling,
      bool automaticallySearchUpdates,
      bool automaticallyInstallUpdate,
      SelectedDaysInWeek selectedDays
      )
    {
      bool writeDbSuccessfull = false;

      // Each write runs only if all earlier ones succeeded. A failure part-way leaves the earlier
      // keys written and the in-memory values unchanged.
      writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "SyncOpenColorServer", syncOpenColorServer);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "SyncOpenColorKeywords", syncOpenColorKeywords);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "SyncUseEnhancedProfilingGlobal", syncUseEnhancedProfiling.ToString());

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallyInstallUpdates", automaticallyInstallUpdate.ToString());

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallySearchUpdates", automaticallySearchUpdates.ToString());

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFileUpdateSourceFolder", fileUpdateSourceFolder);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPAddress", ftpAddress);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPUsername", ftpUsername);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPPassword", ftpPassword);

      if (writeDbSuccessfull)
        writeDbSuccessfull = WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterSelectedDays", selectedDays.ToString());

      // The in-memory values are set only after all writes succeed. Setting
      // AutomaticallyInstallUpdates raises OnAutomaticallyInstallUpdates. SelectedDays writes its
      // key to the database a second time.
      if (writeDbSuccessfull)
      {
        _cpSystem.SystemDefaults.SyncOpenColorServer = syncOpenColorServer;
        _cpSystem.SystemDefaults.SyncOpenColorKeywords = syncOpenColorKeywords;
        _cpSystem.SystemDefaults.SyncUseEnhancedProfilingGlobal = syncUseEnhancedProfiling;

        _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallyInstallUpdates = automaticallyInstallUpdate;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallySearchUpdates = automaticallySearchUpdates;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterFileUpdateSourceFolder = fileUpdateSourceFolder;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterFTPAddress = ftpAddress;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterFTPUsername = ftpUsername;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterFTPPassword = ftpPassword;
        _cpSystem.SystemDefaults.ColorProofUpdateCenterSelectedDays = selectedDays;
      }

      return writeDbSuccessfull;
    }

    /// <summary>
    /// Update all default settings used for defining job cleanup settings
    /// </summary>
    public bool UpdateDefaultCleanUpSettings(
      JobCleanupMode cleanupMode,
      int cleanupCount,
      int cleanupTime,
      DayTimeUnit dayTimeUnit)
    {
      string confSection = "DefaultCleanupSettings";

      //Write info to Db
      bool res1 = WriteDbInfoInternal(confSection, "JobCleanupMode", cleanupMode.ToString());
      bool res2 = WriteDbInfoInternal(confSection, "CleanupCountValue", cleanupCount.ToString(NumberFormatInfo.InvariantInfo));
      bool res3 = WriteDbInfoInternal(confSection, "CleanupTimeValue", cleanupTime.ToString(NumberFormatInfo.InvariantInfo));
      bool res4 = WriteDbInfoInternal(confSection, "CleanupTimeUnit", dayTimeUnit.ToString());

      bool returnResult = res1 && res2 && res3 && res4;

      if (returnResult)
      {
        _cpSystem.SystemDefaults.JobCleanupMode = cleanupMode;
        _cpSystem.SystemDefaults.CleanupCountValue = cleanupCount;
        _cpSystem.SystemDefaults.CleanupTimeValue = cleanupTime;
        _cpSystem.SystemDefaults.CleanupTimeUnit = dayTimeUnit;
      }

      return returnResult;
    }

    /// <summary>
    /// Update the default length, resolution and screen units.
    /// </summary>
    public bool UpdateDefaultUnits(LengthUnit lengthUnit, ResolutionUnit resolutionUnit, ScreenSizeUnit screenSizeUnit)
    {
      bool res1 = WriteDbInfoInternal("SystemDefaults", "Unit", lengthUnit.ToString());

      // The UnitID write depends on the Unit write. Its own result is not counted in the return
      // value.
      if (res1)
      {
        Guid unitId = _cpSystem.SystemPools.Units.GetLengthUnitID(lengthUnit);
        WriteDbInfoInternal("Defaults", "UnitID", unitId.ToString());
      }

      bool res2 = WriteDbInfoInternal("SystemDefaults", "ResolutionUnit", resolutionUnit.ToString());
      bool res3 = WriteDbInfoInternal("SystemDefaults", "ScreenUnit", screenSizeUnit.ToString());

      bool returnResult = res1 && res2 && res3;

      if (returnResult)
      {
        _cpSystem.SystemDefaults.DefaultUnit = lengthUnit;
        _cpSystem.SystemDefaults.DefaultResolutionUnit = resolutionUnit;
        _cpSystem.SystemDefaults.DefaultScreenUnit = screenSizeUnit;
      }

      return returnResult;
    }

    /// <summary>
    /// Update the History Center cleanup setting.
    /// </summary>
    /// <param name="historyCenterCleanupPeriodWeeks">The cleanup period in weeks.</param>
    public bool UpdateHistoryCenterSettings(int historyCenterCleanupPeriodWeeks)
    {
      bool writeResult = WriteDbInfoInternal("HistoryCenter", "HistoryCenterCleanupPeriodWeeks", historyCenterCleanupPeriodWeeks.ToString());

      if (writeResult)
      {
        _cpSystem.SystemDefaults.HistoryCenterCleanupPeriodWeeks = historyCenterCleanupPeriodWeeks;
      }

      return writeResult;
    }

    /// <summary>
    /// Update all default settings for defining color system.
    /// </summary>
    public bool UpdateIccEngine(ICCEngine iccEngine)
    {
      bool iccEngineChangedSuccesfully = WriteDbInfoInternal("ICCDefaults", "ICCEngine", iccEngine.ToString());

      if (iccEngineChangedSuccesfully)
      {
        _cpSystem.SystemDefaults.ICCDefaults.ICCEngine = iccEngine;
      }

      return iccEngineChangedSuccesfully;
    }

    /// <summary>
    /// Update the image placement settings.
    /// </summary>
    public bool UpdateImagePlacement(double distanceX, double distanceY, double imageMovementStep)
    {
      bool res1 = WriteDbInfoInternal("ImagePlacement", "DistanceX", distanceX.ToString(NumberFormatInfo.InvariantInfo));
      bool res2 = WriteDbInfoInternal("ImagePlacement", "DistanceY", distanceY.ToString(NumberFormatInfo.InvariantInfo));
      bool res3 = WriteDbInfoInternal("ImagePlacement", "ImageMovementStep", imageMovementStep.ToString(NumberFormatInfo.InvariantInfo));
      bool returnResult = res1 && res2 && res3;

      if (returnResult)
      {
        _cpSystem.ImagePlacement.DistanceX = distanceX;
        _cpSystem.ImagePlacement.DistanceY = distanceY;
        _cpSystem.ImagePlacement.ImageMovementStep = imageMovementStep;
      }

      return returnResult;
    }

    /// <summary>
    /// Update the proof report settings.
    /// </summary>
    /// <param name="activateProofReport">Defines whether the ProofReport should be activated.</param>
    /// <param name="outputFormat">The OutputFormat of the Proof Report</param>
    public bool UpdateProofReportSettings(bool activateProofReport, string outputFormat)
    {
      bool retVal = false;

      retVal = WriteDbInfoInternal("ProofReport", "ActivateProofReport", activateProofReport.ToString());
      if (retVal)
      {
        retVal = WriteDbInfoInternal("ProofReport", "OutputFormat", outputFormat);
      }

      if (retVal)
      {
        _cpSystem.SystemDefaults.ActivateProofReport = activateProofReport;
        _cpSystem.SystemDefaults.OutputFormat = outputFormat;
      }

      return retVal;
    }

    public bool UpdateUserStatistics(bool sendUserStatistics)
    {
      bool funcResult = WriteDbInfoInternal("SystemDefaults", "SendUserStatistics", sendUserStatistics.ToString());

      if (funcResult)
      {
        _cpSystem.SystemDefaults.SendUserStatistics = sendUserStatistics;
      }

      return funcResult;
    }

    public bool UpdateMeasurementOutputDataFolderSettings(bool isCleanupEnabled, int cleanupPeriodNode)
    {
      // The result starts true, so if neither value changed, nothing is written and the method
      // reports success.
      bool funcResult = true;

      if (isCleanupEnabled != _cpSystem.SystemDefaults.IsMeasurementOutputDataCleanupEnabled)
      {
        funcResult = WriteDbInfoInternal("MeasurementOutputDataFolder", "EnableMeasurementOutputDataCleanup", isCleanupEnabled.ToString());

        if (funcResult)
        {
          _cpSystem.SystemDefaults.IsMeasurementOutputDataCleanupEnabled = isCleanupEnabled;
        }
      }

      if (cleanupPeriodNode != _cpSystem.SystemDefaults.MeasurementOutputDataCleanupPeriodDays)
      {
        // `&=` still performs the second write when the first failed. In that case the period is
        // not applied in memory, because funcResult is false.
        funcResult &= WriteDbInfoInternal("MeasurementOutputDataFolder", "MeasurementOutputDataCleanupPeriodDays", cleanupPeriodNode.ToString());

        if (funcResult)
        {
          _cpSystem.SystemDefaults.MeasurementOutputDataCleanupPeriodDays = cleanupPeriodNode;
        }
      }
      return funcResult;
    }

    /// <summary>
    /// Returns the folder which contains the Open Color Profiles for downloading.
    /// </summary>
    public string OpenColorProfilesReservedFolderPath
    {
      get
      {
        return _openColorProfilesReservedFolderPath;
      }
    }

    /// <summary>
    /// Update the productivity settings.
    /// </summary>
    public bool UpdateProductivity(bool isAutoReassignPrinterOn, bool isHoldOnDuplicateOn)
    {
      bool write1 = WriteDbInfoInternal("Productivity", "IsAutoReassignPrinterOn", isAutoReassignPrinterOn.ToString());

      if (write1)
      {
        _cpSystem.SystemDefaults.IsAutoReassignPrinterOn = isAutoReassignPrinterOn;
      }

      // `&` evaluates both operands, so the second write happens even if the first failed. write2
      // is then false, and only the printer reassign setting may have been applied.
      bool write2 = write1 & WriteDbInfoInternal("Productivity", "IsHoldOnDuplicateOn", isHoldOnDuplicateOn.ToString());

      if (write2)
      {
        _cpSystem.SystemDefaults.IsHoldOnDuplicateOn = isHoldOnDuplicateOn;
      }

      return write2;
    }

    /// <summary>
    /// Update the scaling method.
    /// </summary>
    public bool UpdateScalingMethod(ScaleOption scaleOption)
    {
      bool funcResult = WriteDbInfoInternal("SystemDefaults", "ScalingMethod", scaleOption.ToString());

      if (funcResult)
      {
        _cpSystem.SystemDefaults.ScaleType = scaleOption;
      }

      return funcResult;
    }

    #endregion
    #region [Public Methods from CPTools.Pools.Settings.settings(deprecated) ]
    /// <summary>
    /// Saves the settings and the configuration file.
    /// </summary>
    public void CleanUp()
    {
      // The user settings are saved before the configuration file. If opening the file fails, the
      // method returns after the settings save, without throwing.
      Settings.Default.Save();

      if (_config == null)
      {
        ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
        fileMap.ExeConfigFilename = _configFilePath;

        try
        {
          _config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }
        catch (Exception ex)
        {
          Trace(ex, "CleanUp");
          return;
        }
      }

      try
      {
        _config.Save(ConfigurationSaveMode.Full);
      }
      catch (Exception ex)
      {
        Trace(ex, "CleanUp");
      }
    }

    public bool GetAppConfigObject(string typeString, out object configObject)
    {
      try
      {
        // A setting found in the user section of the configuration file takes precedence. If it is
        // missing, the compiled default is copied into the section so that a later Save persists
        // it.
        SettingElement se = _userSection.Settings.Get(typeString);
        if (se != null)
        {
          configObject = se.Value.ValueXml.InnerXml;
        }
        else
        {
          configObject = Settings.Default[typeString];
          se = new SettingElement(typeString, SettingsSerializeAs.String);

          XmlDocument doc = new XmlDocument();
          // The default is wrapped in a value element as raw XML, so characters like < or & in it
          // make LoadXml throw. The catch below then returns false.
          doc.LoadXml("<value>" + configObject.ToString() + "</value>");

          se.Value.ValueXml = doc.DocumentElement;
          _userSection.Settings.Add(se);
        }
      }

      catch (Exception ex)
      {
        Trace(ex, "GetAppConfigObject " + typeString);
        configObject = null;
        return false;
      }

      return true;
    }

    public bool GetConfigAppSetting(string key, out bool value)
    {
      value = false;
      string stringValue;

      if (GetConfigAppSetting(key, out stringValue))
      {
        return bool.TryParse(stringValue, out value);
      }
      return false;
    }

    public bool GetConfigAppSetting(string key, out string value)
    {
      try
      {
        // The indexer returns null for a missing key, and reading .Value then throws. The catch
        // turns that into a false result and a trace entry.
        value = Config.AppSettings.Settings[key].Value;
        return true;
      }
      catch (Exception ex)
      {
        value = null;
        Trace(ex, "GetConfigAppSetting " + key);
        return false;
      }
    }

    /// <summary>
    /// Gets the xml node containing defaults for the object. Note that the returned XML is
    /// absolute and not relative.
    /// </summary>
    /// <param name="typeString">The type to be created.</param>
    /// <param name="customFileXml">The contents of the custom defaults file, if any.</param>
    /// <returns>The defaults.</returns>
    public string GetDefaultsFromFile(string typeString, ref string customFileXml)
    {
      // NOTE: the returned XML has been processed to replace CP variables.

      object stringObject = string.Empty;

      // Try to get string from config file.
      if (!GetAppConfigObject(typeString, out stringObject) || (stringObject == null))
      {
        return string.Empty;
      }

      string fileName = String.Empty;
      PathType type = PathType.CPAppData;

      bool translateOk;

      // Access to the shared path translator is serialised by locking on it. The same lock is used
      // in GetLabelTemplateAbsolutePath.
      lock (_pathTranslator)
      {
        translateOk = _pathTranslator.TranslateToAbsolutePath((string)stringObject, ref fileName, ref type);
      }

      TraceIf(!translateOk, TraceLevels.Errors, "CPSystemDefaults: Path translator failed");

      // Occurrences of *CPAppData* in the XML are replaced by the translator's system path.
      string toBeReplaced = "*" + PathType.CPAppData + "*";
      string replacementStr = _pathTranslator.SystemPath;
      var replaceAll = SearchAndReplace.Create(toBeReplaced, replacementStr);

      // Read replaces the variable
      string returnStr;
      if (!replaceAll.SearchInXmlFileAndCreateModifiedString(fileName, out returnStr).Succeeded)
      {
        return string.Empty;
      }

      // The custom variant is the same file name prefixed with "Custom" in the same folder. For
      // example, C:\x\Job.xml becomes C:\x\CustomJob.xml.
      int lastIndex = fileName.LastIndexOf(@"\");
      if (lastIndex > 0)
      {
        lastIndex++;
        string customfp = fileName.Substring(0, lastIndex);
        customfp = customfp + "Custom";
        customfp = customfp + fileName.Substring(lastIndex, fileName.Length - lastIndex);
        if (File.Exists(customfp))
        {
          if (!replaceAll.SearchInXmlFileAndCreateModifiedString(customfp, out customFileXml).Succeeded)
          {
            customFileXml = string.Empty;
          }
        }
        else
        {
          customFileXml = string.Empty;
        }
      }

      // This is not very effective, but pretty robust. Convert the
      // returned string to an XmlNode.
      XmlDocument doc = new XmlDocument();

      try
      {
        // Both documents are parsed to check them and normalise them. A parse error in either one
        // clears both results.
        if (!string.IsNullOrEmpty(customFileXml))
        {
          doc.LoadXml(customFileXml);
          customFileXml = doc.InnerXml;
        }
        doc.LoadXml(returnStr);
      }
      catch (XmlException e)
      {
        Trace(e, "GetDefaultsFromFile");
        customFileXml = string.Empty;
        return string.Empty;
      }

      return doc.InnerXml;
    }

    public AnchorStyles GetLabelPosFromDefault()
    {
      return AnchorStyles.Bottom;
    }

    public Guid GetStripFromDefault()
    {
      return Guid.Empty;
    }

    /// <summary>
    /// Returns the name of the operating system together with its service pack.
    /// </summary>
    public string GetOSandSP()
    {
      OperatingSystem os = Environment.OSVersion;
      string osName = string.Empty;

      // Version 5.x is mapped to marketing names. Every other version uses the framework's version
      // string.
      if (os.Version.Major == 5)
      {
        switch (os.Version.Minor)
        {
          case 0:
            osName = "Windows 2000";
            break;
          case 1:
            osName = "Windows XP";
            break;
          case 2:
            osName = "Windows Server 2003";
            break;
          default:
            osName = os.ToString();
            break;
        }
      }
      else
      {
        osName = os.VersionString;
      }

      return string.Format("{0} {1}", osName, os.ServicePack);
    }

    /// <summary>
    /// Returns the absolute path of the label template and the path of its custom variant.
    /// </summary>
    public string GetLabelTemplateAbsolutePath(string typeString, ref string customfile)
    {
      string fileName = string.Empty;

      try
      {
        object stringObject = string.Empty;

        if (!GetAppConfigObject(typeString, out stringObject) || (stringObject == null))
        {
          return string.Empty;
        }

        PathType type = PathType.CPAppData;

        lock (_pathTranslator)
        {
          _pathTranslator.TranslateToAbsolutePath((string)stringObject, ref fileName, ref type);
        }

        // The custom path is built the same way as in GetDefaultsFromFile, with "Custom" prepended
        // to the file name. The file is not checked for existence here.
        int lastIndex = fileName.LastIndexOf(@"\");
        if (lastIndex > 0)
        {
          lastIndex++;
          string customfp = fileName.Substring(0, lastIndex);
          customfp = customfp + "Custom";
          customfp = customfp + fileName.Substring(lastIndex, fileName.Length - lastIndex);
          customfile = customfp;
        }
      }
      catch (Exception)
      {
        fileName = string.Empty;
        customfile = string.Empty;
      }

      return fileName;
    }

    /// <summary>
    /// This must run after construction, once the system exists. Until then, database access goes
    /// through _systemDB or _dbCommon only. Enum.Parse and Boolean.Parse throw on malformed stored
    /// values and abort the rest of the load.
    /// </summary>
    public void Init(ICPSystem cpSystem)
    {
      _cpSystem = cpSystem;

      if (_cpSystem != null)
      {
        object o;
        string val = string.Empty;

        if (ReadDbInfoInternal("SystemDefaults", "Unit", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(LengthUnit), val, true);
          cpSystem.SystemDefaults.DefaultUnit = (LengthUnit)o;
        }
        if (ReadDbInfoInternal("SystemDefaults", "ResolutionUnit", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(ResolutionUnit), val, true);
          cpSystem.SystemDefaults.DefaultResolutionUnit = (ResolutionUnit)o;
        }

        if (ReadDbInfoInternal("ColorProofUpdateCenter", "SyncOpenColorServer", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.SyncOpenColorServer = val;
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "SyncOpenColorKeywords", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.SyncOpenColorKeywords = val;
        }
        // Search and install default to true, and that default is persisted, when the row cannot
        // be read or is empty.
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallySearchUpdates", out val))
        {
          if (!string.IsNullOrEmpty(val))
          {
            _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallySearchUpdates = Boolean.Parse(val);
          }
          else
          {
            SetDefaultValueColorProofUpdateCenterAutomaticallySearchUpdates();
          }
        }
        else
        {
          SetDefaultValueColorProofUpdateCenterAutomaticallySearchUpdates();
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallyInstallUpdates", out val))
        {
          if (!string.IsNullOrEmpty(val))
          {
            _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallyInstallUpdates = Boolean.Parse(val);
          }
          else
          {
            SetDefaultValueColorProofUpdateCenterAutomaticallyInstallUpdates();
          }
        }
        else
        {
          SetDefaultValueColorProofUpdateCenterAutomaticallyInstallUpdates();
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPPassword", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.ColorProofUpdateCenterFTPPassword = val;
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterSelectedDays", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.ColorProofUpdateCenterSelectedDays = new SelectedDaysInWeek(val);
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPUsername", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.ColorProofUpdateCenterFTPUsername = val;
        }
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFTPAddress", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.ColorProofUpdateCenterFTPAddress = val;
        }
        // An empty or unreadable source folder falls back to the repository under the suite's
        // application data folder. That fallback is written to the database.
        if (ReadDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFileUpdateSourceFolder", out val))
        {
          if (!string.IsNullOrEmpty(val))
          {
            cpSystem.SystemDefaults.ColorProofUpdateCenterFileUpdateSourceFolder = val;
          }
          else
          {
            cpSystem.SystemDefaults.ColorProofUpdateCenterFileUpdateSourceFolder = GetDefaultZipRepositoryFolder();
          }
        }
        else
        {
          cpSystem.SystemDefaults.ColorProofUpdateCenterFileUpdateSourceFolder = GetDefaultZipRepositoryFolder();
        }


        if (ReadDbInfoInternal("ProofReport", "ActivateProofReport", out val) && !string.IsNullOrEmpty(val))
        {
          o = Boolean.Parse(val);
          cpSystem.SystemDefaults.ActivateProofReport = (Boolean)o;
        }

        // The default report path is written back so that the database always holds a value after
        // the first start.
        if (ReadDbInfoInternal("ProofReport", "OutputFormat", out val))
        {
          if (!string.IsNullOrEmpty(val))
          {
            cpSystem.SystemDefaults.OutputFormat = val;
          }
          else
          {
            cpSystem.SystemDefaults.OutputFormat = SoftwareSuiteEnvironment.GetAppDataPathForSuite() + @"Proof Report\<identifier>\<filename>.xml";
            WriteDbInfoInternal("ProofReport", "OutputFormat", cpSystem.SystemDefaults.OutputFormat);
          }
        }
        else
        {
          cpSystem.SystemDefaults.OutputFormat = SoftwareSuiteEnvironment.GetAppDataPathForSuite() + @"Proof Report\<identifier>\<filename>.xml";
          WriteDbInfoInternal("ProofReport", "OutputFormat", cpSystem.SystemDefaults.OutputFormat);
        }

        if (ReadDbInfoInternal("Productivity", "IsAutoReassignPrinterOn", out val) && !string.IsNullOrEmpty(val))
        {
          o = Boolean.Parse(val);
          cpSystem.SystemDefaults.IsAutoReassignPrinterOn = (Boolean)o;
        }

        if (ReadDbInfoInternal("Productivity", "IsHoldOnDuplicateOn", out val) && !string.IsNullOrEmpty(val))
        {
          o = Boolean.Parse(val);
          cpSystem.SystemDefaults.IsHoldOnDuplicateOn = (Boolean)o;
        }

        if (ReadDbInfoInternal("SystemDefaults", "ScreenUnit", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(ScreenSizeUnit), val, true);
          cpSystem.SystemDefaults.DefaultScreenUnit = (ScreenSizeUnit)o;
        }
        if (ReadDbInfoInternal("RipSettings", "AllowDefaultFont", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.AllowDefaultFont = Convert.ToBoolean(val);
        }
        if (ReadDbInfoInternal("RipSettings", "DefaultFontName", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.DefaultFontName = val;
        }
        if (ReadDbInfoInternal("RipSettings", "DefaultFontDirectory", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.DefaultFontDirectory = val;
        }
        if (ReadDbInfoInternal("RipSettings", "RipOutputFolder", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.RipOutputFolder = val;
        }
        if (ReadDbInfoInternal("RipSettings", "ScaleFactor", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.ScaleFactor = XmlConvert.ToInt32(val);
        }
        if (ReadDbInfoInternal("SystemDefaults", "ScalingMethod", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(ScaleOption), val, true);
          cpSystem.SystemDefaults.ScaleType = (ScaleOption)o;
        }
        if (ReadDbInfoInternal("ICCDefaults", "ICCEngine", out val) && !string.IsNullOrEmpty(val))
        {
          // A stored "Logo" engine name is mapped to GMGICC before parsing.
          if (val == "Logo")
            val = "GMGICC";

          o = Enum.Parse(typeof(ICCEngine), val, true);
          cpSystem.SystemDefaults.ICCDefaults.ICCEngine = (ICCEngine)o;
        }

        if (ReadDbInfoInternal("CPPathVariable", "*FileSystem*", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.RipProperties.AdvancedRipProperties.BaseDir = val;
        }

        // Optional Analytics
        if (ReadDbInfoInternal("Defaults", "IsAnalyticsEnabled", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.IsAnalyticsEnabled = Convert.ToBoolean(val);
        }
        // Optional Update
        if (ReadDbInfoInternal("Defaults", "IsUpdateEnabled", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.IsUpdateEnabled = Convert.ToBoolean(val);
        }

        bool bValue;
        // A successful read of an empty or unparsable value resets statistics to false, because
        // TryParse yields false.
        if (ReadDbInfoInternal("SystemDefaults", "SendUserStatistics", out val))
        {
          bool.TryParse(val, out bValue);
          _cpSystem.SystemDefaults.SendUserStatistics = bValue;
        }

        if (ReadDbInfoInternal("SystemDefaults", "DeleteEntriesMethod", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(EntriesMethod), val, true);
          cpSystem.SystemDefaults.LoggerEntriesMethod = (EntriesMethod)o;
        }
        if (ReadDbInfoInternal("SystemDefaults", "MaxNumberOfEntries", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.LoggerMaxNumberOfEntries = Convert.ToInt32(val);
        }
        if (ReadDbInfoInternal("SystemDefaults", "LoggerTimeUnits", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(TimeUnits), val, true);
          cpSystem.SystemDefaults.LoggerTimeUnits = (TimeUnits)o;
        }
        if (ReadDbInfoInternal("SystemDefaults", "LoggerFilePath", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.LoggerFilePath = val;
        }
        if (ReadDbInfoInternal("SystemDefaults", "LoggerTime", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.LoggerTime = Convert.ToInt32(val);
        }
        if (ReadDbInfoInternal("SystemDefaults", "LoggerEnableBackup", out val) && !string.IsNullOrEmpty(val))
        {
          _cpSystem.SystemDefaults.LoggerEnableBackup = Convert.ToBoolean(val);
        }
        if (ReadDbInfoInternal("DefaultCleanupSettings", "JobCleanupMode", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(JobCleanupMode), val, true);
          cpSystem.SystemDefaults.JobCleanupMode = (JobCleanupMode)o;
        }
        if (ReadDbInfoInternal("DefaultCleanupSettings", "CleanupCountValue", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.CleanupCountValue = Convert.ToInt32(val);
        }
        if (ReadDbInfoInternal("DefaultCleanupSettings", "CleanupTimeValue", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.CleanupTimeValue = Convert.ToInt32(val);
        }
        if (ReadDbInfoInternal("DefaultCleanupSettings", "CleanupTimeUnit", out val) && !string.IsNullOrEmpty(val))
        {
          o = Enum.Parse(typeof(DayTimeUnit), val, true);
          cpSystem.SystemDefaults.CleanupTimeUnit = (DayTimeUnit)o;
        }
        if (ReadDbInfoInternal("MeasurementOutputDataFolder", "EnableMeasurementOutputDataCleanup", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.IsMeasurementOutputDataCleanupEnabled = Convert.ToBoolean(val);
        }
        if (ReadDbInfoInternal("MeasurementOutputDataFolder", "MeasurementOutputDataCleanupPeriodDays", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.MeasurementOutputDataCleanupPeriodDays = Convert.ToInt32(val);
        }
        if (ReadDbInfoInternal("ShowWarningsToUserSettings", "ShowWarningsAboutNetworkQualityToUser", out val) && !string.IsNullOrEmpty(val))
        {
          cpSystem.SystemDefaults.ShowWarningsAboutNetworkQualityToUser = Convert.ToBoolean(val);
        }
      }
    }

    public string LoadHotfolderReferenceXml()
    {
      object stringObject;

      if (!GetAppConfigObject("WorkflowDefaults", out stringObject))
      {
        return null;
      }

      string fileName = String.Empty;
      PathType type = PathType.CPAppData;

      // If the WorkflowDefaults setting is missing, this method returns null. A malformed
      // hotfolder file, or one without a Hotfolder node, throws instead.
      if (!_pathTranslator.TranslateToAbsolutePath((string)stringObject, ref fileName, ref type))
      {
        return null;
      }

      if (string.IsNullOrEmpty(fileName))
      {
        return null;
      }

      if (!File.Exists(fileName))
      {
        return null;
      }

      XmlDocument xml = new XmlDocument();
      xml.Load(fileName);

      return XmlTool.GetXmlNode(xml.DocumentElement, "Hotfolder").OuterXml;
    }

    public string MaxIntervalInWeeks()
    {
      return MAX_REPEAT_INTERVAL_IN_WEEKS;
    }

    public string MinIntervalInWeeks()
    {
      return MIN_REPEAT_INTERVAL_IN_WEEKS;
    }
    #endregion

    #region [Private Methods from CPTools.Pools.Settings.settings(deprecated) ]
    private string GetDefaultZipRepositoryFolder()
    {
      // Save in DB the default value
      var res = DefaultRepositoryPath;

      WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterFileUpdateSourceFolder", res);

      return res;
    }

    private void SetDefaultValueColorProofUpdateCenterAutomaticallyInstallUpdates()
    {
      _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallyInstallUpdates = true;
      WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallyInstallUpdates", bool.TrueString);
    }

    private void SetDefaultValueColorProofUpdateCenterAutomaticallySearchUpdates()
    {
      _cpSystem.SystemDefaults.ColorProofUpdateCenterAutomaticallySearchUpdates = true;
      WriteDbInfoInternal("ColorProofUpdateCenter", "ColorProofUpdateCenterAutomaticallySearchUpdates", bool.TrueString);
    }

    private void OpenConfigFile()
    {
      // A missing or invalid configuration file is recreated from the embedded resource before it
      // is opened. Failures here are rethrown and stop construction.
      if (!TestConfigFile())
      {
        try
        {
          FileStream fs = File.Create(_configFilePath);
          fs.Write(global::CPTools.Pools.Properties.Resources.ColorProof_exe_config, 0, global::CPTools.Pools.Properties.Resources.ColorProof_exe_config.Length);
          fs.Close();
        }
        catch (Exception ex)
        {
          Trace(ex, "OpenConfigFile");
          throw ex;
        }
      }

      // Read out seetings
      ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
      fileMap.ExeConfigFilename = _configFilePath;

      try
      {
        _config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
      }
      catch (Exception ex)
      {
        Trace(ex, "OpenConfigFile - Config2: " + _configFilePath);
        _config = null;
        throw ex;
      }

      // The first call's result is unused. The second call assumes the userSettings group exists,
      // which TestConfigFile has checked.
      _config.GetSectionGroup("userSettings");
      _userSection = (_config.GetSectionGroup("userSettings").Sections[@"QUARORIO.CP.Properties.Settings"] as ClientSettingsSection);
    }

    /// <summary>
    /// Each value found in the configuration file overrides its field initialiser. Unparsable
    /// values throw, because Enum.Parse and XmlConvert are strict.
    /// </summary>
    private void SetValue()
    {
      object o;

      if (GetAppConfigObject("Unit", out o)) _defaultUnit = (LengthUnit)Enum.Parse(typeof(LengthUnit), (string)o);
      o = null;

      if (GetAppConfigObject("ResolutionUnit", out o)) _defaultResolutionUnit = (ResolutionUnit)Enum.Parse(typeof(ResolutionUnit), (string)o);
      o = null;

      if (GetAppConfigObject("ScreenUnit", out o)) _defaultScreenUnit = (ScreenSizeUnit)Enum.Parse(typeof(ScreenSizeUnit), (string)o);
      o = null;

      if (GetAppConfigObject("JobCleanupMode", out o))
      {
        object result = QUARORIOEnumConverter.GetEnumValue(typeof(JobCleanupMode), (string)o);
        if (result != null)
        {
          _jobCleanupMode = (JobCleanupMode)result;
        }
      }
      o = null;

      if (GetAppConfigObject("CleanupCountValue", out o)) _cleanupCountValue = XmlConvert.ToInt32((string)o);
      o = null;

      if (GetAppConfigObject("CleanupTimeValue", out o)) _cleanupTimeValue = XmlConvert.ToInt32((string)o);
      o = null;

      if (GetAppConfigObject("TempCleanupValue", out o)) _tempCleanupValue = XmlConvert.ToInt32((string)o);
      o = null;

      _isTempCleanupEnabled = Settings.Default.IsTempCleanupEnabled;

      if (GetAppConfigObject("CleanupTimeUnit", out o))
      {
        object result = QUARORIOEnumConverter.GetEnumValue(typeof(DayTimeUnit), (string)o);
        if (result != null)
        {
          _cleanupTimeUnit = (DayTimeUnit)result;
        }
      }
      o = null;

      if (GetAppConfigObject("DeleteEntriesMethod", out o))
      {
        object result = QUARORIOEnumConverter.GetEnumValue(typeof(EntriesMethod), (string)o);
        if (result != null)
        {
          _deleteEntriesMethod = (EntriesMethod)result;
        }
      }
      o = null;

      if (GetAppConfigObject("MaxNumberOfEntries", out o)) _maxNumberOfEntries = XmlConvert.ToInt32((string)o);
      o = null;

      if (GetAppConfigObject("LoggerTimeUnits", out o))
      {
        object result = QUARORIOEnumConverter.GetEnumValue(typeof(TimeUnits), (string)o);
        if (result != null)
        {
          _loggerTimeUnits = (TimeUnits)result;
        }
      }
      o = null;

      if (GetAppConfigObject("LoggerTime", out o)) _loggerTime = XmlConvert.ToInt32((string)o);
      o = null;

      if (GetAppConfigObject("LoggerFilePath", out o)) _loggerFilePath = (string)o;
      o = null;

      if (GetAppConfigObject("DefaultGamutFile", out o)) _defaultGamutFile = (string)o;
      o = null;
    }

    /// <summary>
    /// Tests if an existing config file is valid.
    /// </summary>
    private bool TestConfigFile()
    {
      if (!File.Exists(_configFilePath))
      {
        return false;
      }

      // Open mapped file
      ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
      fileMap.ExeConfigFilename = _configFilePath;

      Configuration config =
          null;

      try
      {
        // open configuration file
        config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
      }
      catch
      {
        // A configuration file that cannot be opened, or that lacks the ColorProof settings
        // section, is deleted so that it can be regenerated.
        File.Delete(_configFilePath);
        return false;
      }

      // Get the configuration file
      ConfigurationSectionGroup group = config.GetSectionGroup("userSettings");
      if (group == null)
      {
        File.Delete(_configFilePath);
        return false;
      }

      // Check if settings for ColorProof are available
      if ((group.Sections[@"QUARORIO.CP.Properties.Settings"] as ClientSettingsSection) == null)
      {
        File.Delete(_configFilePath);
        return false;
      }

      // Seems to be a valid file
      return true;
    }
    #endregion
  }
}
