/*
 * Checks the remote-proofing service: how it decides that a job goes to a remote site, and what
 * CheckRemoteProofing does to the job, its stored state and the exported package. A job is sent
 * either through a site registered in the remote-site pool and named by ID, or through a site
 * given in full (network folder or FTP) on the image's process definition. Exported packages are
 * zip files named after the renamed job, and the helper unzips their Entity.xml for assertions.
 * The state passed by ref is what the caller sees afterwards, next to the job object and the
 * database row.
 */
using System;
using System.IO;
using System.Xml.Linq;
using QUARORIO.Caching;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.RemoteProofing;
using QUARORIO.Db;
using QUARORIO.Interfaces.QuarorioResult;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.Shared.Tools.ExportImportTool;
using QUARORIO.Types;
using Xunit;

namespace QUARORIO.Tests
{
    public class RemoteProofingTests
    {
        /// <summary>
        /// Builds a test image whose process definition has the given definition as its remote
        /// site; with no argument the image names no site.
        /// </summary>
        private static Image Image(ProcessDefinition site = null)
        {
            return TestImage.New(description: new SourceImageDescription { ProcessDefinition = new ProcessDefinition { RemoteSite = site } });
        }

        private static Job JobOf(Image image)
        {
            // Starts Ready, the state the service's outcome is checked against; a null image
            // leaves the job with no images, the case validation rejects.
            Job job = new Job { State = PrintStatus.Ready };
            if (image != null)
                job.Images.Add(image);
            return job;
        }

        private static XElement ReadPackage(string package)
        {
            // Extracts into a sibling folder named after the package, so reads of different
            // packages do not collide; the test fails if Entity.xml cannot be unzipped.
            string folder = package + ".read";
            using (CachedZipHelper zip = new CachedZipHelper())
                Assert.True(zip.UnzipSingleFile(package, "Entity.xml", folder, string.Empty));
            return XElement.Load(Path.Combine(folder, "Entity.xml")).Element("Job");
        }

        [Fact]
        public void IsRemoteJob_ByTheImagesSite_ByTheWorkflow_OrNot()
        {
            using (TestSystem test = new TestSystem())
            {
                Guid site = Guid.NewGuid();
                test.System.RemoteSitePool.UpdateRemoteSitePool(new QUARORIORemoteSite { ID = site, Name = "Hamburg" });
                IRemoteService remote = test.System.RemoteService;
                Job job = JobOf(null);

                // A site on the image that the pool knows and that has export set makes the job
                // remote without any workflow setting. The workflow flag alone does too, and
                // neither means local.
                Assert.True(remote.IsRemoteJob(job, Image(new ProcessDefinition { ExportJobForRemoteProofing = true, RemoteSiteID = site }), new Workflow()));
                Assert.True(remote.IsRemoteJob(job, Image(), new Workflow { ExportJobForRemoteProofing = true }));
                Assert.False(remote.IsRemoteJob(job, Image(), new Workflow()));
                // An image's site that the pool does not know overrides the workflow's.
                Assert.False(remote.IsRemoteJob(job, Image(new ProcessDefinition { ExportJobForRemoteProofing = true, RemoteSiteID = Guid.NewGuid() }), new Workflow { ExportJobForRemoteProofing = true }));
            }
        }

        [Fact]
        public void CheckRemoteProofing_SendsTheJobIntoTheSitesFolder_AndMarksItRemoteProofing()
        {
            using (TestSystem test = new TestSystem())
            {
                string share = Path.Combine(test.AppData, "share");
                Guid site = Guid.NewGuid();
                test.System.RemoteSitePool.UpdateRemoteSitePool(new QUARORIORemoteSite
                {
                    ID = site, Name = "Hamburg", NetworkLocation = share, ColorManagement = ColorManagementType.Embedded,
                    PasswordProtection = true, Password = "secret",
                });
                Job job = JobOf(Image());
                CPDatabase db = (CPDatabase)test.System.SystemDB;
                // The job object gets no name of its own; the exported name is built from the name
                // stored here.
                db.SetJob(job.ID, Guid.NewGuid(), PrintStatus.Ready, "Brochure");
                PrintStatus state = job.State;

                // The workflow names the registered site, whose network folder, embedded colour
                // management and password shape the export.
                IQuarorioResult result = test.System.RemoteService.CheckRemoteProofing(job, job.Images[0],
                    new Workflow { ExportJobForRemoteProofing = true, RemoteSiteId = site }, null, ref state);

                // The job is renamed with a RemoteWorkflow_ prefix and marked embedded after the
                // site's colour setting. It moves to RemoteProofing in the ref state and in the
                // database, and it drops out of the ready list.
                Assert.True(result.Succeeded, result.UserMessage);
                Assert.Equal("RemoteWorkflow_Brochure", job.Name);
                Assert.True(job.IsEmbedded);
                Assert.Equal(PrintStatus.RemoteProofing, state);
                IJob stored;
                Assert.True(db.ReadJob(job.ID, out stored));
                Assert.Equal(PrintStatus.RemoteProofing, stored.State);
                Assert.DoesNotContain(job.ID, db.GetAllReadyJobIds());
                // The package lands in the site's folder as the new job name plus .job; with
                // password protection on, it is not read-only and carries a Password element.
                XElement package = ReadPackage(Path.Combine(share, "RemoteWorkflow_Brochure.job"));
                Assert.Equal(job.ID, (Guid)package.Element("ID"));
                Assert.False((bool)package.Element("ReadOnly"));
                Assert.NotNull(package.Element("Password"));
            }
        }

