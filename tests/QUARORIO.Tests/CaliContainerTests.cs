/*
 * Checks that the calibration-set pool stores sets, reloads them, and finds them by printer type,
 * paper type, hardware text and settings text. Each test builds sets from XML through Set, saves
 * them with pool.Set and then queries the pool. An empty hardware or settings argument matches any
 * value, as the counts of two below show. The second test saves the same ID twice and checks that
 * the later save replaces the earlier bindings, details and activation status, with one reload per
 * save.
 */
using System;
using System.Linq;
using System.Xml;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.System;
using Xunit;

namespace QUARORIO.Tests
{
    public class CaliContainerTests
    {
        /// <summary>
        /// Paper is a fresh GUID made once when the class is loaded, so no set stored outside these
        /// tests shares it.
        /// </summary>
        public static readonly Guid Printer = PrinterTypeTests.P9500, Paper = Guid.NewGuid();

        /// <summary>
        /// A set with one detail and one binding to Printer and Paper (or the paper given).
        /// </summary>
        public static CaliContainer Set(Guid id, string status, string hardware, string settings, Guid? detail = null, Guid? paper = null)
        {
            XmlDocument doc = new XmlDocument();
            // Hardware and settings are pasted into the XML unescaped, so callers pass markup
            // already escaped: "&lt;HW&gt;A&lt;/HW&gt;" parses to the text "<HW>A</HW>". When no
            // detail is given a new detail ID is made, and the binding ID is always new.
            doc.LoadXml("<CaliContainers><CaliContainer><ID>" + id + "</ID><Name>Set " + hardware + settings + "</Name><ActivationStatus>" + status
                + "</ActivationStatus><Details><Detail><ID>" + (detail ?? Guid.NewGuid()) + "</ID></Detail></Details><Bindings><Binding><ID>" + Guid.NewGuid()
                + "</ID><PrinterType>" + Printer + "</PrinterType><PaperType>" + (paper ?? Paper) + "</PaperType><Hardware>" + hardware + "</Hardware><Settings>" + settings
                + "</Settings><IsMaster>true</IsMaster></Binding></Bindings></CaliContainer></CaliContainers>");
            CaliContainer set = new CaliContainer();
            // SetXml is handed the outer CaliContainers element, not the inner CaliContainer.
            set.SetXml(doc.DocumentElement);
            return set;
        }

        [Fact]
        public void SavedSets_AreFoundByTheirHardwareAndSettingsKey_AfterAReload()
        {
            using (TestSystem test = new TestSystem())
            {
                ICaliContainerPool pool = test.System.SystemPools.CaliContainers;
                CaliContainer a = Set(Guid.NewGuid(), "Activated", "&lt;HW&gt;A&lt;/HW&gt;", "");
                CaliContainer b = Set(Guid.NewGuid(), "NotActivated", "&lt;HW&gt;A&lt;/HW&gt;", "&lt;S&gt;B&lt;/S&gt;");
                Assert.True(pool.Set(a).Succeeded);
                Assert.True(pool.Set(b).Succeeded);

                // The queries below run after this reload, so they check the stored state.
                Assert.True(pool.UpdateCaliContainerPool().Succeeded);

                Assert.Equal(2, pool.Get().Count);
                Assert.Equal(2, pool.GetCaliContainers(Printer, Paper, "", "").Count);
                // Both sets share this hardware text. The IDs are sorted because the pool's order
                // is not part of what is asserted.
                Assert.Equal(new[] { a.ID, b.ID }.OrderBy(i => i), pool.GetCaliContainers(Printer, Paper, "<HW>A</HW>", "").Select(c => c.ID).OrderBy(i => i));
                Assert.Equal(b.ID, pool.GetCaliContainers(Printer, Paper, "", "<S>B</S>").Single().ID);
                Assert.Equal(b.ID, pool.GetCaliContainers(Printer, Paper, "<HW>A</HW>", "<S>B</S>").Single().ID);
                Assert.Empty(pool.GetCaliContainers(Printer, Paper, "<HW>B</HW>", ""));
                Assert.Empty(pool.GetCaliContainers(Printer, Guid.NewGuid(), "", ""));
                // Only the status "Activated" counts; b's "NotActivated" does not.
                Assert.Equal(a.ID, pool.GetActivatedCalisets().Single().ID);
                Assert.Contains("Calibration sets: 2, 1 activated", test.System.Describe());
            }
        }

        [Fact]
        public void SavingASetAgain_ReplacesItsOldBindingsAndDetails()
        {
            using (TestSystem test = new TestSystem())
            {
                ICaliContainerPool pool = test.System.SystemPools.CaliContainers;
                Guid id = Guid.NewGuid(), oldDetail = Guid.NewGuid(), newDetail = Guid.NewGuid();
                int reloads = 0;
                pool.Reloaded += (s, e) => reloads++;
                Assert.True(pool.Set(Set(id, "Activated", "H1", "", oldDetail)).Succeeded);

                Assert.True(pool.Set(Set(id, "Deactivated", "H2", "", newDetail)).Succeeded);

                // Each Set call raises one Reloaded event.
                Assert.Equal(2, reloads);
                Assert.Empty(pool.GetCaliContainers(Printer, Paper, "H1", ""));
                Assert.Equal(id, pool.GetCaliContainers(Printer, Paper, "H2", "").Single().ID);
                // The empty filter finds a single binding, so the binding from the first save is
                // gone.
                Assert.Single(pool.GetCaliContainerBindings(Printer, Paper, "", ""));
                Assert.Null(pool.GetCaliContainerDetail(oldDetail));
                Assert.Equal(id, pool.GetCaliContainerDetail(newDetail).ID);
                Assert.Empty(pool.GetActivatedCalisets());
                Assert.Equal(id, pool.GetDeactivatedCaliContainerIDs().Single());
            }
        }
    }
}
