/*
 * Tests the printer paper pool: assigning printer types to a paper, and per-printer copies of a
 * type's advanced settings that can be changed, saved, reopened and reset. It also covers a
 * read-only copy for an empty printer ID and the printer type pool's lookups by paper and of
 * native papers. The two printer type IDs are shared with PrinterTypeTests.
 */
using System;
using System.Linq;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Types;
using QUARORIO.Printers;
using Xunit;

namespace QUARORIO.Tests
{
    public class PrinterPaperTests
    {
        private static readonly Guid P9500 = PrinterTypeTests.P9500;
        private static readonly Guid Z9 = PrinterTypeTests.Z9;

        /// <summary>
        /// Adds a paper under a new ID with the creator ID from PaperTypeClass, asserting that the
        /// pool accepted it.
        /// </summary>
        private static Guid AddPaper(TestSystem test, string name)
        {
            Guid id = Guid.NewGuid();
            Assert.True(test.System.SystemPools.PaperPool.AddPaper(name, id, PaperTypeClass.QuarorioCreatorID));
            return id;
        }

        /// <summary>
        /// Casts to the advanced settings type read in these tests; settings of any other type
        /// throw InvalidCastException.
        /// </summary>
        private static int Resolution(object settings)
        {
            return ((EpsonAdvancedPaper)settings).Resolution;
        }

        [Fact]
        public void PrinterPapers_AssignEditSaveResetAndReadOnly()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterPaperPool pool = test.System.PrinterPaperPool;
                Guid proof = AddPaper(test, "Proof 250");
                // The second assignment uses a printer type ID the pool does not know. Afterwards
                // only P9500 is listed for the paper, and its type-level Resolution is 1440.
                Assert.True(pool.AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(new[]
                {
                    new PrinterTypePaperAssignment(Guid.NewGuid(), P9500, proof, null),
                    new PrinterTypePaperAssignment(Guid.NewGuid(), Guid.NewGuid(), proof, string.Empty),
                }, null));
                Assert.Equal(new[] { P9500 }, pool.GetAllPrinterTypeIDsForPaperType(proof));
                Assert.Equal(1440, Resolution(pool.GetAdvancedPaperSettings(proof, P9500).AdvancedSettings));

                Guid printer = Guid.NewGuid();
                IPrinterPaper paper = pool.GetPrinterInstancePaper(proof, P9500, printer);
                Assert.Equal(PrinterPaperAccessRight.All_Configurable, paper.AccessRight);
                Assert.True(paper.IsValid());
                Assert.False(paper.IsResetAvailable());
                // Changing a setting makes reset available. Saving stores the change for this
                // printer only and leaves the type-level value at 1440.
                paper.SetAdvancedSetting("Resolution", 2880);
                Assert.True(paper.IsResetAvailable());
                Assert.True(paper.Save());
                Assert.Equal(2880, Resolution(pool.GetPrinterPaper(proof, printer).AdvancedSettings));
                Assert.Equal(1440, Resolution(pool.GetAdvancedPaperSettings(proof, P9500).AdvancedSettings));

                IPrinterPaper reopened = pool.GetPrinterInstancePaper(proof, P9500, printer);
                Assert.Equal(paper.ID, reopened.ID);
                Assert.Equal(2880, reopened.GetAdvancedSetting("Resolution"));
                // Reset returns the setting to the type-level value. Setting PrintMode to null
                // then counts as a change that can be reset again.
                reopened.Reset();
                Assert.Equal(1440, reopened.GetAdvancedSetting("Resolution"));
                Assert.False(reopened.IsResetAvailable());
                reopened.SetAdvancedSetting("PrintMode", null);
                Assert.True(reopened.IsResetAvailable());

                // With Guid.Empty as the printer ID the copy is read-only: setting a value has no
                // effect, and an unknown setting name reads as null.
                IPrinterPaper client = pool.GetPrinterInstancePaper(proof, P9500, Guid.Empty);
                Assert.Equal(PrinterPaperAccessRight.ReadOnly, client.AccessRight);
                client.SetAdvancedSetting("Resolution", 720);
                Assert.Equal(1440, client.GetAdvancedSetting("Resolution"));
                Assert.Null(client.GetAdvancedSetting("NoSuchSetting"));

                Assert.False(pool.UpdatePrinterPaper((PrinterPaper)null, true));
            }
        }

        [Fact]
        public void PrinterLookups_ByPaperAndNativePapers()
        {
            using (TestSystem test = new TestSystem())
            {
                IPrinterPaperPool pool = test.System.PrinterPaperPool;
                IPrinterTypePool types = test.System.SystemPools.PrinterTypePool;
                Guid proof = AddPaper(test, "Proof 250");
                Assert.True(pool.AssignPrinterTypesToPaperWithAdvSettingsAndUpdatePrinterPaperPool(new[]
                {
                    new PrinterTypePaperAssignment(Guid.NewGuid(), P9500, proof, null),
                    new PrinterTypePaperAssignment(Guid.NewGuid(), Z9, proof, null),
                }, null));
                // Saves a printer copy for P9500 only, before the lookup by paper.
                Assert.True(pool.GetPrinterInstancePaper(proof, P9500, Guid.NewGuid()).Save());

                GUIControlingElement[] printers = types.GetPrinterTypesFilteredByPaper(proof);
                Assert.Equal(new[] { "Epson SC-P9500", "HP DesignJet Z9+" }, printers.Select(p => p.name).OrderBy(n => n));
                // description holds "True" or "False" as text, and the Z9 entry also carries its
                // settings as XML in extraParams.
                Assert.Equal("True", printers.Single(p => p.id == P9500).description);
                GUIControlingElement hp = printers.Single(p => p.id == Z9);
                Assert.Equal("False", hp.description);
                Assert.Contains("<PrintMode>Best</PrintMode>", hp.extraParams);
                Assert.Equal(GUIControlingType.eNonUniformMedia, hp.type);
                // A paper with no assignments gives an empty array.
                Assert.Empty(types.GetPrinterTypesFilteredByPaper(Guid.NewGuid()));

                // The native paper names are expected in exactly this order.
                Assert.Equal(new[] { "Epson Clear Proofing Film", "Epson Premium Semigloss Photo Paper", "Epson Proofing Paper White Semimatte", "HP Premium Satin Photo Paper", "HP Professional Gloss Photo Paper" },
                    types.GetNativePapers(test.System));
            }
        }
    }
}
