/*
 * Exercises the printer-type pool of a running test system through its interface. It covers the
 * model catalogue and its filters, the licence checks when no printer licence is granted, and
 * activation settings written and read back. It also covers the per-model parts whose first
 * creation syncs paper assignments into the database. Each test builds its own TestSystem in a
 * using block and disposes it at the end. Assignments are read straight from the database entities
 * rather than through a pool, so assertions see what was stored. Model IDs come from the ID
 * attribute on each model class, matching the IDs the pool returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CPTools.Pools.Pools;
using QUARORIO.CP.Printer;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Printers;
using QUARORIO.Printers.PrinterUtilities;
using QUARORIO.Tools.Attributes;
using Xunit;

namespace QUARORIO.Tests
{
    public class PrinterTypeTests
    {
        /// <summary>
        /// Read from the ID attribute of each model class once for the type. The name-sorted order
        /// P9500, S80600, Z9 is the order in which the pool's name-keyed lists return them.
        /// </summary>
        public static readonly Guid P9500 = QUARORIOIdAttribute.GetIdForType(typeof(EpsonSCP9500));
        public static readonly Guid S80600 = QUARORIOIdAttribute.GetIdForType(typeof(EpsonSCS80600));
        public static readonly Guid Z9 = QUARORIOIdAttribute.GetIdForType(typeof(HPZ9Plus));

        /// <summary>
        /// The licence service of the system, counting the printer licences it is asked for.
        /// </summary>
        private class CountingLicences : IProductInfo
        {
            /// <summary>
            /// Every call other than the printer licence query is forwarded unchanged to this
            /// wrapped service, so the wrapper answers exactly as the system's licence service
            /// does.
            /// </summary>
            private readonly IProductInfo _service;

            public CountingLicences(IProductInfo service)
            {
                _service = service;
            }

            /// <summary>
            /// Incremented once per IsPrinterLicenseAvailable call whatever the answer. Tests can
            /// read it, but only the wrapper can set it.
            /// </summary>
            public int PrinterLicenceQueries { get; private set; }

            public string ProductCaption { get { return _service.ProductCaption; } }

            public bool IsLicenseAvailable(uint license) { return _service.IsLicenseAvailable(license); }

            public bool IsPrinterLicenseAvailable(uint license)
            {
                // Counted before forwarding, so a query that throws in the wrapped service still
                // counts.
                PrinterLicenceQueries++;
                return _service.IsPrinterLicenseAvailable(license);
            }

            public bool TryIsLicenseAvailable(Licenses license) { return _service.TryIsLicenseAvailable(license); }

            public void FreePrinterCookie(uint license, Guid printerId) { _service.FreePrinterCookie(license, printerId); }

            public uint UintSerNumber { get { return _service.UintSerNumber; } }

            public bool ReservePrinterCookie(uint license, Guid printerId) { return _service.ReservePrinterCookie(license, printerId); }

            /// <summary>
            /// Handlers are attached to the wrapped service itself, so licence updates it raises
            /// reach them without passing through the wrapper.
            /// </summary>
            public event EventHandler LicenseUpdate { add { _service.LicenseUpdate += value; } remove { _service.LicenseUpdate -= value; } }
        }

        /// <summary>
        /// Builds a bare paper type with a fresh ID and the given original name, leaving every
        /// other field at its default; the first-start test stores such papers before the system
        /// starts.
        /// </summary>
        public static PaperTypeClass Paper(string name)
        {
            PaperTypeClass type = new PaperTypeClass();
            type.ID = Guid.NewGuid();
            type.OrgPaperName = name;
            return type;
        }

        /// <summary>
        /// Reads every printer-type/paper row from the database entities and keeps those of one
        /// model, so assertions see stored rows and not a pool's copy. It returns an empty list
        /// when the model has none.
        /// </summary>
        private static List<PrinterTypePaperAssignment> AssignmentsOf(TestSystem test, Guid printerType)
        {
            return test.System.SystemDB.Entities.PrinterTypePaper.Get().Where(a => a.PrinterType == printerType).ToList();
        }

        [Fact]
        public void Catalogue_ListsTheModelsByTheCallersFilters()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterTypePool pool = test.System.SystemPools.PrinterTypePool;
                // Keyed by display name in a SortedList, so the keys come back alphabetically
                // whatever order the pool found the models in.
                SortedList<string, Type> all = pool.GetFilteredPrinterTypes(PrinterTypeFilter.ALL);
                Assert.Equal(new[] { "Epson SC-P9500", "Epson SC-S80600", "HP DesignJet Z9+" }, all.Keys);
                Assert.Equal(typeof(HPZ9Plus), all["HP DesignJet Z9+"]);
                // The non-development filter yields the same three names as ALL, so none of the
                // listed models counts as a development one.
                Assert.Equal(all.Keys, pool.GetFilteredPrinterTypes(PrinterTypeFilter.FILTER_NON_DEVELOPMENT).Keys);
                // Z9 is the only dynamic-media model of the three.
                Assert.Equal(new[] { "HP DesignJet Z9+" }, pool.GetFilteredPrinterTypes(PrinterTypeFilter.DynamicMediaPrinterTypesOnly).Keys);
                SortedList<string, Guid> ids = pool.GetFilteredPrinterTypeIds(PrinterTypeFilter.ALL, true);
                // Values follow the name order of the keys, which is why the IDs appear as P9500,
                // S80600, Z9.
                Assert.Equal(new[] { P9500, S80600, Z9 }, ids.Values);
                // The installed-instance/model combination and the no-network filter both yield
                // the full set here, with the second argument false instead of true.
                Assert.Equal(ids, pool.GetFilteredPrinterTypeIds(PrinterTypeFilter.InstalledPrinterInstance | PrinterTypeFilter.PrinterModel, false));
                Assert.Equal(ids, pool.GetFilteredPrinterTypeIds(PrinterTypeFilter.NoNetworkPrinter, false));

                Assert.Equal("HP DesignJet Z9+", pool.GetPrinterTypeName(Z9));
                // The static lookup gives the same name as the pool instance without needing a
                // pool.
                Assert.Equal("HP DesignJet Z9+", PrinterTypePool.GetPrinterName(Z9));
                Assert.Equal(typeof(EpsonSCS80600), pool.GetPrinterClassType(S80600));
                // An unknown ID gives an empty name rather than null, unlike the capabilities
                // lookup below, which returns null.
                Assert.Equal(string.Empty, pool.GetPrinterTypeName(Guid.NewGuid()));
                // S80600 is the white-ink model: its capabilities carry white in the ink domain
                // and exactly one additional layer sub-domain, while P9500 has no white.
                PrinterBase.PrinterModelCapabilities white = pool.GetPrinterModelCapabilities(S80600);
                Assert.Equal(Licenses.EPSON_PRINTER_LIC, white.License);
                Assert.True(white.InkColorDomain.IsWhiteInInkColorDomain());
                Assert.Single(white.InkColorDomain.AdditionalLayerInkColorSubDomainCollection);
                Assert.False(pool.GetPrinterModelCapabilities(P9500).InkColorDomain.IsWhiteInInkColorDomain());
                // Capabilities point back to the very pool that produced them.
                Assert.Same(pool, white.Environment.PrinterTypePool);
                Assert.Null(pool.GetPrinterModelCapabilities(Guid.NewGuid()));
                // The system description sums up the catalogue: three models, all three activated,
                // and no printer licence.
                Assert.Contains("Printer types: 3 models, 3 activated, no printer licence", test.System.Describe());
            }
        }

        [Fact]
        public void Licences_NoneIsGrantedAndRefreshAsksAgain()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterTypePool pool = test.System.SystemPools.PrinterTypePool;
                // The test system grants no printer licence, so every licence-gated call below
                // returns false, null or empty.
                Assert.False(pool.HasAvailablePrinterLicenses);
                Assert.Null(pool.GetPrinterTypeIfLicenseAvailable("HP DesignJet Z9+"));
                Assert.Empty(pool.GetFilteredPrinterTypeIds(PrinterTypeFilter.LICENSED, false));
                // With the flag true, creation is refused while no licence exists; the parts test
                // passes false for the same call and gets a printer.
                Assert.Null(pool.CreatePrinterFromType("HP DesignJet Z9+", true, Guid.Empty, null));
                Assert.False(pool.SomeWhiteInkPrinterLicenseWithWhiteChainLicenseAvailable());
                // White and layer product parts are refused here for S80600, whose capabilities do
                // list white ink, in this licence-free system.
                Assert.False(pool.IsWhiteProductPartSupportedForPrinterType(S80600));
                Assert.False(pool.IsLayerProductPartSupportedForPrinterType(S80600));
                // The model under development stays out while its licence is not found.
                Assert.Null(pool.GetPrinterClassType(QUARORIOIdAttribute.GetIdForType(typeof(EpsonSCV7000))));

                // Wraps the system's licence service so the printer licence queries made by a
                // second, separately built pool can be counted.
                CountingLicences licences = new CountingLicences(test.System.ProductInfo);
                // The initializer is disposed only after the pool built on it, so it stays alive
                // for the constructor and the Refresh call.
                using (PrinterTypePoolInitializerFrontend initializer = new PrinterTypePoolInitializerFrontend(test.System.SystemDB, licences))
                {
                    PrinterTypePool own = new PrinterTypePool(new PrinterTypePoolEnvironment(test.System.SystemDB, licences, test.System.Units), initializer);
                    // Building the pool makes three printer licence queries, and Refresh raises
                    // the count from 3 to 6. Refresh therefore queries again rather than reusing
                    // the answers from construction.
                    Assert.Equal(3, licences.PrinterLicenceQueries);
                    own.Refresh();
                    Assert.Equal(6, licences.PrinterLicenceQueries);
                    Assert.False(own.HasAvailablePrinterLicenses);
                }
            }
        }

        [Fact]
        public void TypeSettings_ActivationStateIsStoredAndReadBack()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterTypePool pool = test.System.SystemPools.PrinterTypePool;
                // Z9 starts Activated, and the same settings appear in the pool's full list.
                PrinterTypeSettings settings = pool.GetTypeSettingsForPrinter(Z9);
                Assert.Equal(ActivationStatus.Activated, settings.ActivationStatus);
                Assert.Contains(settings, pool.GetTypeSettings());

                // The change is made on the settings object and persisted by the update call that
                // names Z9's ID.
                settings.ActivationStatus = ActivationStatus.Deactivated;
                Assert.True(pool.UpdateTypeSettingsForPrinter(new List<Guid> { Z9 }));
                Assert.Equal(ActivationStatus.Deactivated, pool.GetNewPrinterTypeSettings(Z9).ActivationStatus);
                // After deactivation Z9 moves from the activated list to the deactivated one; both
                // lists stay sorted by name.
                Assert.Equal(new[] { "HP DesignJet Z9+" }, pool.GetDeactivatedFilteredPrinterTypeIds(PrinterTypeFilter.ALL).Keys);
                Assert.Equal(new[] { "Epson SC-P9500", "Epson SC-S80600" }, pool.GetActivatedFilteredPrinterTypeIds(PrinterTypeFilter.ALL).Keys);
                Assert.Null(pool.GetNewPrinterTypeSettings(Guid.NewGuid()));
            }
        }

        [Fact]
        public void ModelParts_AreBuiltForTheModelAndSyncItsMediaOnFirstUse()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterTypePool pool = test.System.SystemPools.PrinterTypePool;
                IPaperPool papers = test.System.SystemPools.PaperPool;
                Guid film = Guid.NewGuid();
                // Adds a paper before any model part exists, so no S80600 assignment is stored
                // yet.
                Assert.True(papers.AddPaper("Epson Clear Proofing Film", film, PaperTypeClass.QuarorioCreatorID));
                Assert.Empty(AssignmentsOf(test, S80600));

                // The first part created for S80600 syncs its media. The new paper gets one
                // assignment row whose advanced XML carries a resolution of 1440, and the paper
                // pool then maps that paper to S80600.
                PrinterJobSettings job = pool.CreatePrinterJobSettingsFromType("Epson SC-S80600");
                Assert.Equal(S80600, job.Environment.TypeSettings.ID);
                Assert.Same(test.System.PrinterPaperPool, job.Environment.PrinterPaperPool);
                PrinterTypePaperAssignment synced = AssignmentsOf(test, S80600).Single();
                Assert.Equal(film, synced.PaperType);
                Assert.Contains("<Resolution>1440</Resolution>", synced.AdvancedXml);
                Assert.Equal(new[] { S80600 }, test.System.PrinterPaperPool.GetAllPrinterTypeIDsForPaperType(film));

                // Workflow, caliset binding and media config parts for the same model each reach
                // shared system objects (the type pool, the paper pool, the product info) through
                // their environment.
                PrinterWorkflowSettings workflow = pool.CreatePrinterWorkflowSettingsFromType(S80600);
                Assert.Equal(S80600, workflow.Parts.PrinterTypeID);
                Assert.Same(pool, workflow.Environment.PrinterTypePool);
                PrinterCalisetBinding binding = pool.CreatePrinterCalisetBindingFromType("Epson SC-S80600");
                Assert.True(binding.Parts.InkColorDomain.IsWhiteInInkColorDomain());
                Assert.Same(papers, binding.Environment.PaperPool);
                PrinterMediaConfig media = pool.CreatePrinterMediaConfigFromType(S80600);
                Assert.Same(test.System.ProductInfo, media.Environment.ProductInfo);
                // Still one row after three more parts, so later parts add no second assignment
                // for the same paper.
                Assert.Single(AssignmentsOf(test, S80600));

                Guid printerId = Guid.NewGuid();
                // With the flag false the printer is built despite the missing licence, and its ID
                // is set both on the printer and in its environment.
                PrinterBase printer = pool.CreatePrinterFromType("Epson SC-P9500", false, printerId, null);
                Assert.IsType<EpsonSCP9500>(printer);
                Assert.Equal(printerId, printer.PrinterID);
                Assert.Equal(printerId, printer.Environment.PrinterID);

                // An unknown model name, a random ID and the empty ID each yield null instead of a
                // part.
                Assert.Null(pool.CreatePrinterJobSettingsFromType("Epson SC-P1"));
                Assert.Null(pool.CreatePrinterWorkflowSettingsFromType(Guid.NewGuid()));
                Assert.Null(pool.CreatePrinterMediaConfigFromType(Guid.Empty));
            }
        }

        [Fact]
        public void FirstStart_WritesTheDynamicModelsPrintModesOnce()
        {
            // Not started yet, so the papers can be stored before startup runs its writes.
            using (TestSystem test = new TestSystem(start: false))
            {
                IDbGUI db = test.System.SystemDB.DBGUI;
                string error;
                PaperTypeClass satin = Paper("HP Premium Satin Photo Paper");
                PaperTypeClass semimatte = Paper("Epson Proofing Paper White Semimatte");
                // Two papers go in; only the satin one gets a Z9 print-mode row below, and the
                // other gets none.
                Assert.True(db.UpdatePaperTypes(new[] { satin, semimatte }, out error));
                test.System.Start();

                // The row may appear after Start returns, so the test polls for it for up to 20000
                // ms.
                TestSystem.Wait(() => AssignmentsOf(test, Z9).Count > 0, 20000);
                PrinterTypePaperAssignment printModes = AssignmentsOf(test, Z9).Single();
                Assert.Equal(satin.ID, printModes.PaperType);
                Assert.Contains("<PrintMode>Best</PrintMode>", printModes.AdvancedXml);
                // P9500, not a dynamic-media model, gets no row.
                Assert.Empty(AssignmentsOf(test, P9500));

                // Written once: a later use of the model leaves the stored print mode alone.
                test.System.SystemDB.Entities.PrinterTypePaper.Set(new[] { new PrinterTypePaperAssignment(printModes.ID, Z9, satin.ID, "<HPZ_AdvancedPaper><PrintMode>Fast</PrintMode></HPZ_AdvancedPaper>") });
                test.System.SystemPools.PrinterTypePool.CreatePrinterMediaConfigFromType(Z9);
                Assert.Contains("Fast", AssignmentsOf(test, Z9).Single().AdvancedXml);
            }
        }
    }
}