        [Fact]
        public void CheckRemoteProofing_CustomFtpSite_NumbersUnstoredJobs_AndKeepsTheStateOfALocalPrintFirst()
        {
            using (TestSystem test = new TestSystem())
            {
                // Seeds the upload counter at 9999; the next two jobs without a stored name come
                // out as Job_0001 and Job_0002, so the numbering starts over past four digits.
                test.System.SystemDB.DBCommon.WriteDbInfo("UniqueID", "UploadID", "9999");
                // A site given in full on the image: an FTP URL with a user name, and printing
                // locally before export.
                ProcessDefinition ftp = new ProcessDefinition
                {
                    ExportJobForRemoteProofing = true, FtpServerUrl = "ftp://proofs.example.com/incoming", FtpUserName = "proofer", PrintOnLocalPrinterBeforeExporting = true,
                };
                // The FTP upload is found locally under the host with the default FTP port 21,
                // followed by the URL path.
                string server = Path.Combine(test.AppData, "FtpServer", "proofs.example.com_21", "incoming");

                for (int i = 1; i <= 2; i++)
                {
                    Job job = JobOf(Image(ftp));
                    PrintStatus state = job.State;
                    Assert.True(test.System.RemoteService.CheckRemoteProofing(job, job.Images[0], new Workflow(), null, ref state).Succeeded);
                    Assert.Equal("RemoteWorkflow_Job_000" + i, job.Name);
                    // Printing locally first keeps the returned state at Ready instead of
                    // RemoteProofing.
                    Assert.Equal(PrintStatus.Ready, state);
                    XElement package = ReadPackage(Path.Combine(server, job.Name + ".job"));
                    // FTP definitions export read-only packages with no Password element.
                    Assert.True((bool)package.Element("ReadOnly"));
                    Assert.Null(package.Element("Password"));
                }
            }
        }

        [Fact]
        public void CheckRemoteProofing_LeavesPassThroughJobs_AndJobsThatFailValidation()
        {
            using (TestSystem test = new TestSystem())
            {
                string share = Path.Combine(test.AppData, "share");
                ProcessDefinition custom = new ProcessDefinition { ExportJobForRemoteProofing = true, NetworkLocation = share };

                Job passThrough = JobOf(Image(custom));
                // A pass-through job is let through untouched: the call succeeds and the name gets
                // no prefix.
                passThrough.State = PrintStatus.PassThrough;
                passThrough.Name = "Flyer";
                PrintStatus state = passThrough.State;
                Assert.True(test.System.RemoteService.CheckRemoteProofing(passThrough, passThrough.Images[0], new Workflow(), null, ref state).Succeeded);
                Assert.Equal("Flyer", passThrough.Name);

                Job empty = JobOf(null);
                empty.Name = "Empty";
                state = empty.State;
                // The image passed is not in the job, which has none, so validation fails before
                // anything is exported. The name and state are untouched, and the share folder is
                // never created.
                IQuarorioResult result = test.System.RemoteService.CheckRemoteProofing(empty, Image(custom), new Workflow(), null, ref state);
                Assert.True(result.IsError);
                Assert.Equal(Resources.Validation_JobHasNoImages, result.UserMessage);
                Assert.Equal("Empty", empty.Name);
                Assert.Equal(PrintStatus.Ready, state);
                Assert.False(Directory.Exists(share));
            }
        }
    }
}
