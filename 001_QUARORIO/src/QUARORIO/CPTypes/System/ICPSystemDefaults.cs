/*
 * Exposes the unit, cleanup, logger, sync and update-center settings as properties. All of them
 * are readable and writable except DefaultAreaUnit and OpenColorProfilesReservedFolderPath, which
 * have no setter. Two methods look defaults up by a type string: one returns a bool and hands the
 * config object out through an out parameter, and the other returns a string and can change the
 * caller's XML through a ref parameter.
 */
using QUARORIO.BasicTypes.Types;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CP.ICCDefaults;
using QUARORIO.CPTypes.Scheduler;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The system-wide settings: defaults from the configuration file, overlaid by the database's
    /// info rows.
    /// </summary>
    public interface ICPSystemDefaults
    {
        LengthUnit DefaultUnit { get; set; }

        /// <summary>
        /// Has no setter, unlike DefaultUnit, so it cannot be changed through this interface.
        /// </summary>
        AreaUnit DefaultAreaUnit { get; }

        ResolutionUnit DefaultResolutionUnit { get; set; }

        ScreenSizeUnit DefaultScreenUnit { get; set; }

        ScaleOption ScaleType { get; set; }

        IICCDefaults ICCDefaults { get; set; }

        IRipProperties RipProperties { get; set; }

        JobCleanupMode JobCleanupMode { get; set; }

        int CleanupCountValue { get; set; }

        int CleanupTimeValue { get; set; }

        DayTimeUnit CleanupTimeUnit { get; set; }

        int HistoryCenterCleanupPeriodWeeks { get; set; }

        bool ShowWarningsAboutNetworkQualityToUser { get; set; }

        bool ActivateProofReport { get; set; }

        string OutputFormat { get; set; }

        bool SendUserStatistics { get; set; }

        bool IsMeasurementOutputDataCleanupEnabled { get; set; }

        int MeasurementOutputDataCleanupPeriodDays { get; set; }

        bool IsAutoReassignPrinterOn { get; set; }

        bool IsHoldOnDuplicateOn { get; set; }

        bool IsAnalyticsEnabled { get; set; }

        bool IsUpdateEnabled { get; set; }

        EntriesMethod LoggerEntriesMethod { get; set; }

        int LoggerMaxNumberOfEntries { get; set; }

        TimeUnits LoggerTimeUnits { get; set; }

        string LoggerFilePath { get; set; }

        int LoggerTime { get; set; }

        bool LoggerEnableBackup { get; set; }

        string SyncOpenColorServer { get; set; }

        string SyncOpenColorKeywords { get; set; }

        bool SyncUseEnhancedProfilingGlobal { get; set; }

        bool ColorProofUpdateCenterAutomaticallyInstallUpdates { get; set; }

        bool ColorProofUpdateCenterAutomaticallySearchUpdates { get; set; }

        string ColorProofUpdateCenterFileUpdateSourceFolder { get; set; }

        string ColorProofUpdateCenterFTPAddress { get; set; }

        string ColorProofUpdateCenterFTPUsername { get; set; }

        string ColorProofUpdateCenterFTPPassword { get; set; }

        /// <summary>
        /// SelectedDaysInWeek keeps the days sorted, so "Thursday,monday" reads back from its
        /// ToString as "Monday,Thursday".
        /// </summary>
        SelectedDaysInWeek ColorProofUpdateCenterSelectedDays { get; set; }

        string OpenColorProfilesReservedFolderPath { get; }

        /// <summary>
        /// The object comes back through the out parameter, beside the bool result.
        /// </summary>
        bool GetAppConfigObject(string typeString, out object configObject);

        /// <summary>
        /// Passed by ref, so the caller's customFileXml may be replaced as well as a string
        /// returned.
        /// </summary>
        string GetDefaultsFromFile(string typeString, ref string customFileXml);
    }
}
