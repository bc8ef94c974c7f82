/*
 * Tests the printer pool and the services around it: loading printers from the database, licence
 * checks, queue status and error state, default calibrations, label templates, paper lookups,
 * network printer search and the client-server action pool. Most tests write printer XML into the
 * database with Install before Start, so that the pool loads the printers when it starts. The test
 * system has no printer licence, so loaded printers carry the licence error message, new printers
 * are refused, and ready jobs on such printers get no print action. Asynchronous results are
 * awaited through WaitFor, AutoResetEvent or ManualResetEvent with a five-second limit.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using CPTools.Pools.Pools;
using QUARORIO.BasicTypes;
using QUARORIO.BasicTypes.States;
using QUARORIO.Types;
using QUARORIO.Caching;
using QUARORIO.Caching.JobListView;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.CPClasses;
using QUARORIO.CP.Printer;
using QUARORIO.CP.Zeroconfig;
using QUARORIO.CPTypes.Interfaces.Labels;
using QUARORIO.CPTypes.JobList;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.PrnShared.Api.CpAction;
using QUARORIO.PrnShared.Common.Db;
using QUARORIO.Printers;
using Xunit;

namespace QUARORIO.Tests
{
    public class PrinterTests
    {
        /// <summary>
        /// Printer type IDs shared with PrinterTypeTests, so that both test classes use the same
        /// type definitions.
        /// </summary>
        private static readonly Guid P9500 = PrinterTypeTests.P9500, Z9 = PrinterTypeTests.Z9;

        /// <summary>
        /// Stores a printer in the database as the printer pool writes it.
        /// </summary>
        internal static void Install(TestSystem test, Guid id, string name, Guid type, Guid paperType, string more = "")
        {
            // The XML holds the ID, name, type ID and paper type. The optional extra text is
            // inserted inside the Printer element, so callers can add label or job settings.
            Assert.True(test.System.SystemDB.DBGUI.SetPrinter(id, type, "<Printers><Printer><ID>" + id + "</ID><Name>" + name + "</Name><Type><ID>" + type
                + "</ID></Type><Media><PaperType>" + paperType + "</PaperType></Media>" + more + "</Printer></Printers>", true));
        }

        /// <summary>
        /// Polls for up to 5000 ms until the getter returns something other than null, then calls
        /// the getter again. If the wait times out, the result can still be null and the caller's
        /// assertion catches it.
        /// </summary>
        private static T WaitFor<T>(Func<T> get) where T : class
        {
            TestSystem.Wait(() => get() != null, 5000);
            return get();
        }

        [Fact]
        public void InstalledPrinters_LoadFromTheDatabase_AndAreFoundByIdNameTypeAndPaper()
        {
            // Unstarted, so both printers are already in the database when Start builds the pool.
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid(), b = Guid.NewGuid(), paper = Guid.NewGuid();
                Install(test, a, "Proofer A", P9500, paper);
                Install(test, b, "Proofer B", Z9, Guid.NewGuid());
                test.System.Start();
                IPrinterPool pool = test.System.SystemPools.PrinterPool;

                PrinterBase printer = pool.GetPrinter(a);
                Assert.IsType<EpsonSCP9500>(printer);
                // Lookup by name ignores case, and it returns the same object as lookup by ID.
                Assert.Same(printer, pool.GetPrinter("proofer a"));
                Assert.Equal(P9500, pool.GetPrinterTypeID(a));
                Assert.Equal("HP DesignJet Z9+", pool.GetTypeName(b));
                Assert.Equal(b, pool.GetAllPrinters(new[] { Z9 }).Single().PrinterID);
                Assert.Same(printer, pool.GetPrintersForPaperType(paper).Single());
                // InUsePaper lists the names of the printers that use a paper type; only Proofer A
                // uses this one.
                Assert.Equal(new[] { "Proofer A" }, pool.InUsePaper(paper));
                Assert.Equal(new[] { a }, pool.GetPrintersForThisType(P9500));
                Assert.True(pool.IsPrinterTypeInUse(P9500));
                Assert.False(pool.IsPrinterTypeInUse(PrinterTypeTests.S80600));
                // Only the types of installed printers are listed: P9500 and Z9, but not S80600.
                Assert.Equal(new[] { P9500, Z9 }, pool.GetAllActivatedPrinterTypeIDs(PrinterTypeFilter.SupportedByActivePrinters));
                // Without a licence, every loaded printer carries the licence error as its
                // message.
                Assert.Equal(Resources.ErrorMsg_PrinterLic, printer.PrinterErrorMessagesString);
                Assert.Contains("Printers: 2 installed", test.System.Describe());
            }
        }

        [Fact]
        public void ANewPrinter_NeedsALicence_ALoadedOneIsClonedSavedAndRemoved()
        {
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid(), paper = Guid.NewGuid(), unknownType = Guid.NewGuid();
                Install(test, a, "Proofer A", P9500, paper);
                // The unknownType variable is the printer ID here, and the type is a fresh GUID
                // that the pool does not know. The pool therefore skips this printer when loading,
                // but it stays in the database.
                Install(test, unknownType, "Proofer of an unknown type", Guid.NewGuid(), paper);
                test.System.Start();
                IPrinterPool pool = test.System.SystemPools.PrinterPool;
                PrinterBase printer = pool.GetPrinter(a);

                // CreateNewPrinter returns null when its boolean argument is true; with false it
                // returns a printer that can be edited.
                Assert.Null(pool.CreateNewPrinter(P9500, true));
                PrinterBase created = pool.CreateNewPrinter(P9500, false);
                created.PrinterName = "New";
                created.Media.PaperType = paper;
                // Saving a new printer without a licence fails with the licence message, and the
                // printer is not added to the pool.
                Assert.Equal(Resources.PrinterPool_NoLicenseToAddPrinter, pool.UpdatePrinterPool(created).UserMessage);
                Assert.False(pool.Contains(created.PrinterID));

                // A clone gets a new ID but copies the name and the paper type.
                PrinterBase clone = pool.ClonePrinter(a);
                Assert.NotEqual(a, clone.PrinterID);
                Assert.Equal("Proofer A", clone.PrinterName);
                Assert.Equal(paper, clone.Media.PaperType);

                printer.PrinterName = "Renamed";
                // A printer that was already loaded can still be saved without a licence, and the
                // new name reaches the stored XML.
                Assert.True(pool.UpdatePrinterPool(printer).Succeeded);
                string xml = string.Empty;
                test.System.SystemDB.DBCommon.GetPrinters(ref xml);
                Assert.Contains("<Name>Renamed</Name>", xml);

                Assert.True(pool.RemovePrinter(a));
                // Removal marks the printer Deleted, both in the database and on the object the
                // caller still holds, rather than dropping the row.
                Assert.Equal(QueueStatus.Deleted, test.System.SystemDB.DBGUI.GetPrinterStatus(a).status);
                Assert.Equal(QueueStatus.Deleted, printer.PrinterStatus);
                Assert.Empty(pool.GetPrintersForThisType(P9500));

                // A printer the pool did not load is removed from the database alone.
                Assert.Null(pool.GetPrinter(unknownType));
                Assert.True(pool.RemovePrinter(unknownType));
                Assert.Equal(QueueStatus.Deleted, test.System.SystemDB.DBGUI.GetPrinterStatus(unknownType).status);
            }
        }

        [Fact]
        public void QueueStatus_IsHeldWhileReady_AndRestoredWhenTheStatusErrorsClear()
        {
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid();
                Install(test, a, "Proofer A", P9500, Guid.NewGuid());
                test.System.Start();
                IPrinterPool pool = test.System.SystemPools.PrinterPool;
                IDbGUI db = test.System.SystemDB.DBGUI;
                PrinterBase printer = pool.GetPrinter(a);
                int errorChanges = 0;
                pool.PrinterErrorStateChanged += (s, e) => errorChanges += e.PrinterID == a ? 1 : 0;

                // The status is passed as an int. The error message is appended to the licence
                // message on a new line.
                Assert.True(pool.SetPrinterStatus(a, (int)QueueStatus.Error, "Paper out"));
                Assert.Equal(QueueStatus.Error, printer.PrinterStatus);
                Assert.Equal(Resources.ErrorMsg_PrinterLic + Environment.NewLine + "Paper out", printer.PrinterErrorMessagesString);
                Assert.True(pool.SetPrinterStatus(a, (int)QueueStatus.Ready, string.Empty));
                Assert.True(pool.SetPrinterStatus(a, (int)QueueStatus.Running, string.Empty));
                // After Ready, a Running status is not written to the database, which stays Ready.
                Assert.Equal(QueueStatus.Ready, db.GetPrinterStatus(a).status);

                // Setting a status error raises PrinterErrorStateChanged once for this printer.
                printer.SetError(ErrorType.Status, "Cover open");
                Assert.Equal(1, errorChanges);
                // Clearing that error raises two more events, three in total, and writes the
                // Running status to the database and to the printer.
                printer.ClearError(ErrorType.Status, "Cover open");
                Assert.Equal(QueueStatus.Running, db.GetPrinterStatus(a).status);
                Assert.Equal(QueueStatus.Running, printer.PrinterStatus);
                Assert.Equal(3, errorChanges);

                // The action is stored as an entity row for this printer, with its XML payload.
                Assert.True(pool.SetPrinterAction(a, PrinterActionType.NozzleCheck, "<Action />"));
                Assert.Equal(PrinterActionType.NozzleCheck, db.Entities.PrinterAction.Get().Single(p => p.PrinterId == a).Action);
                pool.SetPrinterJobCount(a, 3);
                Assert.Equal(3, pool.GetPrinterJobCount(a));
                // A job count of zero is stored and read back like any other count.
                pool.SetPrinterJobCount(a, 0);
                Assert.Equal(0, pool.GetPrinterJobCount(a));
            }
        }

        [Fact]
        public void DefaultCalibrations_AreMadeForTheActivatedSetsOfTheTypeAndPaper()
        {
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid();
                Install(test, a, "Proofer A", CaliContainerTests.Printer, CaliContainerTests.Paper);
                test.System.Start();
                IPrinterPool pool = test.System.SystemPools.PrinterPool;
                PrinterBase printer = pool.GetPrinter(a);
                // The printer's current hardware configuration is escaped so that it can be
                // embedded as text in the calibration set's XML, tying both sets to this printer.
                string hardware = System.Security.SecurityElement.Escape(printer.CurrentInstanceConfigurationForCaliset.GetXML());
                CaliContainer on = CaliContainerTests.Set(Guid.NewGuid(), "Activated", hardware, "");
                // The initial calibration must be a real file, so one is written under the test
                // system; the asserts below expect its path back.
                on.Details[0].InitialCalibration = test.WriteFile("initial.cal", "calibration");
                on.PrinterICC = "printer.icc";
                CaliContainer off = CaliContainerTests.Set(Guid.NewGuid(), "Deactivated", hardware, "");
                Assert.True(test.System.SystemPools.CaliContainers.Set(on).Succeeded);
                Assert.True(test.System.SystemPools.CaliContainers.Set(off).Succeeded);
                Assert.False(pool.HasCalibration(printer));

                // Creates the default calibrations for printer a. Only the "Activated" set gets
                // one.
                pool.CreateDefaultPrinterCali(a);

                Assert.True(pool.HasCalibration(on.ID, printer));
                Assert.False(pool.HasCalibration(off.ID, printer));
                Assert.True(pool.HasCalibration(printer));
                string file, icc;
                // For a calibrated set, GetPrinterCalibrationFile returns the initial calibration
                // path and the printer ICC name. For the other set it returns false.
                Assert.True(pool.GetPrinterCalibrationFile(a, on.ID, out file, out icc));
                Assert.Equal(on.Details[0].InitialCalibration, file);
                Assert.Equal("printer.icc", icc);
                Assert.False(pool.GetPrinterCalibrationFile(a, off.ID, out file, out icc));
            }
        }

        [Fact]
        public void AChangedLabelTemplate_ReachesThePrintersUsingIt()
        {
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid(), template = Guid.NewGuid();
                IDbLabelTemplate templates = test.System.SystemDB.Entities.LabelTemplates;
                // The first version of the template, stored before Start and referenced by ID from
                // the printer's label XML.
                templates.Set(new LabelTemplate { Id = template, LabelTemplateXml = "<ArrayOfLabelContentType />", LabelDesignerFilepath = "old.lbl" });
                Install(test, a, "Proofer A", P9500, Guid.NewGuid(), "<LabelXml><Label><ID>" + template + "</ID><LabelElements /></Label></LabelXml>");
                test.System.Start();

                // Overwriting the template while the system runs updates every printer that uses
                // it. The "NotUsed" content type is dropped from the label, leaving JobName and
                // Date.
                templates.Set(new LabelTemplate { Id = template, LabelDesignerFilepath = "new.lbl", LabelTemplateXml =
                    "<ArrayOfLabelContentType><LabelContentType>JobName</LabelContentType><LabelContentType>NotUsed</LabelContentType><LabelContentType>Date</LabelContentType></ArrayOfLabelContentType>" });

                Label label = (Label)new LabelsTool().GetLabel(test.System.SystemPools.PrinterPool.GetPrinter(a).LabelXml);
                Assert.Equal("new.lbl", label.LabelDesignerFilePath);
                Assert.Equal(new[] { LabelContentType.JobName, LabelContentType.Date }, label.LabelElements.Select(e => e.ContentType).ToArray());
                string xml = string.Empty;
                test.System.SystemDB.DBCommon.GetPrinters(ref xml);
                // The updated label is also written back into the stored printer XML.
                Assert.Contains("new.lbl", xml);
            }
        }

        [Fact]
        public void PaperSizesAndPrinterPaper_OfAPrinter()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid a = Guid.NewGuid(), proof = Guid.NewGuid();
                IPrinterPool pool = test.System.SystemPools.PrinterPool;
                Guid size = test.System.SystemPools.PaperPool.GetAllPaperSizeSettings()[0].ID;
                Assert.True(test.System.SystemPools.PaperPool.AddPaper("Proof 250", proof, PaperTypeClass.QuarorioCreatorID));
                // Assigns the new paper type to P9500 with advanced settings, so that the printer
                // paper looked up below exists.
                Assert.True(test.System.PrinterPaperPool.AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(new[] { new PrinterTypePaperAssignment(Guid.NewGuid(), P9500, proof, null) }, null));
                Assert.True(test.System.SystemDB.DBGUI.SetPrinter(a, P9500, "<Printers><Printer><ID>" + a + "</ID><Name>Proofer A</Name><Type><ID>" + P9500 + "</ID></Type><Media><PaperType>" + proof
                    + "</PaperType><PaperSize>" + size + "</PaperSize></Media><JobSettings><HorizontalBorderless>true</HorizontalBorderless></JobSettings></Printer></Printers>", true));
                // The system is already running, so the printer written straight to the database
                // is loaded only after Refresh.
                pool.Refresh();

                PaperSizeSettings sizeSettings = null;
                PrinterTypeSettings typeSettings = null;
                // vertical starts true so that the assert after the call proves the method
                // overwrites it from the printer's job settings.
                bool horizontal = false, vertical = true;
                Assert.True(pool.GetPaperSizes(a, ref sizeSettings, ref typeSettings, ref horizontal, ref vertical));
                Assert.Equal(size, sizeSettings.ID);
                Assert.Equal(P9500, typeSettings.ID);
                Assert.True(horizontal);
                Assert.False(vertical);
                Assert.False(pool.GetPaperSizes(Guid.NewGuid(), ref sizeSettings, ref typeSettings, ref horizontal, ref vertical));

                // The printer paper ID is derived from the printer ID and the ID of the advanced
                // settings for this paper and printer type.
                Guid printerPaper = QUARORIO.BasicTools.GuidTools.CreateGuid(a, test.System.PrinterPaperPool.GetAdvancedPaperSettings(proof, P9500).ID);
                IPrinterPaper paper = pool.GetPrinterPaper(printerPaper);
                Assert.Equal(proof, paper.PaperTypeID);
                Assert.Equal(PrinterPaperAccessRight.All_Configurable, paper.AccessRight);
                Assert.Null(pool.GetPrinterPaper(Guid.NewGuid()));
            }
        }

        [Fact]
        public void PrinterSearch_FindsTheAnnouncedPrintersMatchedByTheAliasFile_OfAllTypesOrOfOne()
        {
            using (TestSystem test = new TestSystem())
            {
                TxtRecord model = new TxtRecord();
                model.Add("ty", "Unknown Printer");
                model.Add("usb_MDL", "SC-P9500 Series");
                TxtRecord hp = new TxtRecord();
                hp.Add("product", "HP DesignJet Z9+");
                TxtRecord other = new TxtRecord();
                other.Add("product", "(Other Printer)");
                // Three Bonjour services. The first is matched only by its "usb_MDL" value, since
                // "ty" names no known model. The HP one is matched by "product". The third names
                // no known model and is not found, even though it shares the first one's address.
                var services = new[] { BonjourPrinters.Register("127.0.0.1", model), BonjourPrinters.Register("127.0.0.2", hp), BonjourPrinters.Register("127.0.0.1", other) };
                try
                {
                    IPrinterTypePool types = test.System.SystemPools.PrinterTypePool;
                    AutoResetEvent searched = new AutoResetEvent(false);
                    types.PrinterSearchListChanged += (s, e) => { if (e.SearchComplete) searched.Set(); };
                    Assert.True(types.StartPrinterSearch());
                    // A second search cannot start while one is running.
                    Assert.False(types.StartPrinterSearch(P9500));
                    Assert.True(searched.WaitOne(5000));
                    ArrayList found;
                    Assert.True(types.GetPrinterSearchList(out found));
                    // The results come back in type order, one printer per matched service.
                    Assert.Equal(new[] { P9500, Z9 }, found.Cast<NetworkPrinter>().Select(p => p.PrinterTypeID));

                    // The search limited to P9500 keeps only the Epson service and reports its
                    // type name and address.
                    Assert.True(types.StartPrinterSearch(P9500));
                    Assert.True(searched.WaitOne(5000));
                    Assert.True(types.GetPrinterSearchList(out found));
                    NetworkPrinter printer = found.Cast<NetworkPrinter>().Single();
                    Assert.Equal(P9500, printer.PrinterTypeID);
                    Assert.Equal("Epson SC-P9500", printer.PrinterTypeName);
                    Assert.Equal("127.0.0.1", printer.IPAddress);
                }
                finally
                {
                    // The services are unregistered even if an assert fails, so later tests do not
                    // see them.
                    Array.ForEach(services, BonjourPrinters.Unregister);
                }
            }
        }

        [Fact]
        public void AReadyJob_OfAPrinterWithoutLicence_GetsNoPrintAction_AndTheProgressOfItsActionReachesTheJobList()
        {
            Guid job = Guid.NewGuid(), elsewhere = Guid.NewGuid();
            using (TestSystem test = new TestSystem(false))
            {
                Guid a = Guid.NewGuid();
                Install(test, a, "Proofer A", P9500, Guid.NewGuid());
                CPDatabase db = (CPDatabase)test.System.SystemDB;
                // The job is queued on the unlicensed printer a. The second job is queued on a
                // printer ID that no printer has.
                db.SetJob(job, a, PrintStatus.Ready, "Job");
                db.SetJob(elsewhere, Guid.NewGuid(), PrintStatus.Ready, "Job");
                test.System.Start();
                IActiveJobPool jobs = ActiveJobPoolFrontend.Create();

                // The second job gets a CP action. The job on a gets none and stays in the ready
                // list.
                Assert.NotNull(WaitFor(() => db.GetCpActions().SingleOrDefault(c => c.JobId == elsewhere)));
                Assert.DoesNotContain(db.GetCpActions(), c => c.JobId == job);
                Assert.Contains(job, db.GetAllReadyJobIds());
                // A CP action alone does not put a job into the active job list.
                Assert.Null(jobs.Get(elsewhere));

                ClientServerAction action = new ClientServerAction { ID = Guid.NewGuid(), JobId = job, PrinterId = a, State = CpActionState.Requested, Phase = CpResponsePhases.WAITING, PhasenMessage = string.Empty };
                // An action added by hand for a job makes that job appear in the active job list.
                Assert.True(db.SetCpAction(action));
                IActiveJob active = WaitFor(() => jobs.Get(job));
                ManualResetEvent changed = new ManualResetEvent(false);
                active.Changed += (s, e) => changed.Set();
                object added = null;
                jobs.ActiveJobAdded += (s, e) => added = e.JobId;
                action.State = CpActionState.Running;
                action.Phase = CpResponsePhases.PRINT;
                action.PhasenRepetitionsPlanned = 2;
                action.TotalCopies = 3;
                action.CurrentCopy = 2;
                // Updating the action to the print phase reaches the active job as a Changed
                // event.
                Assert.True(db.SetCpAction(action));

                Assert.True(changed.WaitOne(5000));
                IListProperties row = (IListProperties)active;
                Assert.Equal("Printing", row.GetColumnValue("statusMsgPrnService"));
                // The columns report the copy number as "Copy 2 of 3" and the repetition as
                // "Rotation 1 of 2", from CurrentCopy = 2, TotalCopies = 3 and
                // PhasenRepetitionsPlanned = 2.
                Assert.Equal("Copy 2 of 3", row.GetColumnValue("statusMsgPrnCopyNum"));
                Assert.Equal("Rotation 1 of 2", row.GetColumnValue("phasenRepetitionPrnService"));
                Assert.Equal(job, WaitFor(() => added));
            }
            // Disposing the test system stops the action pool thread and clears the singleton.
            Assert.False(CpActionPoolSingleton.PoolThread.IsRunning);
            Assert.Null(CpActionPoolSingleton.Pool);
        }

        [Fact]
        public void TheActionPool_StartsAfterAStartThatCameBeforeItWasCreated()
        {
            using (TestSystem test = new TestSystem())
            {
                CPDatabase db = (CPDatabase)test.System.SystemDB;
                // After Shutdown there is no pool, so starting one throws
                // InvalidOperationException until CreateActionPool has run.
                PrinterClientSubsystemComposer.Shutdown();
                Assert.Throws<InvalidOperationException>(() => PrinterClientSubsystemComposer.StartActionPool(test.System.SystemPools.PrinterPool, test.System.UpdatesCollector));

                PrinterClientSubsystemComposer.CreateActionPool(db, db);
                // Once the pool has been created, the same start call succeeds and the pool thread
                // runs.
                PrinterClientSubsystemComposer.StartActionPool(test.System.SystemPools.PrinterPool, test.System.UpdatesCollector);
                Assert.True(CpActionPoolSingleton.PoolThread.IsRunning);
            }
        }

        [Fact]
        public void LoadingThePrinterTypes_DumpsTheModelsPaperProperties()
        {
            using (TestSystem test = new TestSystem())
            {
                // Loading the printer types writes prop.csv under the app data folder. The asserts
                // check that it includes entries for the Epson and HP paper properties.
                string csv = File.ReadAllText(Path.Combine(test.AppData, "PrinterTypePoolInitializer", "prop.csv"));
                Assert.Contains(":EpsonAdvancedPaper", csv);
                Assert.Contains("HPZ_AdvancedPaper", csv);
                Assert.Contains("AdvancedPaper|Resolution", csv);
                Assert.Contains("Colour", csv);
            }
        }
    }
}
