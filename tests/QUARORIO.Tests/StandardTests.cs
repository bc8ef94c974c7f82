/*
 * Covers the proof standard pool: lookups by id, name, printer and calibration, and detail
 * activation. It also checks removal that is blocked while a workflow uses a version, colour space
 * and checksums read from the profile in use, and library against job-bound standards and their
 * copies. Add saves a standard with two details and a new activated calibration set of its own.
 * Queries then run on the pool's own instances, so detail edits made in a test are seen without
 * saving again. Refresh is called after a change saved through the interface, before the
 * deactivated list or detail list is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARORIO.Caching;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;
using Xunit;

namespace QUARORIO.Tests
{
    public class StandardTests
    {
        /// <summary>
        /// A colour process printing with the calibration set on CaliContainerTests.Printer and Paper.
        /// </summary>
        private static ColorProcess Process(Guid caliContainerID)
        {
            // Only the calibration set id changes between calls, so the calibration lookup can be
            // checked for a match and for a miss.
            return new ColorProcess { Hardware = string.Empty, CaliContainerID = caliContainerID, PrinterTypeID = CaliContainerTests.Printer, PaperTypeID = CaliContainerTests.Paper };
        }

        /// <summary>
        /// A saved standard with versions 2 and 1, both made with a saved calibration set.
        /// </summary>
        private static Standard Add(TestSystem test, StandardPool pool, string name, Guid context, out CaliContainer cali)
        {
            cali = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "");
            Assert.True(test.System.SystemPools.CaliContainers.Set(cali).Succeeded);
            Standard std = pool.CreateStandard();
            std.Name = name;
            std.ContextID = context;
            // The tests rely on this giving two details: the first gets version "2" in the loop
            // and every later one gets "1".
            std.AddNewDetail(test.System.SystemPools.CaliContainers);
            string version = "2";
            foreach (StandardDetail detail in std.GetDetails())
            {
                detail.Version = version;
                detail.DefaultCaliContainerID = cali.ID;
                // The QUARORIO creator lets the copy tests tell a cleared creator from a kept one.
                detail.Creator = Standard.QUARORIOCreatorID;
                version = "1";
            }
            Assert.True(pool.UpdateStandardPool(std));
            return std;
        }

        [Fact]
        public void AStandard_IsFoundByIdAndName_ADetailIsDeactivated_AndTheStandardRemoved()
        {
            using (TestSystem test = new TestSystem())
            {
                StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
                CaliContainer cali;
                Standard std = Add(test, pool, "ISO Coated", Guid.Empty, out cali);
                Guid second = std.GetDetails()[1].ID;

                Assert.Same(std, pool.GetStandard(std.ID));
                Assert.Same(std, pool.GetStandardByName("ISO Coated"));
                Assert.Same(std, pool.GetStandards(CaliContainerTests.Printer).Single());
                // An unknown printer gives null rather than an empty sequence.
                Assert.Null(pool.GetStandards(Guid.NewGuid()));
                StandardDetail detail = test.System.SystemPools.StdPool.GetStandardDetail(second);
                detail.ActivationStatus = ActivationStatus.Deactivated;
                Assert.True(test.System.SystemPools.StdPool.UpdateStandardDetail(detail));
                // The deactivation was saved through the pool interface; Refresh rebuilds the list
                // of deactivated detail ids from it.
                pool.Refresh();
                Assert.Equal(second, pool.GetDeactivatedDetailIDs().Single());
                // The deactivated detail is still counted, so both details appear.
                Assert.Contains("Proof standards: 2 details", test.System.Describe());

                Assert.True(pool.RemoveStandardWithDetails(std.ID));
                Assert.Null(pool.GetStandard(std.ID));
                Assert.True(pool.RemoveStandardWithNoDetails());
                pool.Refresh();
                // Once the standard is gone, the detail list is empty rather than null.
                Assert.Empty(pool.GetDetail());
            }
        }

        [Fact]
        public void AStandardWithAVersionInUse_IsNotRemoved_AndTheSelectionListsNameItsPrinterAndPaper()
        {
            // The printer must be installed before the system starts, so the constructor does not
            // start it here.
            using (TestSystem test = new TestSystem(false))
            {
                PrinterTests.Install(test, Guid.NewGuid(), "Proofer", CaliContainerTests.Printer, CaliContainerTests.Paper);
                test.System.Start();
                StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
                CaliContainer cali;
                Standard std = Add(test, pool, "ISO Coated", Guid.Empty, out cali);
                ((CPDatabase)test.System.SystemDB).AddWorkflowDef(new WorkflowLight { Name = "Proof", ProofStandardID = std.ID,
                    WorkflowPrinterSettingsLight = new List<WorkflowPrinterSettingsLight> { new WorkflowPrinterSettingsLight { StandardVersion = "1" } } });

                // The workflow uses version "1" of this standard, so removal fails and both
                // details stay.
                Assert.False(pool.RemoveStandardWithDetails(std.ID));
                Assert.Equal(2, pool.GetStandard(std.ID).GetDetails().Length);

                GUIControlingElementCheck(pool.GetStandardsForInstalledPrinters(CaliContainerTests.Printer).Single(), std);
                GUIControlingElementCheck(pool.GetStandardsForCalibration(Process(cali.ID)).Single(), std);
                // A process with an unknown calibration set gives an empty list, not null.
                Assert.Empty(pool.GetStandardsForCalibration(Process(Guid.NewGuid())));

                Guid otherPaper = Guid.NewGuid();
                // The same calibration set is saved again with another paper. The selection list
                // shows the new paper, so the paper is read from the set when the list is asked
                // for.
                Assert.True(test.System.SystemPools.CaliContainers.Set(CaliContainerTests.Set(cali.ID, "Activated", "", "", null, otherPaper)).Succeeded);
                Assert.Equal(otherPaper.ToString(), pool.GetStandardsForInstalledPrinters(CaliContainerTests.Printer).Single().extraParams);
            }
        }

        [Fact]
        public void TheColourSpace_ComesFromTheProfileInUse_AndTheChecksumFromTheStandard()
        {
            using (TestSystem test = new TestSystem())
            {
                StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
                CaliContainer cali;
                StandardDetail[] details = Add(test, pool, "ISO Coated", Guid.Empty, out cali).GetDetails();
                // "RGB " with its trailing space is the four-character ICC colour-space signature.
                string cmyk = ActivationTests.Profile(test, "cmyk.icc", 1), rgb = ActivationTests.Profile(test, "rgb.icc", 2, colorSpace: "RGB ");
                // The first detail uses both MX and ICC, with an RGB ICC input. Its dot-proof
                // style makes the CMYK dot-proof profile decide the colour space.
                details[0].MX = "<MX><InUse>true</InUse><ContoneProfile>" + rgb + "</ContoneProfile><DotProofProfile>" + cmyk
                    + "</DotProofProfile><CheckSumContone>11</CheckSumContone><CheckSumDotProof>22</CheckSumDotProof></MX>";
                details[0].ICC = "<ICC><InUse>true</InUse><InputProfile>" + rgb + "</InputProfile></ICC>";
                details[0].ProofStyle = (int)ProofStyles.DOTPROOF;
                details[1].ICC = "<ICC><InUse>true</InUse><InputProfile>" + rgb + "</InputProfile></ICC>";
                details[1].MXNProfile = "<MXN><InUse>true</InUse><CheckSumContone>33</CheckSumContone></MXN>";
                ColorSpace space;
                uint checksum;

                Assert.True(pool.GetColorSpaceOfStandard(details[0].ID, out space).Succeeded);
                Assert.Equal(ColorSpace.CMYK, space);
                // Passing true reads the dot-proof checksum (22), and false reads the contone one
                // (11).
                Assert.True(pool.GetStandardProfileInfo(details[0].ID, true, out checksum).Succeeded);
                Assert.Equal(22u, checksum);
                pool.GetStandardProfileInfo(details[0].ID, false, out checksum);
                Assert.Equal(11u, checksum);
                // The second detail has only the ICC input in use, so it is RGB, and its contone
                // checksum comes from the MXN block.
                pool.GetColorSpaceOfStandard(details[1].ID, out space);
                Assert.Equal(ColorSpace.RGB, space);
                pool.GetStandardProfileInfo(details[1].ID, false, out checksum);
                Assert.Equal(33u, checksum);
                // An unknown detail id gives NotDefined.
                pool.GetColorSpaceOfStandard(Guid.NewGuid(), out space);
                Assert.Equal(ColorSpace.NotDefined, space);
            }
        }

        [Fact]
        public void JobBoundStandards_StayOutOfTheLibrary_AndCopiesAreSeparate()
        {
            using (TestSystem test = new TestSystem())
            {
                StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
                Guid job = Guid.NewGuid();
                CaliContainer cali;
                Standard library = Add(test, pool, "Library", Guid.Empty, out cali);
                Standard bound = Add(test, pool, "Job", job, out cali);
                Guid boundDetail = bound.GetDetails()[0].ID;
                Guid stdID;

                // Plain lookups by id, name or detail id skip a job-bound standard; the context
                // variants find it.
                Assert.Null(pool.GetStandard(bound.ID));
                Assert.Same(bound, pool.GetContextStandard(bound.ID));
                Assert.Same(bound, pool.GetContextStandardByName("Job"));
                Assert.Null(pool.GetStandardByName("Job"));
                // Guid.Empty lists standards of every context, the job-bound one first here. Get
                // lists only the library.
                Assert.Equal(new[] { bound, library }, pool.GetContextStandards(Guid.Empty));
                Assert.Equal(new[] { library }, pool.Get());
                Assert.False(pool.GetStandardIDForStdDetail(boundDetail, out stdID).Succeeded);
                Assert.True(pool.GetContextStandardIDForStdDetail(boundDetail, out stdID).Succeeded);
                Assert.Equal(bound.ID, stdID);

                // Each copy is a new object. A plain copy clears the creator, while an export
                // keeps the QUARORIO mark and the library standard is not changed.
                Standard copy = pool.GetStandardCopy(library.ID, false);
                Standard export = pool.GetStandardCopy(library.ID, true);
                // The restricted copy keeps only the one detail asked for.
                Standard restricted = pool.GetContextRestrictedStandardCopy(bound.ID, boundDetail, false);
                Assert.NotSame(library, copy);
                Assert.True(copy.GetDetails().All(d => d.Creator == Guid.Empty));
                Assert.True(export.GetDetails().All(d => d.IsQUARORIO));
                Assert.True(library.GetDetails().All(d => d.IsQUARORIO));
                Assert.Equal(boundDetail, restricted.GetDetails().Single().ID);
                // A context copy is not given for a library standard.
                Assert.Null(pool.GetContextStandardCopy(library.ID, false));

                Assert.True(pool.RemoveContextStandardByContextID(job));
                Assert.Null(pool.GetContextStandard(bound.ID));
                // Removing the job's standards leaves the library one, which the context lookup
                // still finds.
                Assert.Same(library, pool.GetContextStandard(library.ID));
            }
        }

        /// <summary>
        /// A selection entry names the standard by id, its printer as group and its paper id as
        /// text.
        /// </summary>
        private static void GUIControlingElementCheck(QUARORIO.CPTypes.Types.GUIControlingElement element, Standard std)
        {
            Assert.Equal(std.ID, element.id);
            Assert.Equal(CaliContainerTests.Printer, element.groupID);
            Assert.Equal(CaliContainerTests.Paper.ToString(), element.extraParams);
        }
    }
}
