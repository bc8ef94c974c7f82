/*
 * Tests the system settings objects: defaults loaded from the application config file and overlaid
 * by database info rows, updates that write through to those rows, and update-center scheduling.
 * It also covers remote sites, measurement devices read from a file, and the mail and proof-job
 * exchange settings. Tests that need files or rows in place before loading build the TestSystem
 * with start: false and call Start afterwards. Rows are read back through the common database
 * interface, and rows saved in the background are polled for.
 */
using System;
using System.IO;
using System.Text;
using QUARORIO.BasicTypes.Types;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.RemoteProofing;
using QUARORIO.CPTypes.Scheduler;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using Xunit;

namespace QUARORIO.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Returns the stored value of one info row, or null when the row does not exist, so tests
        /// can assert that a rejected value wrote nothing.
        /// </summary>
        private static string Row(TestSystem test, string section, string key)
        {
            string value;
            return test.System.SystemDB.DBCommon.ReadDbInfo(section, key, out value) ? value : null;
        }

        /// <summary>
        /// The mail and proof-job settings save on a thread of their own.
        /// </summary>
        private static void WaitForRow(TestSystem test, string section, string key, string expected)
        {
            // Polls for up to 5000 ms, then asserts once more so a timeout fails showing the
            // actual row value.
            TestSystem.Wait(() => Row(test, section, key) == expected, 5000);
            Assert.Equal(expected, Row(test, section, key));
        }

        [Fact]
        public void SystemSettings_ConfigFileOverlaidByInfoRows()
        {
            using (TestSystem test = new TestSystem(start: false))
            {
                string config = Encoding.UTF8.GetString(CPTools.Pools.Properties.Resources.ColorProof_exe_config);
                // Starts from the shipped config and changes every <value>100</value> to 50, which
                // the logger limit picks up below.
                test.WriteFile("ColorProof.exe.config", config.Replace("<value>100</value>", "<value>50</value>"));
                IDbCommon db = test.System.SystemDB.DBCommon;
                // Info rows written before start override the config, and INCH as unit sets both
                // the length and the area unit.
                db.WriteDbInfo("SystemDefaults", "Unit", "INCH");
                db.WriteDbInfo("DefaultCleanupSettings", "JobCleanupMode", "TIME_BASED");
                db.WriteDbInfo("MeasurementOutputDataFolder", "MeasurementOutputDataCleanupPeriodDays", "30");

                test.System.Start();

                Assert.Equal(50, test.System.SystemDefaults.LoggerMaxNumberOfEntries);
                Assert.Equal(LengthUnit.INCH, test.System.SystemDefaults.DefaultUnit);
                Assert.Equal(AreaUnit.INCH, test.System.SystemDefaults.DefaultAreaUnit);
                Assert.Equal(JobCleanupMode.TIME_BASED, test.System.SystemDefaults.JobCleanupMode);
                Assert.Equal(30, test.System.SystemDefaults.MeasurementOutputDataCleanupPeriodDays);
                Assert.Contains("System settings: length unit INCH, job cleanup TIME_BASED", test.System.Describe());
            }
        }

        [Fact]
        public void SystemSettings_InvalidConfigFileIsReplacedByTheShippedOne()
        {
            using (TestSystem test = new TestSystem(start: false))
            {
                // A config without the settings section is rewritten from the shipped resource at
                // start, and the logger limit goes back to 100.
                string path = test.WriteFile("ColorProof.exe.config", "<configuration />");

                test.System.Start();

                Assert.Contains("QUARORIO.CP.Properties.Settings", File.ReadAllText(path));
                Assert.Equal(100, test.System.SystemDefaults.LoggerMaxNumberOfEntries);
            }
        }

        [Fact]
        public void SystemSettings_ChangesGoToMemoryAndInfoRows()
        {
            using (TestSystem test = new TestSystem())
            {
                CPSystemDefaults defaults = (CPSystemDefaults)test.System.SystemDefaults;

                // Cleanup settings update both memory and the info row in one call, which reports
                // success.
                Assert.True(defaults.UpdateDefaultCleanUpSettings(JobCleanupMode.TIME_BASED, 20, 3, DayTimeUnit.DAY));
                Assert.Equal(DayTimeUnit.DAY, test.System.SystemDefaults.CleanupTimeUnit);
                Assert.Equal("DAY", Row(test, "DefaultCleanupSettings", "CleanupTimeUnit"));

                defaults.HistoryCenterCleanupPeriodWeeks = 5;
                // This setter writes its row at once, so no wait is needed here.
                Assert.Equal("5", Row(test, "HistoryCenter", "HistoryCenterCleanupPeriodWeeks"));

                Assert.Equal(2, defaults.RepeatWeekInterval);
                // An interval of 0 is ignored: the value stays at the default 2 and no row is
                // written, while 4 is accepted and stored.
                defaults.RepeatWeekInterval = 0;
                Assert.Equal(2, defaults.RepeatWeekInterval);
                Assert.Null(Row(test, "UpdateBackup", "UpdateCenterSchedulerRepeatWeekInterval"));
                defaults.RepeatWeekInterval = 4;
                Assert.Equal("4", Row(test, "UpdateBackup", "UpdateCenterSchedulerRepeatWeekInterval"));
            }
        }

        [Fact]
        public void UpdateCenter_ScheduleAndSettings()
        {
            using (TestSystem test = new TestSystem())
            {
                CPSystemDefaults defaults = (CPSystemDefaults)test.System.SystemDefaults;
                Assert.True(defaults.ColorProofUpdateCenterAutomaticallySearchUpdates);
                Assert.True(defaults.SyncUseEnhancedProfilingGlobal);

                defaults.StartAt = "14:30";
                // A start time that is not a valid clock time is ignored, leaving 14:30 both in
                // memory and in the row.
                defaults.StartAt = "half past two";
                Assert.Equal("14:30", defaults.StartAt);
                Assert.Equal("14:30", Row(test, "UpdateBackup", "UpdateBackupSchedulerStartAt"));

                DateTime longAgo = new DateTime(2020, 1, 1);
                // A start date far in the past makes any reset visible: the update below leaves it
                // as it is, while switching automatic search back on moves it forward.
                defaults.ColorProofUpdateCenterStartSchedulerDate = longAgo;
                // The update turns off automatic search and enhanced profiling and sets the FTP
                // address. The days text is parsed ignoring case and stored in week order, Monday
                // before Friday.
                Assert.True(defaults.UpdateColorProofUpdateCenter("", "ftp.example.org", "user", "secret", "", "", false, false, true,
                    new SelectedDaysInWeek("friday, Monday")));
                Assert.Equal(longAgo, defaults.ColorProofUpdateCenterStartSchedulerDate);
                Assert.False(defaults.ColorProofUpdateCenterAutomaticallySearchUpdates);
                Assert.False(defaults.SyncUseEnhancedProfilingGlobal);
                Assert.Equal("ftp.example.org", test.System.SystemDefaults.ColorProofUpdateCenterFTPAddress);
                Assert.Equal("Monday,Friday", Row(test, "ColorProofUpdateCenter", "ColorProofUpdateCenterSelectedDays"));

                defaults.ColorProofUpdateCenterAutomaticallySearchUpdates = true;
                Assert.True(defaults.ColorProofUpdateCenterStartSchedulerDate > longAgo);
            }
        }

        [Fact]
        public void RemoteSites_AddFindAndRemove()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid first = Guid.NewGuid();
                Guid second = Guid.NewGuid();
                Assert.True(test.System.RemoteSitePool.UpdateRemoteSitePool(new QUARORIORemoteSite { ID = first, Name = "Hamburg" }).Succeeded);
                Assert.True(test.System.RemoteSitePool.UpdateRemoteSitePool(new QUARORIORemoteSite { ID = second, Name = "Lyon" }).Succeeded);

                Assert.Equal("Hamburg", test.System.RemoteSitePool.GetRemoteSite(first).Name);
                // Name lookup ignores case.
                Assert.Equal(second, test.System.RemoteSitePool.GetRemoteSiteByName("LYON").ID);

                Assert.True(test.System.RemoteSitePool.RemoveRemoteSite(first).Succeeded);
                // Checked after Refresh, so the removal still holds once the pool is refreshed.
                Assert.True(test.System.RemoteSitePool.Refresh().Succeeded);
                Assert.Null(test.System.RemoteSitePool.GetRemoteSite(first));
                Assert.Single(test.System.RemoteSitePool.GetAllRemoteSites());

                // Removing an ID the pool does not hold returns an error result carrying the
                // no-object-to-remove message.
                var unknown = test.System.RemoteSitePool.RemoveRemoteSite(Guid.NewGuid());
                Assert.True(unknown.IsError);
                Assert.Equal(Resources.Pools_NoObjectToRemove, unknown.UserMessage);
            }
        }

        [Fact]
        public void MeasurementDevices_ReadFromTheDeviceList()
        {
            using (TestSystem test = new TestSystem(start: false))
            {
                Guid spectro = new Guid("36ac99ef-4256-46e5-998c-6509d8430776");
                Guid scanner = Guid.NewGuid();
                // Written before start as the device list file with three entries, of which two
                // are loaded. The flags appear as True, false and 1, and 1 counts as set.
                test.WriteFile(CPDatabase.MeasurementDevicesFile, "<MeasurementDevices>"
                    + "<MeasurementDevice><ID>" + scanner + "</ID><Name>Strip Scanner</Name><IsInternal>True</IsInternal><SoftwareFilter>1</SoftwareFilter><Type>Unknown</Type></MeasurementDevice>"
                    + "<MeasurementDevice><ID>" + Guid.NewGuid() + "</ID><Name>Barbieri SpectroPad</Name><IsInternal>false</IsInternal><SoftwareFilter>false</SoftwareFilter><Type>Unknown</Type></MeasurementDevice>"
                    + "<MeasurementDevice><ID>" + spectro + "</ID><Name>Spectro</Name><IsInternal>false</IsInternal><SoftwareFilter>false</SoftwareFilter><Type>Spectro_Baybe</Type></MeasurementDevice>"
                    + "</MeasurementDevices>");

                test.System.Start();

                var devices = test.System.MeasurementDevices;
                Assert.Equal(2, devices.GetAllMeasurementDevices().Count);
                Assert.Equal("Spectro", devices.GetDefaultMeasurementDevice().Name);
                Assert.Equal(scanner, devices.GetMeasurementDeviceID("Strip Scanner"));
                Assert.Equal("Strip Scanner", devices.GetMeasurementDeviceName(scanner));
                Assert.True(devices.IsInternalMeasurementDevice(scanner));
                Assert.True(devices.HasSoftwareFilter("Strip Scanner"));
                Assert.False(devices.HasSoftwareFilter(spectro));
                // The second entry in the file is not among the loaded devices, so looking up its
                // name gives the empty ID.
                Assert.Equal(Guid.Empty, devices.GetMeasurementDeviceID("Barbieri SpectroPad"));
                Assert.Null(devices.GetMeasurementDeviceName(Guid.NewGuid()));
            }
        }

        [Fact]
        public void ProofJobMail_SettingsGoToExportImportRows()
        {
            using (TestSystem test = new TestSystem())
            {
                var mail = test.System.EmailSettings;
                // The settings are invalid until server, port and sender are set.
                Assert.False(mail.IsValidEmailSettings);

                mail.SmtpServer = "smtp.example.org";
                mail.SmtpPort = 587;
                mail.SenderEmailAddress = "proofs@example.org";

                // Each setter saves its own ExportImport row in the background; the port is stored
                // as text.
                WaitForRow(test, "ExportImport", "EmailSmtpServer", "smtp.example.org");
                WaitForRow(test, "ExportImport", "EmailSmtpPort", "587");
                WaitForRow(test, "ExportImport", "EmailFrom", "proofs@example.org");
                Assert.True(mail.IsValidEmailSettings);
            }
        }

        [Fact]
        public void ProofJobs_SendingAndReceivingSettingsPersistAndRaiseEvents()
        {
            using (TestSystem test = new TestSystem())
            {
                var sending = test.System.SendingProofJobsSettings;
                int editInvoked = 0;
                sending.RemoteSitesEditInvoked += (s, e) => editInvoked++;
                // After both setters the edit event has fired once.
                sending.ManageRemoteProofingSites = "Edit";
                sending.EmailAddress = "remote@example.org";
                Assert.Equal(1, editInvoked);
                WaitForRow(test, "ExportImport", "EmailNotificationsEmailAddress", "remote@example.org");

                var receiving = test.System.ReceivingProofJobsSettings;
                // The hot-folder path row defaults to the ImportJob folder under the application
                // data folder.
                Assert.Equal(Path.Combine(test.AppData, "ImportJob"), Row(test, "ExportImport", "HotFolderPath"));
                int ftpChanged = 0, importChanged = 0;
                receiving.AutomatedJobImportFromFtpChanged += (s, e) => ftpChanged++;
                receiving.AutomatedJobImportChanged += (s, e) => importChanged++;

                // The FTP target folder is normalised: backslashes become slashes and spaces
                // around separators are dropped. So / Jobs / in reads back as /Jobs/in, while the
                // space inside A Jobs stays. Each assignment raises the FTP import event, hence
                // the count of 2.
                receiving.FtpDownloadTargetDir = @"A Jobs\in";
                Assert.Equal("A Jobs/in", receiving.FtpDownloadTargetDir);
                receiving.FtpDownloadTargetDir = @"/ Jobs / in";
                Assert.Equal("/Jobs/in", receiving.FtpDownloadTargetDir);
                // Turning on the hot folder raises the general import event once.
                receiving.ImportJobWithHotFolder = true;
                Assert.Equal(2, ftpChanged);
                Assert.Equal(1, importChanged);
                WaitForRow(test, "ExportImport", "FtpDownloadTargetDir", "/Jobs/in");
                WaitForRow(test, "ExportImport", "ImportWithHotFolder", "True");

                string backup = Path.Combine(test.AppData, "Backup");
                // The folder given here is saved as the default backup folder row.
                receiving.UpdateHotfolderSettings(new DirectoryInfo(backup));
                WaitForRow(test, "ExportImport", "DefaultBackupFolderPath", backup);
            }
        }
    }
}
