/*
 * Runs CoZone file downloads and uploads end to end against a CoZoneCloudServer started on a free
 * local port, and checks how the communicator and two task dispatchers behave. Each transfer is
 * wrapped in a TransferTask on its own TasksDispatcher and runs in the background. The test
 * subclasses turn the base class's finish, fail and connection-failure hooks into strings in a
 * blocking queue, which the test thread takes with a 30-second limit. Downloads read and update
 * DTOCoZoneFile records held in the test system's database. The dispatcher test counts runs
 * through static counters on its task subclasses, so its expected totals assume those counters
 * start at zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CoZoneServer;
using CPTools.Pools.Interfaces;
using CPTools.Pools.Updates;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.System;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Publisher.Communicator;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Db;
using Xunit;
using CloudDispatcher = QUARORIO.Cloud.Publisher.Dispatcher;

namespace QUARORIO.Tests
{
    public class CoZoneTransportTests
    {
        /// <summary>
        /// Two records get the same server content, and then the bad one's server file is
        /// overwritten. The good download must land in the hotfolder under its file ID and end
        /// Completed. The bad one must report failure, end Failed and leave no hotfolder folder
        /// behind.
        /// </summary>
        [Fact]
        public void Download_FetchesChunksIntoTheHotfolder_AndACorruptFileFails()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = new CoZoneCloudServer(Path.Combine(test.AppData, "server"), 1000, "user", "password"))
            {
                string address = FreeAddress();
                server.Start(address);
                IDbCoZone db = (IDbCoZone)test.System.SystemDB;
                byte[] content = Content(2500);
                DTOCoZoneFile good = Record(db, Guid.NewGuid(), "content.standard", content.Length);
                DTOCoZoneFile bad = Record(db, Guid.NewGuid(), "content.spot", content.Length);
                server.Store(good.ID, content);
                server.Store(bad.ID, content);
                // The new bytes come from another seed but have the same length, so only the
                // content differs from what was stored.
                File.WriteAllBytes(server.PathOf(bad.ID), Content(2500, 7));

                // Transfer returns as soon as the task is registered, and both downloads then run
                // concurrently on their own dispatchers; results are read only through
                // Outcome.Take.
                TestDownload goodDownload = Transfer(new TestDownload(db, Session(address)), good.ID);
                TestDownload badDownload = Transfer(new TestDownload(db, Session(address)), bad.ID);

                Assert.Equal("finished", goodDownload.Outcome.Take());
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(test.AppData, CoZoneConstants.CoZoneHotfolderPath, good.ID.ToString(), "content.standard")));
                // These asserts read the same DTO instances that Record passed to the database, so
                // they pass only if the download updates those objects' State.
                Assert.Equal(TransferState.Completed, good.State);
                Assert.Equal("failed", badDownload.Outcome.Take());
                Assert.Equal(TransferState.Failed, bad.State);
                Assert.False(Directory.Exists(Path.Combine(test.AppData, CoZoneConstants.CoZoneHotfolderPath, bad.ID.ToString())));
            }
        }

        /// <summary>
        /// Writes 2500 bytes to the upload folder and expects them to reach the server in three
        /// CreateTransferData calls. The server's copy must then equal the local bytes.
        /// </summary>
        [Fact]
        public void Upload_SendsTheExportFileInChunks_AndTheServerHoldsIt()
        {
            using (TestSystem test = new TestSystem())
            using (CoZoneCloudServer server = new CoZoneCloudServer(Path.Combine(test.AppData, "server"), 1000, "user", "password"))
            {
                string address = FreeAddress();
                server.Start(address);
                Guid containerId = Guid.NewGuid();
                byte[] content = Content(2500);
                // The local file is created under the name '<id>.standard', whereas FileName is
                // looked up from the bare ID.
                File.WriteAllBytes(UploadFolderManager.CreateLocalFilePath(containerId + ".standard"), content);
                DTOCoZoneFile file = new DTOCoZoneFile() { ID = containerId, CoZoneTicketId = containerId, TotalSize = content.Length };
                file.FileName = UploadFolderManager.GetLocalFilePath(containerId.ToString());

                TestUpload upload = new TestUpload(Session(address));
                upload.Init(file, 1);
                Transfer(upload, file.ID);

                Assert.Equal("finished", upload.Outcome.Take());
                Assert.Equal(3, upload.Chunks);
                Assert.True(server.Holds(containerId));
                Assert.Equal(content, File.ReadAllBytes(server.PathOf(containerId)));
            }
        }

        /// <summary>
        /// FreeAddress gives a well-formed URL whose port was just released, with no server started
        /// on it, which must give ConnectionFailed. A string that is not a URI must give
        /// UriAddressWrong instead.
        /// </summary>
        [Fact]
        public void Communicator_ReportsAServerThatIsNotRunningAsConnectionFailed()
        {
            using (new TestSystem())
            {
                Assert.Equal(CzResult.ConnectionFailed, Session(FreeAddress()).ExchangeData(new CpGetImageChunkDataObject()).Result);
                Assert.Equal(CzResult.UriAddressWrong, Session("no address").ExchangeData(new CpGetImageChunkDataObject()).Result);
            }
        }

        [Fact]
        public void Dispatchers_RunTasksOneAtATimeAndOnTheirTimer_CloudDropsDuplicates()
        {
            using (new TestSystem())
            {
                TasksDispatcher cz = new TasksDispatcher();
                cz.Enable();
                CzTimerTask czTimer = new CzTimerTask();
                cz.RegisterTask(czTimer);
                // CzTimerTask is built with interval 0 and must run within 10 seconds of
                // registration.
                Assert.True(czTimer.Ran.WaitOne(10000));
                // A collector added once the head has run, and a task added after a Reset while the
                // head runs, are both processed.
                cz.AddTask(new CzCollector(() => cz.AddTask(new CzCollector(null))));
                // Each CzCollector holds a one-element UpdateItem array, so each run adds 1. The
                // first collector plus the one its action queues give 2.
                Assert.True(TestSystem.Wait(() => CzCollector.Items == 2));
                // The Reset runs inside the head task's after-run action, before the dispatcher
                // dequeues it. Reaching 4 shows that the task added right after the Reset is still
                // processed.
                cz.AddTask(new CzCollector(() => { cz.Reset(); cz.AddTask(new CzCollector(null)); }));
                Assert.True(TestSystem.Wait(() => CzCollector.Items == 4));
                cz.Stop();

                using (CloudDispatcher.TasksDispatcher cloud = new CloudDispatcher.TasksDispatcher(true))
                {
                    ITasksDispatcher dispatcher = cloud;
                    dispatcher.Enable();
                    GateTask gate = new GateTask();
                    CloudTimerTask timer = new CloudTimerTask();
                    dispatcher.RegisterTask(timer);
                    dispatcher.AddTask(gate);
                    // GateTask keeps the processing thread busy until Open is set, so both
                    // CountTasks below are queued while another task is running.
                    Assert.True(gate.Started.WaitOne(10000));
                    dispatcher.AddTask(new CountTask(null));
                    dispatcher.AddTask(new CountTask(null));
                    gate.Open.Set();
                    Assert.True(TestSystem.Wait(() => !dispatcher.IsProcessing));
                    // Only one of the two CountTasks queued behind the gate ran, so the second was
                    // dropped as a duplicate of the one already queued.
                    Assert.Equal(1, CountTask.Runs);
                    // CloudTimerTask has a 60-second interval but calls ExecuteOnStart, so it must
                    // run without waiting a full interval.
                    Assert.True(timer.Ran.WaitOne(10000));

                    dispatcher.AddTask(new CountTask(() => dispatcher.AddTask(new CountTask(null))));
                    // Runs goes from 1 to 3: a task added from the head's after-run action is
                    // processed, not dropped.
                    Assert.True(TestSystem.Wait(() => CountTask.Runs == 3));
                    dispatcher.AddTask(new CountTask(() => { dispatcher.Reset(); dispatcher.AddTask(new CountTask(null)); }));
                    // A Reset between the head's run and its dequeue must not lose the task added
                    // right after it, taking Runs from 3 to 5.
                    Assert.True(TestSystem.Wait(() => CountTask.Runs == 5));
                }
            }
        }

        /// <summary>
        /// Wraps the transfer in a TransferTask with its own TransferQueue and a WaitingInterval of
        /// 10, and registers it on a new, enabled dispatcher. It returns the same transfer at once,
        /// so callers keep the typed object to read its outcome.
        /// </summary>
        private static T Transfer<T>(T transfer, Guid fileId) where T : ITransfer
        {
            TasksDispatcher dispatcher = new TasksDispatcher();
            dispatcher.Enable();
            dispatcher.RegisterTask(new TransferTask(transfer, new TransferQueue(), fileId) { WaitingInterval = 10 });
            return transfer;
        }

        /// <summary>
        /// Each call builds a new session over a real CzCommunicator, with the server name set to
        /// the given address and the connection enabled.
        /// </summary>
        private static ICommunicationSession Session(string address)
        {
            CoZoneSettings settings = new CoZoneSettings() { CoZoneServerName = address, CoZoneConnectionEnabled = true };
            return new VirtualSession(new CzCommunicator(new CzChannelFactory()), settings);
        }

        /// <summary>
        /// Saves a NotRunning file record with a fresh ticket ID and returns the same object, which
        /// the tests later read State from.
        /// </summary>
        private static DTOCoZoneFile Record(IDbCoZone db, Guid id, string name, long size)
        {
            DTOCoZoneFile file = new DTOCoZoneFile() { ID = id, FileName = name, CoZoneTicketId = Guid.NewGuid(), TotalSize = size, State = TransferState.NotRunning };
            db.AddOrUpdateCoZoneFile(file);
            return file;
        }

        /// <summary>
        /// The buffer is filled from Random seeded with seed, so equal size and seed give equal
        /// bytes. Another seed gives different bytes of the same length, which is what the
        /// corrupt-file cases use.
        /// </summary>
        internal static byte[] Content(int size, int seed = 1)
        {
            byte[] content = new byte[size];
            new Random(seed).NextBytes(content);
            return content;
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released before
        /// the URL is built. Nothing holds the port afterwards, so another process could take it
        /// before the server starts.
        /// </summary>
        internal static string FreeAddress()
        {
            TcpListener listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://localhost:" + port + "/CoZone";
        }

        /// <summary>
        /// Turns each terminal hook of the download into a string in Outcome for the test thread to
        /// take. The remaining overrides do nothing or return true, so they add no other behaviour.
        /// </summary>
        private class TestDownload : Download
        {
            public readonly Outcomes Outcome = new Outcomes();

            public TestDownload(IDbCoZone db, ICommunicationSession session) : base(db, session, 0) { }

            /// <summary>
            /// Takes the checksum from the chunk result when it is a CzContainerFileChunk, and
            /// returns an empty string for any other result type.
            /// </summary>
            protected override string GetCheckSum(CzResultData result, DTOCoZoneFile coZoneFile)
            {
                return result is CzContainerFileChunk ? ((CzContainerFileChunk)result).FileChecksum : string.Empty;
            }

            protected override void TicketFilesTransferFinished(Guid coZoneTicketId, List<DTOCoZoneFile> files) { Outcome.Add("finished"); }
            protected override void TicketFilesTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> files) { Outcome.Add("failed"); }
            protected override void TicketConnectionFailed(Guid coZoneTicketId) { Outcome.Add("connection failed"); }
            protected override bool FileTransferFinished() { return true; }
            protected override void RetryTransfer() { }
            protected override void FileTransferProcess(int process) { }
        }

        private class TestUpload : StatelessUpload
        {
            public readonly Outcomes Outcome = new Outcomes();
            public int Chunks;

            public TestUpload(ICommunicationSession session) : base(session, 0, 1000) { }

            /// <summary>
            /// Counts each chunk and wraps its bytes in a CpContainerFileChunk addressed to FileId.
            /// The chunk number comes from the base class's count for totalTransfer.
            /// </summary>
            protected override CpFileChunk CreateTransferData(byte[] data, long totalTransfer)
            {
                Chunks++;
                return new CpContainerFileChunk() { Id = FileId, ChunkNumber = GetChunksCount(totalTransfer), Data = data };
            }

            protected override void TicketFilesTransferFinished(Guid coZoneTicketId, List<DTOCoZoneFile> files) { Outcome.Add("finished"); }
            protected override void TicketFilesTransferFailed(Guid coZoneTicketId, List<DTOCoZoneFile> files) { Outcome.Add("failed"); }
            protected override void TicketConnectionFailed(Guid coZoneTicketId) { Outcome.Add("connection failed"); }
            protected override bool FileTransferFinished() { return true; }
            protected override void RetryTransfer() { }
            protected override void FileTransferProcess(int process) { }
        }

        /// <summary>
        /// Take waits at most 30 seconds and returns "none" on timeout, so a hook that never fires
        /// fails the equality assert instead of blocking forever. It hides the base method, so it
        /// applies only through an Outcomes-typed reference.
        /// </summary>
        private class Outcomes : System.Collections.Concurrent.BlockingCollection<string>
        {
            public new string Take()
            {
                string outcome;
                return TryTake(out outcome, 30000) ? outcome : "none";
            }
        }

        private class CzTimerTask : TimerTask
        {
            public readonly ManualResetEvent Ran = new ManualResetEvent(false);

            public CzTimerTask() : base(0) { }

            protected override TaskResult ProcessInternal()
            {
                Ran.Set();
                return TaskResult.Succeeded;
            }
        }

        private class CloudTimerTask : CloudDispatcher.TimerTask
        {
            public readonly ManualResetEvent Ran = new ManualResetEvent(false);

            public CloudTimerTask() : base(60000) { ExecuteOnStart(); }

            protected override CloudDispatcher.TaskResult ProcessInternal()
            {
                Ran.Set();
                return CloudDispatcher.TaskResult.Succeeded;
            }
        }

        /// <summary>
        /// Sets Started when it begins, then holds the dispatcher's processing for up to 10 seconds
        /// until the test sets Open.
        /// </summary>
        private class GateTask : CloudDispatcher.Task
        {
            public readonly ManualResetEvent Started = new ManualResetEvent(false);
            public readonly ManualResetEvent Open = new ManualResetEvent(false);

            protected override CloudDispatcher.TaskResult ProcessInternal()
            {
                Started.Set();
                Open.WaitOne(10000);
                return CloudDispatcher.TaskResult.Succeeded;
            }
        }

        /// <summary>
        /// Counts its runs; then, once, does what a caller does between the run and the dequeue.
        /// </summary>
        private class CountTask : CloudDispatcher.Task
        {
            /// <summary>
            /// Static, so it is shared by every CountTask instance and accumulates across the test.
            /// </summary>
            public static int Runs;
            private Action _afterRun;

            public CountTask(Action afterRun) { _afterRun = afterRun; }

            protected override CloudDispatcher.TaskResult ProcessInternal()
            {
                Runs++;
                return CloudDispatcher.TaskResult.Succeeded;
            }

            /// <summary>
            /// The action is cleared before it is invoked, so it runs at most once, after
            /// base.Process has completed the run. Any task it adds goes through the dispatcher's
            /// real AddTask and Reset.
            /// </summary>
            public override void Process()
            {
                base.Process();
                Action afterRun = _afterRun;
                _afterRun = null;
                afterRun?.Invoke();
            }
        }

        /// <summary>
        /// Mirrors CountTask for the CoZone dispatcher. Each run adds the length of its one-item
        /// array to the static Items, and its one-time action runs after base.Process.
        /// </summary>
        private class CzCollector : CollectorTask
        {
            public static int Items;
            private Action _afterRun;

            public CzCollector(Action afterRun) : base(new UpdateItem[1]) { _afterRun = afterRun; }

            protected override TaskResult ProcessInternal()
            {
                Items += UpdateItems.Length;
                return TaskResult.Succeeded;
            }

            public override void Process()
            {
                base.Process();
                Action afterRun = _afterRun;
                _afterRun = null;
                afterRun?.Invoke();
            }
        }
    }
}
