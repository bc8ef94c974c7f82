/*
 * Exercises the OpenColor connection against a server whose projects, output conditions, charts
 * and reports are files under OpenColorServer in the test's data folder. Project and WriteProject
 * write a project's JSON. Connect points the settings at Server and opens a connection, and
 * CxfImage builds an image with a process colour and a CxF-defined spot colour. The tests browse
 * projects, create and publish output conditions from CGATS data, exchange charts and reports, and
 * build profiles in preview and high resolution. They also run the job services that attach
 * profiles, send reports and detect a project that changed after its profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARORIO.Caching;
using QUARORIO.CP.Dialogs;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.Classes;
using QUARORIO.CPTypes.ColorDefinition;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.Image;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.SpotColors;
using QUARORIO.McpProxy;
using Xunit;

namespace QUARORIO.Tests
{
    public class OpenColorTests
    {
        /// <summary>
        /// The folder name localhost_8090 used below is this server's host and port.
        /// </summary>
        private const string Server = "http://localhost:8090";

        /// <summary>
        /// One CxF object, Reflex Blue, with Lab 25, 20, -60. These values come back in the colour
        /// check after the high-resolution run.
        /// </summary>
        private const string Cxf = "<cc:CxF xmlns:cc=\"http://colorexchangeformat.com/CxF3-core\"><cc:Resources><cc:ObjectCollection>"
            + "<cc:Object ObjectType=\"Standard\" Name=\"Reflex Blue\" Id=\"1\"><cc:ColorValues><cc:ColorCIELab><cc:L>25</cc:L><cc:A>20</cc:A><cc:B>-60</cc:B>"
            + "</cc:ColorCIELab></cc:ColorValues></cc:Object></cc:ObjectCollection></cc:Resources></cc:CxF>";

        /// <summary>
        /// Records every text shown. Through the ref overload it hands Abort back as the task's
        /// cancel flag.
        /// </summary>
        private class Progress : IProgress
        {
            public List<string> Texts = new List<string>();
            public bool Abort;
            public void ShowProgress(int percent, string text) { Texts.Add(text); }
            public void ShowProgress(int percent, string text, ref bool aborted) { Texts.Add(text); aborted = Abort; }
        }

        /// <summary>
        /// A project of the stand-in's server at Server, with its colours.
        /// </summary>
        private static Guid Project(TestSystem test, string name, params string[] colors)
        {
            Guid id = Guid.NewGuid();
            WriteProject(test, id, name, "2024-05-01T10:00:00Z", colors);
            return id;
        }

        /// <summary>
        /// Every colour gets the same hex value, Lab 55, -37, -50 and an exact match. Writing the
        /// same ID again overwrites the project, which is how a later LastChange is set.
        /// </summary>
        private static void WriteProject(TestSystem test, Guid id, string name, string lastChange, params string[] colors)
        {
            test.WriteFile(Path.Combine("OpenColorServer", "localhost_8090", "projects", id + ".json"),
                "{\"ID\":\"" + id + "\",\"Name\":\"" + name + "\",\"LastChange\":\"" + lastChange + "\",\"Colors\":["
                + string.Join(",", colors.Select(c => "{\"Name\":\"" + c + "\",\"Color\":\"#00A0E0\",\"Lab\":[55,-37,-50],\"Match\":\"exact\"}")) + "]}");
        }

        private static IOpenColorConnection Connect(TestSystem test)
        {
            string error;
            // Connect takes the server address from the settings, so the address is set first. The
            // error text is not checked.
            test.System.SystemDefaults.SyncOpenColorServer = Server;
            return test.System.OpenColorService.Connect(out error);
        }

        /// <summary>
        /// An image with Cyan and the CxF spot colour Reflex Blue.
        /// </summary>
        private static Image CxfImage(ColorProcess process = null)
        {
            // The CxF is given both as the image's data and under the colour's name. Cyan becomes
            // channel 0 and Reflex Blue channel 1.
            SourceImageDescription description = new SourceImageDescription { cxfData = Cxf, CxFColorDefinitions = { ["Reflex Blue"] = Cxf } };
            return TestImage.New(process, description).Add("Cyan", colorType.cmyk).Add("Reflex Blue", colorType.spot);
        }

        [Fact]
        public void TheServerOfTheSettings_IsConnected_AndAnUnknownAddressIsReported()
        {
            using (TestSystem test = new TestSystem())
            {
                Project(test, "ISO Coated", "Cyan");
                IOpenColorConnection connection = Connect(test);
                Assert.True(connection.Test().Succeeded);
                Assert.Equal(Server, connection.SourcePath);
                Assert.Contains("OpenColor server: " + Server, test.System.Describe());

                IOpenColorConnection other;
                // Nothing is written for port 8091. The attempt fails, leaves other null and
                // carries a user message.
                IQuarorioResult result = test.System.OpenColorService.TryConnect("http://localhost:8091", out other);
                Assert.False(result.Succeeded);
                Assert.Null(other);
                Assert.False(string.IsNullOrEmpty(result.UserMessage));

                string error;
                test.System.SystemDefaults.SyncOpenColorServer = string.Empty;
                // With no server set, Connect returns null and the localized failure text.
                Assert.Null(test.System.OpenColorService.Connect(out error));
                Assert.Equal(Localized.Resources.Properties.Resources.ApplicationEvent_ConnectionToOpenColorFailed, error);
            }
        }

        [Fact]
        public void Projects_AProject_OutputConditions_AndAProjectsColours_AreBrowsed()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid coated = Project(test, "ISO Coated", "Cyan", "Reflex Blue");
                Project(test, "News", "Black");
                IOpenColorConnection connection = Connect(test);
                string error;

                Assert.Equal(2, connection.GetProjects(string.Empty, out error).Count);
                // The filter "coated" finds "ISO Coated", so the match ignores case. The empty
                // filter above returns both projects.
                Assert.Equal(coated, Assert.Single(connection.GetProjects("coated", out error)).ID);
                OpenColorProject project = connection.GetProject(coated, out error);
                Assert.Equal("ISO Coated", project.Name);
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), project.LastChange);
                // An unknown project gives null and a non-empty error.
                Assert.Null(connection.GetProject(Guid.NewGuid(), out error));
                Assert.NotEmpty(error);
                Assert.Empty(connection.GetOutputConditions(out error));
                Assert.Equal(new[] { "Cyan", "Reflex Blue" }, connection.GetColorModelsFromProjectID(coated).Select(c => c.ColorName));
                // Lab[2] is the b value -50 that WriteProject writes for every colour.
                Assert.Equal(-50, connection.GetColorModelsFromProjectID(coated)[0].Lab[2]);
                // Guid.Empty gives an empty list, not null.
                Assert.Empty(connection.GetColorModelsFromProjectID(Guid.Empty));
            }
        }

        [Fact]
        public void AnOutputCondition_IsCreatedFromCgats_PolledToDone_AndPublished_AnotherCancelled()
        {
            using (TestSystem test = new TestSystem())
            {
                Project(test, "ISO Coated");
                IOpenColorConnection connection = Connect(test);
                string cgats = "CGATS.17\nNUMBER_OF_FIELDS 4\nBEGIN_DATA_FORMAT\nSAMPLE_ID LAB_L LAB_A LAB_B\nEND_DATA_FORMAT\n"
                    + "NUMBER_OF_SETS 1\nBEGIN_DATA\n1 95.0 0.5 -2.1\nEND_DATA\n";
                string error;
                Guid id = connection.CreateOutputCondition(new OutputConditionCreationData { Name = "Proof <matt>", MeasuredCGATSData = cgats }, out error);
                Assert.NotEqual(Guid.Empty, id);

                int progress;
                string message;
                // Each progress call moves the new condition on by 50: 50 after the first call,
                // 100 after the second.
                Assert.True(connection.GetOutputConditionProgress(id, out progress, out message));
                Assert.Equal(50, progress);
                Assert.True(connection.GetOutputConditionProgress(id, out progress, out message));
                Assert.Equal(100, progress);
                Assert.True(connection.PublishOutputCondition(id, out error));
                OpenColorOutputCondition oc = Assert.Single(connection.GetOutputConditions(out error));
                Assert.True(oc.Published);
                // The name with angle brackets comes back unchanged.
                Assert.Equal("Proof <matt>", oc.Name);

                Guid cancelled = connection.CreateOutputCondition(new OutputConditionCreationData { Name = "Other", MeasuredCGATSData = cgats }, out error);
                Assert.True(connection.CancelCreatingOutputCondition(cancelled, out error));
                // After cancelling, both progress and publish report false for that condition.
                Assert.False(connection.GetOutputConditionProgress(cancelled, out progress, out message));
                Assert.False(connection.PublishOutputCondition(cancelled, out error));

                // Cutting the CGATS text at NUMBER_OF_SETS leaves no data block, so creation
                // returns Guid.Empty with an error.
                Assert.Equal(Guid.Empty, connection.CreateOutputCondition(new OutputConditionCreationData { Name = "Empty", MeasuredCGATSData = cgats.Remove(cgats.IndexOf("NUMBER_OF_SETS")) }, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void AChart_OutputConditionFiles_AndAReport_AreExchanged()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid project = Project(test, "ISO Coated");
                IOpenColorConnection connection = Connect(test);
                string error;
                Guid printerType = Guid.NewGuid();

                // The chart file name is built from page count, device and mode: one page, i1Pro
                // and M1 give chart_1pages_i1Pro_M1.pdf.
                OpenColorChart chart = connection.DownloadChart(printerType.ToString(), new OutputConditionMeasurement { OpenColorDevice = "i1Pro", Mode = "M1" }, out error);
                Assert.Equal(1, chart.PageNmber);
                Assert.Equal("chart_1pages_i1Pro_M1.pdf", Path.GetFileName(Assert.Single(chart.Charts)));
                Assert.True(File.Exists(Assert.Single(chart.Templates)));
                // A printer type that is not a GUID gives null.
                Assert.Null(connection.DownloadChart("no printer type", new OutputConditionMeasurement(), out error));

                // A CGATS text holding only a data block is enough to create a condition.
                Guid id = connection.CreateOutputCondition(new OutputConditionCreationData { Name = "Proof", MeasuredCGATSData = "BEGIN_DATA\n1 95 0 0\nEND_DATA" }, out error);
                int progress;
                // Polls until progress reaches 100 or a call fails.
                while (connection.GetOutputConditionProgress(id, out progress, out error) && progress < 100)
                {
                }
                OpenColorOutputCondition oc = Assert.Single(connection.GetOutputConditions(out error));
                string folder = connection.DownloadOutputConditionFile(oc, out error);
                // The returned folder holds each of the four files the condition names.
                Assert.All(new[] { oc.Calibration, oc.FullGamut, oc.Gamut, oc.PrinterICC }, f => Assert.True(File.Exists(Path.Combine(folder, f))));

                Guid file = Guid.NewGuid();
                Assert.Equal(string.Empty, connection.SendReportToOpenColorService(project, file, "<Report/>"));
                Assert.Equal("<Report/>", File.ReadAllText(Path.Combine(test.AppData, "OpenColorServer", "localhost_8090", "reports", project.ToString(), file + ".xml")));
                // An unknown project returns a non-empty error text instead.
                Assert.NotEmpty(connection.SendReportToOpenColorService(Guid.NewGuid(), file, "<Report/>"));
            }
        }

        [Fact]
        public void AProfile_IsMadeForAnImage_PreviewThenHighRes_WithTheFilesOfItsSpotColour()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid project = Project(test, "ISO Coated", "Cyan");
                Image image = CxfImage();
                IOpenColorTaskFactory tasks = Connect(test).Tasks;

                MxnProfileResult preview = tasks.RunProfileTask(image, project, "FOGRA51", false, ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping());
                Assert.False(preview.IsError, preview.ErrorMessage);
                Assert.False(preview.HasCxFError);
                Assert.True(File.Exists(preview.ProfilePath));
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), preview.LastChangeDate);
                // Only Reflex Blue is a spot colour, so one spot result is expected. Its CxF, XML
                // and db3 files sit in the profile's folder.
                SpotColorDbCalculateData spot = Assert.Single(preview.SpotData);
                string folder = Path.GetDirectoryName(preview.ProfilePath);
                Assert.Contains("Reflex Blue", File.ReadAllText(Path.Combine(folder, spot.Source.CxfFile)));
                Assert.True(File.Exists(Path.Combine(folder, spot.SpotColorXmlFile)));
                bool calibrated;
                Assert.True(test.System.Db3Connector.IsSpotSetCalibrated(Path.Combine(folder, spot.SpotColorDb3File), "Reflex Blue", out calibrated));

                Progress progress = new Progress();
                // The same image in high resolution reports its progress texts through taskFace.
                MxnProfileResult highRes = tasks.RunProfileTask(image, project, "FOGRA51", false, ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping(),
                    new ProfileTaskParams { HighRes = true, taskFace = progress });
                Assert.True(File.Exists(highRes.ProfilePath));
                Assert.Equal(new[] { "Standard", "Calculating profile 50%" }, progress.Texts);
                // The colours read under image.ID come from the image's CxF, so Reflex Blue has
                // Lab 25, 20, -60. Masking with 0xFFFFFF drops the alpha byte, so only the RGB
                // part is compared.
                var blue = Connect(test).GetColorModelsFromProjectID(image.ID).Single(c => c.ColorName == "Reflex Blue");
                Assert.Equal(new double[] { 25, 20, -60 }, blue.Lab);
                Assert.Equal(0x003499, blue.ColorValue.ToArgb() & 0xFFFFFF);

                // With Abort set, the ref ShowProgress call returns aborted as true, and the run
                // ends with the cancelled message.
                progress.Abort = true;
                MxnProfileResult cancelled = tasks.RunProfileTask(image, project, "FOGRA51", false, ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping(),
                    new ProfileTaskParams { HighRes = true, taskFace = progress });
                Assert.Equal(Localized.Resources.Properties.Resources.MCP_ServiceMessage_ProfileCalculationCancelled, cancelled.ErrorMessage);

                // Orange is a spot colour with no CxF data, and the project holds only Cyan, so
                // the run fails with the all-colours message.
                MxnProfileResult missing = tasks.RunProfileTask(TestImage.New().Add("Orange", colorType.spot), project, "FOGRA51", false,
                    ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping());
                Assert.Equal(Localized.Resources.Properties.Resources.ErrMsg_McpCreate_AllColorsNotSupported, missing.ErrorMessage);
            }
        }

        [Fact]
        public void TheFollowUpTask_LeavesThePreviewTaskItsCxfData()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid project = Project(test, "ISO Coated", "Cyan");
                string error;
                // error is not checked here; the preview profile's success is.
                ICPMcpProfileTask preview = Connect(test).Tasks.CreatePreviewTask(CxfImage(), project, new ChannelMapping(), "FOGRA51", false, false, out error);
                Assert.True(preview.CreatePreviewProfile().Succeeded);
                ICPMcpProfileTask follow = preview.CreateNonPreviewTask("FOGRA51", true);
                Assert.True(follow.StartProfileCreation().Succeeded);
                string message = null, last;
                bool finished = false;
                // Polls until the follow-up task reports that it has finished. Each status call
                // must succeed.
                while (!finished)
                {
                    Assert.True(follow.GetProfileCreationStatus(ref message, ref finished, out last));
                }

                // The spot data stays with the preview task: its finish returns the single spot,
                // and the follow-up's finish returns none.
                Assert.Single(preview.FinishProfileCreation().SpotData);
                MxnProfileResult result = follow.FinishProfileCreation();
                Assert.True(File.Exists(result.ProfilePath));
                Assert.Empty(result.SpotData);
            }
        }

        /// <summary>
        /// A standard whose MXN names the project of the stand-in's server.
        /// </summary>
        private static StandardDetail OpenColorStandard(TestSystem test, Guid project)
        {
            // The pool is cast to StandardPool to reach CreateStandard. The new standard's first
            // detail gets an MXN naming the server, the project and the output profile, and the
            // standard is saved.
            StandardPool pool = (StandardPool)test.System.SystemPools.StdPool;
            Standard std = pool.CreateStandard();
            std.Name = "OpenColor";
            StandardDetail detail = std.GetDetails()[0];
            detail.MXN = "<MXN><DatabaseConnection>" + Server + "</DatabaseConnection><OpenColorProjectId>" + project
                + "</OpenColorProjectId><OutputProfile>FOGRA51</OutputProfile></MXN>";
            Assert.True(pool.UpdateStandardPool(std));
            return detail;
        }

        [Fact]
        public void AJobsImage_GetsItsProfile_AndTheJobsReportGoesToTheProject()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid project = Project(test, "ISO Coated", "Cyan");
                Image image = CxfImage(new ColorProcess { TypeOfStandardDefinition = StandardType.OpenColor, StandardDetailID = OpenColorStandard(test, project).ID });
                Job job = new Job { VerificationReport = "<Report/>" };
                job.Images.Add(image);

                test.System.JobOpenColorService.StartProfileCreatorsForImage(job, image, ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping());
                // The service stores an MxnProfileResult as the colour process's used profile.
                MxnProfileResult profile = Assert.IsType<MxnProfileResult>(image.ColorProcess.UsedProfile);
                Assert.True(File.Exists(profile.ProfilePath));
                // Channel 1 is Reflex Blue, and its colour definition now points at a CxF spot
                // database file.
                ColorDefinition spot = image.Channels[1].ColorDefinition;
                Assert.Equal(SpotDbType.CxF, spot.SpotColorDbType);
                Assert.True(File.Exists(spot.SpotColorDbPath));

                // The report is filed per image, at reports/<project>/<image ID>.xml.
                Assert.Equal(string.Empty, test.System.JobOpenColorService.SendReportToOpenColorService(job));
                Assert.True(File.Exists(Path.Combine(test.AppData, "OpenColorServer", "localhost_8090", "reports", project.ToString(), image.ID + ".xml")));
            }
        }

        [Fact]
        public void AnImagesStandard_HasChangedOnline_WhenItsProjectChangedAfterTheProfile()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid project = Project(test, "ISO Coated", "Cyan");
                ColorProcess process = new ColorProcess { TypeOfStandardDefinition = StandardType.OpenColor, StandardDetailID = OpenColorStandard(test, project).ID };
                Image image = TestImage.New(process).Add("Cyan", colorType.cmyk);
                Job job = new Job();
                // The profile is made through WFMultiOpenColorService, while the change check
                // below goes through JobOpenColorService.
                test.System.WFMultiOpenColorService.StartProfileCreatorsForImage(job, image, ChannelOrder.Method.BeepBeep_v15_x_and_higher, false, new ChannelMapping());
                string error;

                // Right after profiling, the project has no newer change.
                Assert.False(test.System.JobOpenColorService.IsThereLastChangeOfOpenColorStandard(image, out error));
                // Rewriting the project with a later LastChange makes the same check report a
                // change.
                WriteProject(test, project, "ISO Coated", "2024-06-01T08:00:00Z", "Cyan");
                Assert.True(test.System.JobOpenColorService.IsThereLastChangeOfOpenColorStandard(image, out error));
            }
        }
    }
}
