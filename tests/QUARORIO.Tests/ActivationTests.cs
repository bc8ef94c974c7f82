/*
 * xUnit tests of the entity activation service on a TestSystem: they build calibration sets,
 * standards, spot colours, papers and printer types in the system pools, then switch them between
 * activation states and check the resulting statuses and error messages. The file-backed entities
 * point at files under the test's AppData, so a test can make a check pass or fail by writing or
 * deleting one file. The private helpers only build and store entities and return them read back
 * from their pool. InvalidFiles walks a result tree to collect the file paths its failed checks
 * report, and the tests compare these with the paths they gave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CPTools.Pools.Pools;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.System;
using QUARORIO.Tools.QuarorioResult;
using Xunit;

namespace QUARORIO.Tests
{
    public class ActivationTests
    {
        /// <summary>
        /// An ICC-format file (an MX profile when named so) of that colour space with that checksum
        /// byte; with a gamut name it carries the tag 'mxgf' naming its gamut file.
        /// </summary>
        internal static string Profile(TestSystem test, string name, byte checksum, string gamut = null, string colorSpace = "CMYK")
        {
            // The gamut text follows the ICC 'text' type layout: the four-character type
            // signature, four reserved zero bytes, then the name. For "proof.gam" this is 8 + 9 =
            // 17 bytes.
            byte[] text = gamut == null ? new byte[0] : Encoding.ASCII.GetBytes("text\0\0\0\0" + gamut);
            // The 128-byte header plus a 4-byte tag count, one 12-byte tag entry (signature,
            // offset, size) and the text give 144 + text bytes. The tag count and entry bytes stay
            // zero when there is no gamut, which reads as an empty tag table.
            byte[] data = new byte[144 + text.Length];
            // The big-endian total size goes first, as in an ICC header. For "proof.gam" that is
            // 161; without a gamut it is 144.
            Put(data, 0, data.Length);
            Encoding.ASCII.GetBytes(colorSpace).CopyTo(data, 16);
            Encoding.ASCII.GetBytes("acsp").CopyTo(data, 36);
            // Only the first of these bytes is set, so a reader taking them as a big-endian uint
            // sees checksum << 24. That is why the tests pair checksum 7 with 7u << 24 (117440512)
            // in the MX entry.
            data[84] = checksum;
            if (gamut != null)
            {
                // One tag, whose data starts at offset 144 right after the table and is as long as
                // the text.
                Put(data, 128, 1);
                Encoding.ASCII.GetBytes("mxgf").CopyTo(data, 132);
                Put(data, 136, 144);
                Put(data, 140, text.Length);
                text.CopyTo(data, 144);
            }
            string path = Path.Combine(test.AppData, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Writes value as four big-endian bytes, most significant first; for example, 144 becomes
        /// 0, 0, 0, 144.
        /// </summary>
        private static void Put(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        /// <summary>
        /// Stores a new calibration set in the pool and asserts that storing succeeded, so any
        /// standard or spot colour bound to it finds it. Sets made with CaliContainerTests.Set but
        /// not stored make the consistency checks fail.
        /// </summary>
        private static CaliContainer ActivatedSet(TestSystem test)
        {
            CaliContainer cali = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "");
            Assert.True(test.System.SystemPools.CaliContainers.Set(cali).Succeeded);
            return cali;
        }

        /// <summary>
        /// A library standard with one detail of the calibration set, in the given state, whose MX
        /// contone profile is the file given with that checksum.
        /// </summary>
        private static StandardDetail Standard(TestSystem test, CaliContainer cali, ActivationStatus status, string contone, uint checksum)
        {
            // The interface is cast to the concrete pool to reach CreateStandard,
            // UpdateStandardPool and GetStandardDetail; the cast throws if the test system holds
            // another pool type.
            StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
            Standard std = pool.CreateStandard();
            std.Name = "ISO Coated";
            StandardDetail detail = std.GetDetails()[0];
            detail.DefaultCaliContainerID = cali.ID;
            detail.ActivationStatus = status;
            // The checksum is written as a decimal number into the MX description, which the
            // checks compare with the profile file.
            detail.MX = "<MX><InUse>true</InUse><ContoneProfile>" + contone + "</ContoneProfile><CheckSumContone>" + checksum + "</CheckSumContone></MX>";
            Assert.True(pool.UpdateStandardPool(std));
            // The detail is read back from the pool after the update, so the caller gets the
            // stored object rather than the one it built.
            return pool.GetStandardDetail(detail.ID);
        }

        private static SpotColorDetail Spot(TestSystem test, CaliContainer cali, ActivationStatus status, string file)
        {
            SpotColorPool pool = (SpotColorPool)test.System.SystemPools.SpotColorPool;
            SpotColor red = pool.CreateSpotColor();
            // The file is part of the name, so the spot colours of one test differ by name.
            red.Name = "Red " + file;
            SpotColorDetail detail = red.GetFirstDetail();
            detail.CaliContainerID = cali.ID;
            detail.ActivationStatus = status;
            detail.InputPath = file;
            Assert.True(pool.UpdateSpotColorPool(red));
            // As with standards, the caller gets the detail read back from the pool.
            return pool.GetDetail(detail.ID);
        }

        /// <summary>
        /// A new activated paper type in the paper pool.
        /// </summary>
        private static Guid Paper(TestSystem test)
        {
            PaperTypeClass paper = new PaperTypeClass { ID = Guid.NewGuid(), OrgPaperName = "Gloss 250" };
            Assert.True(test.System.SystemPools.PaperPool.UpdatePapers(new List<PaperTypeClass> { paper }));
            return paper.ID;
        }

        private static List<Guid> Ids(params Guid[] ids)
        {
            // Turns the ids into the list that the Deactivate overloads and the list form of
            // Activate take.
            return ids.ToList();
        }

        [Fact]
        public void PaperAndPrinterTypes_AreDeactivated_AndActivatedAgain()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityActivation activation = test.System.EntityActivation;
                IPaperPool papers = test.System.SystemPools.PaperPool;
                IPrinterTypePool printerTypes = test.System.SystemPools.PrinterTypePool;
                Guid paper = Paper(test);
                Guid printer = PrinterTypeTests.Z9;

                // Deactivation takes lists of ids. Activation is then tried both by id for the
                // paper and by the settings object for the printer type.
                activation.Deactivate<PaperTypeClass>(Ids(paper));
                activation.Deactivate<PrinterTypeSettings>(Ids(printer));

                Assert.DoesNotContain(paper, papers.GetAllActivatedPaperIDs());
                Assert.Equal(ActivationStatus.Deactivated, printerTypes.GetTypeSettingsForPrinter(printer).ActivationStatus);
                Assert.True(activation.Activate<PaperTypeClass>(paper).Succeeded);
                Assert.True(activation.Activate(printerTypes.GetTypeSettingsForPrinter(printer)).Succeeded);
                Assert.Contains(paper, papers.GetAllActivatedPaperIDs());
                Assert.Equal(ActivationStatus.Activated, printerTypes.GetTypeSettingsForPrinter(printer).ActivationStatus);
            }
        }

        [Fact]
        public void SpotColours_WithTheirFileActivate_AFileFoundInAppDataIsFetched_AndAMissingOneIsReported()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityActivation activation = test.System.EntityActivation;
                CaliContainer cali = ActivatedSet(test);
                // This file is written directly, so it exists when activation starts.
                SpotColorDetail present = Spot(test, cali, ActivationStatus.NotActivated, test.WriteFile("red.gmx", "gmx"));
                // Only a copy under Updates exists; the spot colour points at Spots/blue.gmx,
                // which does not exist until activation fetches it.
                test.WriteFile("Updates/blue.gmx", "gmx");
                SpotColorDetail fetched = Spot(test, cali, ActivationStatus.NotActivated, Path.Combine(test.AppData, "Spots", "blue.gmx"));
                SpotColorDetail missing = Spot(test, cali, ActivationStatus.NotActivated, Path.Combine(test.AppData, "green.gmx"));
                List<int> progress = new List<int>();

                Assert.True(activation.Activate<SpotColorDetail>(present.ID).Succeeded);
                // The list overload reports progress through the callback; the test keeps every
                // percentage and checks that the last one is 100.
                Assert.True(activation.Activate<SpotColorDetail>(Ids(fetched.ID), (s, e) => progress.Add(e.ProgressPercent)).Succeeded);
                IQuarorioResult failed = activation.Activate<SpotColorDetail>(missing.ID);

                ISpotColorPool pool = test.System.SystemPools.SpotColorPool;
                Assert.Equal(ActivationStatus.Activated, pool.GetDetail(present.ID).ActivationStatus);
                // The fetched file now exists at the input path, but the detail is left
                // NotDownloaded rather than Activated.
                Assert.True(File.Exists(fetched.InputPath));
                Assert.Equal(ActivationStatus.NotDownloaded, pool.GetDetail(fetched.ID).ActivationStatus);
                Assert.Equal(100, progress.Last());
                Assert.True(failed.IsError);
                // No file anywhere holds green.gmx, so the error names the detail by its id and
                // the detail is marked NotDownloaded.
                Assert.Contains(missing.ID.ToString(), failed.UserMessage);
                Assert.Equal(ActivationStatus.NotDownloaded, pool.GetDetail(missing.ID).ActivationStatus);

                // ActivateNotDownloaded reports an error because green.gmx is still missing, yet
                // it activates the fetched colour, so one failure does not stop the others.
                Assert.True(activation.ActivateNotDownloaded<SpotColorDetail>().IsError);
                Assert.Equal(ActivationStatus.Activated, pool.GetDetail(fetched.ID).ActivationStatus);
                activation.Deactivate<SpotColorDetail>(Ids(present.ID));
                Assert.Equal(ActivationStatus.Deactivated, pool.GetDetail(present.ID).ActivationStatus);
            }
        }

        [Fact]
        public void Standards_WithTheirProfilesActivate_AndAreDeactivated_APassiveActivationReportsTheMissingProfile()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityActivation activation = test.System.EntityActivation;
                CaliContainer cali = ActivatedSet(test);
                // The profile's checksum byte 7 matches the 7 << 24 in the MX entry, so this
                // standard passes activation.
                StandardDetail good = Standard(test, cali, ActivationStatus.NotActivated, Profile(test, "coated.icc", 7), 7u << 24);
                string lost = Path.Combine(test.AppData, "lost.icc");
                // lost.icc is never written, so passive activation of this standard fails.
                StandardDetail bad = Standard(test, cali, ActivationStatus.NotActivated, lost, 1);

                Assert.True(activation.Activate<StandardDetail>(good.ID).Succeeded);
                IQuarorioResult failed = activation.ActivatePassive<StandardDetail>(bad.ID);
                activation.Deactivate<StandardDetail>(Ids(good.ID));

                Assert.True(failed.IsError);
                Assert.Contains(lost, failed.UserMessage);
                StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
                Assert.Equal(ActivationStatus.NotDownloaded, pool.GetStandardDetail(bad.ID).ActivationStatus);
                // Only the deactivated good standard is listed; the failed one is NotDownloaded,
                // not deactivated.
                Assert.Equal(good.ID, pool.GetDeactivatedDetailIDs().Single());
            }
        }

        [Fact]
        public void ACalibrationSetWithAMissingInitialCalibration_IsNotActivated_WithItIsActivated_AndIsDeactivated()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityActivation activation = test.System.EntityActivation;
                ICaliContainerPool pool = test.System.SystemPools.CaliContainers;
                CaliContainer cali = CaliContainerTests.Set(Guid.NewGuid(), "NotActivated", "", "", null, Paper(test));
                cali.Bindings[0].PrinterType = PrinterTypeTests.P9500;
                string initial = Path.Combine(test.AppData, "initial.cal");
                // The initial calibration path is set before the set is stored, and the file does
                // not exist yet.
                cali.Details.Single().InitialCalibration = initial;
                Assert.True(pool.Set(cali).Succeeded);

                IQuarorioResult failed = activation.ActivatePassive<CaliContainer>(cali.ID);
                Assert.True(failed.IsError);
                Assert.Contains(initial, failed.UserMessage);

                // Once the file exists, passive activation of the same set succeeds without
                // changing anything else.
                File.WriteAllText(initial, "calibration");
                IQuarorioResult activated = activation.ActivatePassive<CaliContainer>(cali.ID);
                Assert.True(activated.Succeeded, activated.UserMessage);
                Assert.Equal(ActivationStatus.Activated, pool.Get(cali.ID).ActivationStatus);

                activation.Deactivate<CaliContainer>(Ids(cali.ID));
                // Right after deactivation the set is only listed as deactivated; its status is
                // asserted only after UpdateCaliContainerPool.
                Assert.Equal(cali.ID, pool.GetDeactivatedCaliContainerIDs().Single());
                Assert.True(pool.UpdateCaliContainerPool().Succeeded);
                Assert.Equal(ActivationStatus.Deactivated, pool.Get(cali.ID).ActivationStatus);
            }
        }
        /// <summary>
        /// The files the failed checks of the result name for fetching.
        /// </summary>
        private static IEnumerable<string> InvalidFiles(QUARORIO.Interfaces.QuarorioResult.IQuarorioResult result)
        {
            // Collects depth first, nested results before the result's own path, so a tree with
            // one failing check yields exactly one path.
            return result.NestedResults.SelectMany(InvalidFiles).Concat(result.Result is InvalidFileResultArg ? new[] { ((InvalidFileResultArg)result.Result).Path } : new string[0]);
        }

        [Fact]
        public void ConsistencyChecks_PassConsistentEntities_AndNameWhatIsWrongWithBrokenOnes()
        {
            using (TestSystem test = new TestSystem())
            {
                IEntityActivation activation = test.System.EntityActivation;
                CaliContainer cali = ActivatedSet(test);
                string lost = Path.Combine(test.AppData, "lost.icc");

                StandardDetail good = Standard(test, cali, ActivationStatus.Activated, Profile(test, "coated.icc", 7), 7u << 24);
                Assert.True(activation.StandardActivation.CheckStandardDetail(good).Succeeded);
                // Only the missing profile is reported, given as the full path the standard holds.
                Assert.Equal(lost, InvalidFiles(activation.StandardActivation.CheckStandardDetail(
                    Standard(test, cali, ActivationStatus.Activated, lost, 1))).Single());
                // A NotActivated standard with an empty profile path and checksum 5 fails the
                // check.
                Assert.True(activation.StandardActivation.CheckStandardDetail(Standard(test, cali, ActivationStatus.NotActivated, "", 5)).IsError);

                QUARORIO.CP.Standard.Standard std = good.ParentStandard;
                string control = test.WriteFile("control.xml", "<ProofControl><Patch Name=\"Paper\">95 0 -2</Patch></ProofControl>");
                // Proof controls are keyed by their file path. Adding a second entry for a missing
                // file makes the check report exactly that file.
                std.StdProofControl[control] = new StandardProofControl { FilePathName = control };
                Assert.True(activation.StandardActivation.CheckProofControl(std).Succeeded);
                std.StdProofControl[lost] = new StandardProofControl { FilePathName = lost };
                Assert.Equal(lost, InvalidFiles(activation.StandardActivation.CheckProofControl(std)).Single());

                Assert.True(activation.SpotActivation.CheckInputFile(Spot(test, cali, ActivationStatus.Activated, test.WriteFile("red.gmx", "gmx"))).Succeeded);
                Assert.True(activation.SpotActivation.CheckInputFile(Spot(test, cali, ActivationStatus.Activated, lost)).IsError);
                // The spot colour's set is stored, so the set check passes even though its input
                // file is missing; the set check does not look at the file.
                Assert.True(activation.SpotActivation.CheckCaliContainers(Spot(test, cali, ActivationStatus.Activated, lost)).Succeeded);
                CaliContainer removed = CaliContainerTests.Set(Guid.NewGuid(), "Activated", "", "");
                // removed was never stored, so every check below that depends on its set fails,
                // even with an existing input file or a profile whose checksum matches.
                Assert.True(activation.SpotActivation.CheckCaliContainers(Spot(test, removed, ActivationStatus.Activated, lost)).IsError);
                Assert.True(activation.SpotActivation.CheckInputFile(Spot(test, removed, ActivationStatus.Activated, test.WriteFile("blue.gmx", "gmx"))).IsError);
                Assert.True(activation.StandardActivation.CheckStandardDetail(Standard(test, removed, ActivationStatus.Activated, Profile(test, "coated.icc", 7), 7u << 24)).IsError);

                CaliContainerDetail detail = cali.Details.Single();
                Assert.True(activation.CalibrationActivation.CheckCaliContainer(cali).Succeeded);
                // The detail has no existing initial calibration, so the detail check fails while
                // the set-level check above passed.
                Assert.True(activation.CalibrationActivation.CheckContainerDetails(detail).IsError);
                detail.InitialCalibration = test.WriteFile("initial.cal", "calibration");
                Assert.True(activation.CalibrationActivation.CheckContainerDetails(detail).Succeeded);
                cali.DetailList.Clear();
                // With no details left the set check attaches a tag to its result; the test only
                // requires that the tag is set.
                Assert.NotNull(activation.CalibrationActivation.CheckCaliContainer(cali).Tag);
            }
        }

        [Fact]
        public void AnMxProfile_PassesWithItsGamutFile_AndWithoutItTheMissingGamutFileIsReported()
        {
            using (TestSystem test = new TestSystem())
            {
                IStandardActivation check = test.System.EntityActivation.StandardActivation;
                // The gamut file is itself written as an ICC-format file with checksum byte 0; the
                // MX profile names it through its 'mxgf' tag.
                string gamut = Profile(test, "proof.gam", 0);
                StandardDetail detail = Standard(test, ActivatedSet(test), ActivationStatus.Activated, Profile(test, "proof.mx4", 9, "proof.gam"), 9u << 24);

                Assert.True(check.CheckStandardDetail(detail).Succeeded);
                File.Delete(gamut);
                IQuarorioResult result = check.CheckStandardDetail(detail);

                Assert.True(result.IsError);
                Assert.Contains("The gamut file proof.gam of the profile", result.UserMessage);
                // The missing gamut file is reported by the bare name stored in the profile, not
                // by a full path.
                Assert.Equal("proof.gam", InvalidFiles(result).Single());
            }
        }

        [Fact]
        public void TheDependencyTooltip_ListsTheCalibrationSetMediaAndPrinterUnderTheirHeadings()
        {
            using (TestSystem test = new TestSystem())
            {
                CaliContainer cali = ActivatedSet(test);
                cali.Name = "Proof set";
                // The profile path is empty and the checksum 0 because this test only builds the
                // tooltip text.
                StandardDetail detail = Standard(test, cali, ActivationStatus.Activated, "", 0);
                PaperTypeClass paper = test.System.SystemPools.PaperPool.GetPaperType(Paper(test));
                PrinterTypeSettings printer = test.System.SystemPools.PrinterTypePool.GetTypeSettingsForPrinter(PrinterTypeTests.P9500);
                List<IEntity> references = new List<IEntity> { printer, paper, cali };
                string nl = Environment.NewLine;

                // The references are passed in the order printer, paper, set, but the standard's
                // text lists set, media, printer, then the standard's name, with no newline at the
                // end.
                Assert.Equal("Calibration set: Proof set" + nl + "Media: Gloss 250" + nl + "Printer: Epson SC-P9500" + nl + "Standard: ISO Coated",
                    EntityUtils.GetStandardDetailDependenciesString(detail, references));
                // The set's text lists only printer and media, each line ending in a newline,
                // including the last.
                Assert.Equal("Printer: Epson SC-P9500" + nl + "Media: Gloss 250" + nl, EntityUtils.GetCaliDependenciesString(cali, references));
            }
        }
    }
}
