/*
 * Tests the paper catalogue, which joins paper types, paper sizes and the paper instances that
 * pair the two. Each test builds a TestSystem, writes data through the database or through
 * IPaperPool, and then reads it back through the pool. The first test seeds the database before
 * Start so that the pool loads the data when it starts. The other tests work on a system that is
 * already running, where the pool raises PaperPoolChanged and writes through to the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.BasicTypes.Types;
using QUARORIO.CP.DatabaseTab;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using Xunit;

namespace QUARORIO.Tests
{
    public class PaperTests
    {
        /// <summary>
        /// Size ID that the pool already knows. The tests pair it with a type and expect it among
        /// that type's sizes without adding it first.
        /// </summary>
        private static readonly Guid A4 = new Guid("B795E561-F7C5-407F-9E7E-01ED9E323F41");

        /// <summary>
        /// Builds a bare paper type with a fresh ID. It sets only the original name, so activation
        /// and sizes keep their defaults.
        /// </summary>
        private static PaperTypeClass Type(string name)
        {
            PaperTypeClass type = new PaperTypeClass();
            type.ID = Guid.NewGuid();
            type.OrgPaperName = name;
            return type;
        }

        /// <summary>
        /// Builds a custom size in centimetres. The boolean argument is passed as false every time
        /// in these tests.
        /// </summary>
        private static PaperSizeSettings CmSize(string name, double width, double height)
        {
            return new PaperSizeSettings(Guid.NewGuid(), name, false, width, height, UnitPool.CentimetreID);
        }

        [Fact]
        public void PaperCatalogue_LooksUpTypesSizesAndInstancesPerPrinterType()
        {
            // The system is created unstarted so that the types, sizes, papers and printer-type
            // assignment below are already in the database when Start loads the pool.
            using (TestSystem test = new TestSystem(start: false))
            {
                IDbGUI db = test.System.SystemDB.DBGUI;
                string error;
                PaperTypeClass gloss = Type("Gloss 250");
                PaperTypeClass matte = Type("Matte 190");
                PaperSizeSettings poster = CmSize("50 x 70", 50, 70);
                Guid printerType = Guid.NewGuid();
                Assert.True(db.UpdatePaperTypes(new[] { gloss, matte }, out error));
                Assert.True(db.UpdatePaperSizes(new[] { poster }, out error));
                Assert.True(db.UpdatePapers(new[] { new Paper(Guid.Empty, gloss.ID, poster.ID), new Paper(Guid.Empty, gloss.ID, A4), new Paper(Guid.Empty, matte.ID, poster.ID) }, out error));
                // Only gloss is assigned to printerType, and it is written straight into the
                // entity set. Matte is left unassigned to give a negative case for the filters
                // below.
                test.System.SystemDB.Entities.PrinterTypePaper.Set(new[] { new PrinterTypePaperAssignment(Guid.NewGuid(), printerType, gloss.ID, null) });

                test.System.Start();
                IPaperPool pool = test.System.SystemPools.PaperPool;

                // Lookup by name ignores case: "GLOSS 250" finds the type stored as "Gloss 250".
                Assert.Equal(gloss.ID, pool.GetPaperType("GLOSS 250").ID);
                // The sizes of a type are keyed by size ID and come from its Paper rows: gloss has
                // poster and A4. Both sides are sorted because the order of the keys is not fixed.
                Assert.Equal(new[] { poster.ID, A4 }.OrderBy(g => g), pool.GetPaperType(gloss.ID).Sizes.Keys.OrderBy(g => g));
                Assert.Equal("Matte 190", pool.GetPaperTypeName(matte.ID));
                Assert.Equal(new[] { gloss.ID }, pool.GetActivatedPaperTypesArrayFilteredByPrinterType(printerType).Select(t => t.ID));
                // Two sizes, poster and A4, because only the sizes of gloss's own Paper rows count
                // under the printer type.
                Assert.Equal(2, pool.GetPaperSizesArrayFilteredByPrinterTypeAndPaperType(printerType, gloss.ID).Length);
                Paper instance = pool.GetPaper(printerType, gloss.ID, poster.ID);
                Assert.Equal(db.GetPaper(gloss.ID, poster.ID).ID, instance.ID);
                // Looking a paper up by its ID returns the same object as the type/size lookup, so
                // the pool keeps one instance per paper.
                Assert.Same(instance, pool.GetPaper(instance.ID));
                // Matte has a poster Paper row but no assignment to printerType, so the filtered
                // lookup returns null.
                Assert.Null(pool.GetPaper(printerType, matte.ID, poster.ID));
                // GetDefaultSizes(false) holds exactly A4 and one other size, and that other size
                // is named "A3". Single throws if there are more.
                Assert.Equal("A3", pool.GetDefaultSizes(false).Values.Single(s => s.ID != A4).Name);
                Assert.Contains("Papers: 2 activated types, 8 sizes", test.System.Describe());
            }
        }

        [Fact]
        public void PaperCatalogue_SizesComeInTheSystemLengthUnit()
        {
            using (TestSystem test = new TestSystem())
            {
                IPaperPool pool = test.System.SystemPools.PaperPool;
                Assert.Equal(43.18, pool.GetDefaultSizes(true).Values.Single(s => s.Name == "Roll 17 inch").Width, 6);
                PaperSizeSettings poster = CmSize("50 x 70", 50, 70);
                // An empty string from UpdatePaperSizes means success. The first argument lists
                // size IDs to remove and the dictionary holds sizes to add or update.
                Assert.Equal(string.Empty, pool.UpdatePaperSizes(new List<Guid>(), new Dictionary<Guid, PaperSizeSettings> { { poster.ID, poster } }));

                CPSystemDefaults defaults = (CPSystemDefaults)test.System.SystemDefaults;
                Assert.True(defaults.UpdateDefaultUnits(LengthUnit.INCH, ResolutionUnit.INCH, ScreenSizeUnit.INCH));
                string unitId;
                test.System.SystemDB.DBCommon.ReadDbInfo("Defaults", "UnitID", out unitId);
                Assert.Equal(UnitPool.InchID.ToString(), unitId);

                // Reloads the pool, which converts every stored size into the new unit. The poster
                // was stored as 50 × 70 cm and comes back as 50/2.54 ≈ 19.685 by 70/2.54 ≈ 27.559
                // inches.
                Assert.True(pool.UpdatePaperPool());
                PaperSizeSettings loaded = pool.GetPaperSizeSettings(poster.ID);
                Assert.Equal(UnitPool.InchID, loaded.Unit);
                Assert.Equal(50 / 2.54, loaded.Width, 6);
                Assert.Equal(70 / 2.54, loaded.Height, 6);
                // A size from the default catalogue comes back in inches as well; 17 in equals
                // 43.18 cm, the same figure asserted in centimetres before the switch.
                Assert.Equal(17, pool.GetPaperSizeSettings(new Guid("3effbda1-801d-4f2e-85b4-ee35f44ccda6")).Width, 6);

                PaperSizeSettings a5 = CmSize("A5", 14.8, 21);
                // A size added in centimetres after the switch is converted on the way in, with no
                // reload: a height of 21 cm reads as 21/2.54 ≈ 8.268.
                pool.UpdatePaperSizes(new List<Guid>(), new Dictionary<Guid, PaperSizeSettings> { { a5.ID, a5 } });
                Assert.Equal(21 / 2.54, pool.GetPaperSizeSettings(a5.ID).Height, 6);
            }
        }

        [Fact]
        public void PaperCatalogue_AddUpdateAndRemoveAPaperType()
        {
            using (TestSystem test = new TestSystem())
            {
                IPaperPool pool = test.System.SystemPools.PaperPool;
                List<Guid[]> changes = new List<Guid[]>();
                pool.PaperPoolChanged += (sender, e) => changes.Add(e.IDs);
                PaperSizeSettings poster = CmSize("50 x 70", 50, 70);
                Guid id = Guid.NewGuid();

                Assert.Equal(string.Empty, pool.UpdatePaperSizes(new List<Guid>(), new Dictionary<Guid, PaperSizeSettings> { { poster.ID, poster } }));
                Assert.True(pool.AddPaper("Proof Semimatt", id, Guid.NewGuid()));
                Assert.Equal(string.Empty, pool.UpdatePaperSizesAssignment(id, null, new List<Guid> { poster.ID, A4 }));
                Assert.Equal(2, pool.GetPaperType(id).Sizes.Count);
                Assert.Equal(id, pool.GetPaper(test.System.SystemDB.DBGUI.GetPaper(id, A4).ID).TypeID);
                Assert.True(pool.IsCustom(id));

                PaperTypeClass changed = pool.GetPaperType(id);
                changed.NewPaperName = "Proof Semimatt 250";
                changed.ActivationStatus = CPTypes.ActivationStatus.Deactivated;
                // Renames the type and deactivates it in one call. The name lookup on the next
                // line ignores case.
                Assert.True(pool.UpdatePapers(new[] { changed }));
                Assert.Equal(id, pool.GetPaperType("proof semimatt 250").ID);
                Assert.Equal(new[] { id }, pool.GetAllDeactivatedPaperIDs());
                // Reloading from the database keeps the new name and both sizes, which shows that
                // UpdatePapers saved them rather than only changing the cached object.
                Assert.True(pool.UpdatePaperPool());
                Assert.Equal("Proof Semimatt 250", pool.GetPaperTypeName(id));
                Assert.Equal(2, pool.GetPaperType(id).Sizes.Count);

                Assert.True(pool.RemovePaper(id));
                Assert.Null(pool.GetPaperType(id));
                // Removing the type also deletes its Paper rows. The list is empty because this
                // test created no other papers.
                Assert.Empty(test.System.SystemDB.DBGUI.GetPapers());
                // Across the whole sequence exactly three change events arrive, and each one
                // carries only the type's ID.
                Assert.Equal(3, changes.Count);
                Assert.All(changes, ids => Assert.Equal(new[] { id }, ids));
            }
        }

        [Fact]
        public void PaperCatalogue_RefusesATakenNameAndAnUnknownId()
        {
            using (TestSystem test = new TestSystem())
            {
                IPaperPool pool = test.System.SystemPools.PaperPool;
                int changes = 0;
                Guid first = Guid.NewGuid();
                Guid second = Guid.NewGuid();
                Assert.True(pool.AddPaper("Proof Gloss", first, Guid.NewGuid()));
                // The counter is attached after the first add, so it counts only what the refused
                // operations below might raise.
                pool.PaperPoolChanged += (sender, e) => changes++;

                // The name is refused even though it differs only in case, and the second ID is
                // never registered.
                Assert.False(pool.AddPaper("proof gloss", second, Guid.NewGuid()));
                Assert.Null(pool.GetPaperType(second));
                Assert.False(pool.RemovePaper(Guid.NewGuid()));
                Assert.Equal(new[] { first }, pool.GetAllActivatedPaperIDs());
                Guid unknownSize = Guid.NewGuid();
                // Asking to remove a size the pool does not know returns the localized not-found
                // message, with the ID formatted into it.
                Assert.Equal(string.Format(Resources.Db_PaperSizeNotFound, unknownSize), pool.UpdatePaperSizes(new List<Guid> { unknownSize }, new Dictionary<Guid, PaperSizeSettings>()));
                // No refused operation raises PaperPoolChanged.
                Assert.Equal(0, changes);
            }
        }
    }
}
