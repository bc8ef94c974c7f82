/*
 * Exercises the test system's container server client against a CoZoneCloudServer. It covers
 * turning the server's offers into stored container tickets, downloading container content, and
 * registering a downloaded media package as an update entry. It also covers checking upload
 * credentials and uploading an exported media. Server starts the server on a free local address
 * and writes that address into the system database, so every client call in a test goes to it.
 * Results are seen through client events, which Events gathers into one blocking queue and Next
 * picks out by type, and through ticket states or server status updates polled with
 * TestSystem.Wait.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using BasicTools.Logging;
using CoZoneServer;
using CPTools.Pools.ContainerServer.System;
using CPTools.Pools.Updates;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.EntityUpdateSystem;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using Xunit;

namespace QUARORIO.Tests
{
    public class ContainerServerTests
    {
        /// <summary>
        /// The calibration set references a media container the server does not offer yet, which
        /// must raise the missing-reference error. Once the media is offered too, a new listing
        /// stores both tickets. Each carries its references, the server's content checksum, the
        /// Created state and the download ID passed in.
        /// </summary>
        [Fact]
        public void ContainersDownload_StoresTheTicketsTheServerOffers_OnlyWhenTheirReferencesResolve()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = Server(test))
            {
                BlockingCollection<EventArgs> events = Events(test.System.ContainerServerSystem);
                Guid media = Guid.NewGuid();
                Guid cali = Guid.NewGuid();
                server.Offer(Container(cali, "CalibrationSet", "gloss.caliSet", media), CoZoneTransportTests.Content(10));
                test.System.ContainerServerSystem.StartContainersDownload(Guid.NewGuid(), test.System.FileLoadServiceEnv);
                // Next discards any earlier events of other types until one of this type arrives.
                Assert.Equal(Resources.FileLoadServiceCoZone_DownloadMissingReference, Next<UploadErrorOccuredEventArgs>(events).Message);

                server.Offer(Container(media, "Media", "gloss.media"), CoZoneTransportTests.Content(20));
                Guid downloadId = Guid.NewGuid();
                List<DTOCoZoneContainerTicket> tickets = Tickets(test, downloadId, 2);

                DTOCoZoneContainerTicket caliTicket = tickets.Single(t => t.ID == cali);
                Assert.Equal(new[] { media }, caliTicket.ReferencedContainers);
                Assert.Equal(server.Container(cali).Content.CheckSum, caliTicket.ContentChecksum);
                Assert.All(tickets, t => Assert.Equal(JobTicketState.Created, t.State));
                Assert.All(tickets, t => Assert.Equal(downloadId, t.DownloadId));
            }
        }

        /// <summary>
        /// The bad container's server file is replaced by same-length bytes from another seed after
        /// it was offered, so only its content is wrong.
        /// </summary>
        [Fact]
        public void ContainerDownload_FetchesTheContentInChunksIntoTheHotfolder_AndACorruptOneEndsInError()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = Server(test))
            {
                Guid good = Guid.NewGuid();
                Guid bad = Guid.NewGuid();
                byte[] content = CoZoneTransportTests.Content(2500);
                server.Offer(Container(good, "Media", "good.media"), content);
                server.Offer(Container(bad, "Media", "bad.media"), content);
                File.WriteAllBytes(server.PathOf(bad), CoZoneTransportTests.Content(2500, 7));
                List<DTOCoZoneContainerTicket> tickets = Tickets(test, Guid.NewGuid(), 2);

                tickets.ForEach(test.System.ContainerServerSystem.StartContainerDownload);
                DTOCoZoneContainerTicket goodTicket = tickets.Single(t => t.ID == good);
                DTOCoZoneContainerTicket badTicket = tickets.Single(t => t.ID == bad);
                // Both downloads run concurrently, and the wait ends only once the good ticket is
                // Downloaded and the bad one is in Error.
                Assert.True(TestSystem.Wait(() => goodTicket.State == JobTicketState.Downloaded && badTicket.State == JobTicketState.Error));

                Assert.Equal(content, File.ReadAllBytes(Path.Combine(test.AppData, CoZoneConstants.CoZoneHotfolderPath, good.ToString(), "good.media")));
                Assert.Equal(Resources.DTOCoZoneContainerTicket_FileDonwloadFailedErrorMessage, badTicket.Message);
                DTOCoZoneFile file;
                // No file record for the failed container remains in the database.
                Assert.False(((IDbCoZone)test.System.SystemDB).GetCoZoneFile(bad, out file));
                // Four updates means two per container: Downloading, followed by Downloaded or
                // Error.
                Assert.True(TestSystem.Wait(() => server.StatusUpdates.Count == 4));
                Assert.Equal(new[] { ContainerStatusEnum.Downloading, ContainerStatusEnum.Downloaded }, States(server, good));
                Assert.Equal(new[] { ContainerStatusEnum.Downloading, ContainerStatusEnum.Error }, States(server, bad));
            }
        }

        /// <summary>
        /// Only the media container has real export content and is downloaded. Registering it must
        /// produce an update entry for the same entity ID. Registering the never-downloaded one
        /// must fail with the download-failed message.
        /// </summary>
        [Fact]
        public void ContainerRegistration_MakesTheDownloadedPackageAnUpdateEntry_AndInstallationIsReported()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = Server(test))
            {
                ICzContainerServerSystem system = test.System.ContainerServerSystem;
                PaperTypeClass media = Media(test);
                // The offered content is the bytes of a real media export, so the import during
                // registration has a valid package to read.
                server.Offer(Container(media.ID, "Media", "gloss.media"), File.ReadAllBytes(Export(test, media, Path.Combine(test.AppData, "gloss.media"))));
                Guid missing = Guid.NewGuid();
                server.Offer(Container(missing, "Media", "missing.media"), CoZoneTransportTests.Content(10));
                List<DTOCoZoneContainerTicket> tickets = Tickets(test, Guid.NewGuid(), 2);
                DTOCoZoneContainerTicket ticket = tickets.Single(t => t.ID == media.ID);
                DTOCoZoneContainerTicket notDownloaded = tickets.Single(t => t.ID == missing);
                system.StartContainerDownload(ticket);
                Assert.True(TestSystem.Wait(() => ticket.State == JobTicketState.Downloaded));

                system.StartContainerRegistration(ticket, test.System.FileLoadServiceEnv);
                system.StartContainerRegistration(notDownloaded, test.System.FileLoadServiceEnv);
                Assert.True(TestSystem.Wait(() => ticket.State == JobTicketState.Imported && notDownloaded.State == JobTicketState.Failed));
                Assert.Equal(media.ID, test.System.EntityUpdateItemPool.GetEntityUpdateItem(ticket.SelectUpdateDialogItem).EntityId);
                Assert.Equal(Resources.FileLoadServiceCoZone_DownloadFailed, notDownloaded.Message);

                // Finishing installation moves the ticket to Installing. The server must then hold
                // the media's four statuses in this order, and only Error for the other container.
                system.FinishContainerInstallation(ticket);
                Assert.True(TestSystem.Wait(() => ticket.State == JobTicketState.Installing));
                Assert.Equal(new[] { ContainerStatusEnum.Downloading, ContainerStatusEnum.Downloaded, ContainerStatusEnum.Imported, ContainerStatusEnum.Finished }, States(server, media.ID));
                Assert.Equal(new[] { ContainerStatusEnum.Error }, States(server, missing));
            }
        }

        [Fact]
        public void UploadCredentials_TheRightUserGivesItsOwner_AWrongPasswordAndAnUnreachableServerAreReported()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = Server(test))
            {
                // A listener that throws while nobody listens for errors is logged.
                int owners = 0;
                // Only the first call throws, so later confirmations just increment the counter
                // and this listener stays subscribed without effect.
                test.System.ContainerServerSystem.UploadOwnerIdConfirmed += (s, e) => { if (Interlocked.Increment(ref owners) == 1) throw new InvalidOperationException("owner listener failed"); };
                test.System.ContainerServerSystem.CheckUploadCredentials("lab", "secret");
                Assert.True(TestSystem.Wait(() => owners == 1));
                Assert.True(TestSystem.Wait(() => File.ReadAllText(Log.FilePath).Contains("owner listener failed")));

                // Subscribed after the first check, so only the events of the calls below enter
                // the queue.
                BlockingCollection<EventArgs> events = Events(test.System.ContainerServerSystem);
                test.System.ContainerServerSystem.CheckUploadCredentials("lab", "secret");
                UploadOwnerIdConfirmedEventArgs owner = Next<UploadOwnerIdConfirmedEventArgs>(events);
                Assert.Equal(server.OwnerId, owner.OwnerId);
                Assert.Equal("lab", owner.AccountName);

                test.System.ContainerServerSystem.CheckUploadCredentials("lab", "wrong");
                UploadCredentialValidationEventArgs wrong = Next<UploadCredentialValidationEventArgs>(events);
                // A wrong password still reports the user name as valid and only the password as
                // invalid.
                Assert.True(wrong.IsUsernameValid);
                Assert.False(wrong.IsPassValid);

                // Disposing the server leaves nothing listening at the address, which must be
                // reported as a connection failure.
                server.Dispose();
                test.System.ContainerServerSystem.CheckUploadCredentials("lab", "secret");
                Assert.Equal(Resources.ContainerServerUploadCase_ConnectionFailed, Next<UploadErrorOccuredEventArgs>(events).Message);
            }
        }

        /// <summary>
        /// Exports a media into the upload folder and selects it with the file's checksum. After
        /// marking and validation, the server must hold the same bytes with type Media and the
        /// server's owner. A second upload of the unchanged content must be refused.
        /// </summary>
        [Fact]
        public void ContainersUpload_SendsTheExportedFile_TheServerHoldsIt_AndTheSameContentIsNotSentAgain()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = Server(test))
            {
                ICzContainerServerSystem system = test.System.ContainerServerSystem;
                BlockingCollection<EventArgs> events = Events(system);
                PaperTypeClass media = Media(test);
                string exported = Export(test, media, UploadFolderManager.CreateLocalFilePath(media.ID + ".media"));
                List<DTOCoZoneContainer> selection = new List<DTOCoZoneContainer>
                {
                    new DTOCoZoneContainer { ContainerId = media.ID, Name = "Gloss", Version = "1", Checksum = Checksum.GetCheckSumForFile(exported) }
                };

                system.StartContainersUpload(selection, "lab", "secret");
                // The list the client marks for upload is passed back to continue, with no graph
                // items and the server's owner ID and account.
                List<DTOCoZoneContainer> marked = Next<UploadMarkForUploadConfirmedEventArgs>(events).MarkedForUpload;
                system.SendUploadValidationPassed(marked, new List<GraphItem>(), server.OwnerId, "lab", "secret");
                Assert.Equal(media.ID, Next<UploadFinishedEventArgs>(events).Container.ContainerId);

                Assert.Equal(File.ReadAllBytes(exported), File.ReadAllBytes(server.PathOf(media.ID)));
                CzContainerTicket held = server.Container(media.ID);
                Assert.Equal("Media", held.ContainerType);
                Assert.Equal(new[] { server.OwnerId }, held.Owner);
                // The selection still carries the checksum of the unchanged export, which now
                // equals the server's copy.
                system.StartContainersUpload(selection, "lab", "secret");
                Assert.Equal(Resources.CzUploadContainerController_ContentSameAsOnServer, Next<UploadErrorOccuredEventArgs>(events).Message);
            }
        }

        /// <summary>
        /// The stand-in server with the upload account lab/secret, and the system's CoZone
        /// settings pointed at it.
        /// </summary>
        private static CoZoneCloudServer Server(TestSystem test)
        {
            CoZoneCloudServer server = new CoZoneCloudServer(Path.Combine(test.AppData, "server"), 1000, "lab", "secret");
            string address = CoZoneTransportTests.FreeAddress();
            server.Start(address);
            test.System.SystemDB.DBCommon.WriteDbInfo(CPDatabase.CoZoneSection, "CoZoneContainerServerName", address);
            return server;
        }

        /// <summary>
        /// Builds an offer whose ticket ID, content image ID and file name follow the arguments. It
        /// has version 1, account "lab", no owners and the given references.
        /// </summary>
        private static CzContainerTicket Container(Guid id, string type, string fileName, params Guid[] references)
        {
            return new CzContainerTicket
            {
                JobticketId = id, Name = fileName, ContainerType = type, Version = 1, AccountName = "lab",
                Owner = new Collection<Guid>(), ReferencedContainers = new Collection<Guid>(references),
                Content = new CzFile { ImageId = id, FileName = fileName }
            };
        }

        /// <summary>
        /// Asks the server for its containers and waits for the tickets stored.
        /// </summary>
        private static List<DTOCoZoneContainerTicket> Tickets(TestSystem test, Guid downloadId, int count)
        {
            test.System.ContainerServerSystem.StartContainersDownload(downloadId, test.System.FileLoadServiceEnv);
            List<DTOCoZoneTicket> tickets = null;
            // GetCoZoneContainerTickets refills tickets on each poll. The wait ends once it
            // returns true with exactly count tickets, and the list is then cast to container
            // tickets.
            Assert.True(TestSystem.Wait(() => ((IDbCoZone)test.System.SystemDB).GetCoZoneContainerTickets(out tickets) && tickets.Count == count));
            return tickets.Cast<DTOCoZoneContainerTicket>().ToList();
        }

        /// <summary>
        /// Status updates for one container, in the order the server recorded them.
        /// </summary>
        private static ContainerStatusEnum[] States(CoZoneCloudServer server, Guid id)
        {
            return server.StatusUpdates.Where(s => s.ID == id).Select(s => s.ContainerStatus).ToArray();
        }

        /// <summary>
        /// Builds a media in memory with a new ID and the pool's A4 size; First throws if no size
        /// is named A4.
        /// </summary>
        private static PaperTypeClass Media(TestSystem test)
        {
            PaperSizeSettings a4 = test.System.SystemPools.PaperPool.GetAllPaperSizeSettings().First(s => s.Name == "A4");
            PaperTypeClass media = new PaperTypeClass { ID = Guid.NewGuid(), OrgPaperName = "Gloss", InstallationVersion = "1" };
            media.Sizes.Add(a4.ID, a4);
            return media;
        }

        /// <summary>
        /// Exports the media to path and returns the same path, so callers can read or checksum the
        /// file.
        /// </summary>
        private static string Export(TestSystem test, PaperTypeClass media, string path)
        {
            IExportImportMedia task = test.System.ExportImportEngine.CreateExportImportMedia();
            task.Media = media;
            task.FileName = new FileInfo(path);
            task.Export();
            return path;
        }

        /// <summary>
        /// Every event of the container server client, as it comes.
        /// </summary>
        private static BlockingCollection<EventArgs> Events(ICzContainerServerSystem system)
        {
            BlockingCollection<EventArgs> events = new BlockingCollection<EventArgs>();
            system.DownloadErrorOccured += (s, e) => events.Add(e);
            system.UploadErrorOccured += (s, e) => events.Add(e);
            system.UploadOwnerIdConfirmed += (s, e) => events.Add(e);
            system.UploadCredentialWrong += (s, e) => events.Add(e);
            system.UploadMarkForUploadConfirmed += (s, e) => events.Add(e);
            system.UploadFinished += (s, e) => events.Add(e);
            system.UploadFailed += (s, e) => events.Add(e);
            return events;
        }

        /// <summary>
        /// Events of other types are discarded. The 30-second limit restarts with each event taken,
        /// and a TimeoutException naming the wanted type is thrown once no event arrives in time.
        /// </summary>
        private static T Next<T>(BlockingCollection<EventArgs> events) where T : EventArgs
        {
            EventArgs next;
            while (events.TryTake(out next, 30000))
            {
                if (next is T)
                    return (T)next;
            }
            throw new TimeoutException(typeof(T).Name);
        }
    }
}
