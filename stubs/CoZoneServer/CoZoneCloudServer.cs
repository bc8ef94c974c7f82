// Stand-in for the CoZone cloud container server, an outside server the program reaches over WCF
// (the ICzCloud contract, BasicHttpBinding). It serves ICzCloud on the address it is started with
// (a setting: the tests give it a localhost address), for the one upload account (user name and
// password) it is started with. It keeps the containers it holds in memory and their content files
// in a folder: it offers them as tickets, serves their files from any byte offset with their
// checksums, takes the containers and the content chunks (in order) an upload sends, keeping a file
// when its checksum matches, and keeps the status updates it is sent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using QUARORIO.Cz.Network.Bind;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Interfaces;
using QUARORIO.Cz.Network.Utility;

namespace CoZoneServer
{
    /// <summary>
    /// A CoZone container server on this machine: containers by id, their files by id in its
    /// folder, each with the checksum taken when it was stored.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CoZoneCloudServer : ICzCloud, IDisposable
    {
        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly int _chunkSize;
        private readonly Dictionary<Guid, string> _checksums = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, int> _nextChunks = new Dictionary<Guid, int>();
        private readonly Dictionary<Guid, CzContainerTicket> _containers = new Dictionary<Guid, CzContainerTicket>();
        private readonly List<CpContainerStatus> _statusUpdates = new List<CpContainerStatus>();
        private readonly string _userName;
        private readonly string _password;
        private ServiceHost _host;

        public CoZoneCloudServer(string folder, int chunkSize, string userName, string password)
        {
            _folder = folder;
            _chunkSize = chunkSize;
            _userName = userName;
            _password = password;
            OwnerId = Guid.NewGuid();
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The owner the upload account stands for.
        /// </summary>
        public Guid OwnerId { get; private set; }

        public void Start(string address)
        {
            _host = new ServiceHost(this, new Uri(address));
            _host.AddServiceEndpoint(typeof(ICzCloud), BindingFactory.CreateBinding(), string.Empty);
            _host.Open();
        }

        public void Dispose()
        {
            if (_host != null)
            {
                _host.Close();
                _host = null;
            }
        }

        public string PathOf(Guid fileId)
        {
            return Path.Combine(_folder, fileId.ToString());
        }

        public bool Holds(Guid fileId)
        {
            lock (_lock)
            {
                return _checksums.ContainsKey(fileId);
            }
        }

        /// <summary>
        /// Stores a file the server is given to offer for download.
        /// </summary>
        public void Store(Guid fileId, byte[] content)
        {
            lock (_lock)
            {
                File.WriteAllBytes(PathOf(fileId), content);
                _checksums[fileId] = Checksum.GetCheckSumForFile(PathOf(fileId));
            }
        }

        /// <summary>
        /// Offers a container with its content; the server notes the content's checksum and size.
        /// </summary>
        public void Offer(CzContainerTicket container, byte[] content)
        {
            lock (_lock)
            {
                Store(container.JobticketId, content);
                container.Content.CheckSum = _checksums[container.JobticketId];
                container.Content.TotalSize = content.Length;
                _containers[container.JobticketId] = container;
            }
        }

        public CzContainerTicket Container(Guid id)
        {
            lock (_lock)
            {
                CzContainerTicket container;
                _containers.TryGetValue(id, out container);
                return container;
            }
        }

        /// <summary>
        /// The status updates received, oldest first.
        /// </summary>
        public List<CpContainerStatus> StatusUpdates
        {
            get
            {
                lock (_lock)
                {
                    return new List<CpContainerStatus>(_statusUpdates);
                }
            }
        }

        public CzResultData ExchangeData(CpDataObject cpData)
        {
            lock (_lock)
            {
                if (cpData is CpContainerFileChunk)
                {
                    return Receive((CpContainerFileChunk)cpData);
                }
                if (cpData is CpGetImageChunkDataObject)
                {
                    return Send((CpGetImageChunkDataObject)cpData);
                }
                if (cpData is CpStartupDataObject)
                {
                    return Tickets();
                }
                if (cpData is CpContainerUploadRequest)
                {
                    CpContainerUploadRequest request = (CpContainerUploadRequest)cpData;
                    return Verify(request.UploadUsername, request.UploadPassword);
                }
                if (cpData is CpContainerUploadContainerRequest)
                {
                    CpContainerUploadContainerRequest request = (CpContainerUploadContainerRequest)cpData;
                    return Verify(request.UploadUsername, request.UploadPassword).Result == CzResult.Success ? Tickets() : Unauthorized();
                }
                if (cpData is CpContainerItemCollection)
                {
                    CpContainerItemCollection request = (CpContainerItemCollection)cpData;
                    return Verify(request.UploadUsername, request.UploadPassword).Result == CzResult.Success ? Take(request) : Unauthorized();
                }
                if (cpData is CpItemCollection)
                {
                    _statusUpdates.AddRange(((CpItemCollection)cpData).DataCollection.OfType<CpContainerStatus>());
                    return new CzResultData() { Result = CzResult.Success };
                }
                return new CzResultData() { Result = CzResult.UnspecifiedError };
            }
        }

        /// <summary>
        /// The containers whose content the server holds.
        /// </summary>
        private CzTicketsResultData Tickets()
        {
            CzTicketsResultData tickets = new CzTicketsResultData() { Result = CzResult.Success, Commands = new Collection<CzCommandTicket>() };
            foreach (CzContainerTicket container in _containers.Values.Where(c => _checksums.ContainsKey(c.JobticketId)))
            {
                tickets.Commands.Add(container);
            }
            return tickets;
        }

        private CzUserVerification Verify(string userName, string password)
        {
            if (userName != _userName)
            {
                return new CzUserVerification() { Result = CzResult.WrongUsername };
            }
            if (password != _password)
            {
                return new CzUserVerification() { Result = CzResult.WrongPassword };
            }
            return new CzUserVerification() { Result = CzResult.Success, OwnerId = OwnerId, AccountName = _userName };
        }

        private static CzResultData Unauthorized()
        {
            return new CzResultData() { Result = CzResult.Unauthorized };
        }

        /// <summary>
        /// Keeps the containers of an upload; each is offered once its content has arrived.
        /// </summary>
        private CzResultData Take(CpContainerItemCollection upload)
        {
            foreach (CpContainer container in upload.DataCollection)
            {
                _containers[container.ID] = new CzContainerTicket()
                {
                    JobticketId = container.ID,
                    Name = container.Name,
                    Version = container.Version,
                    ContainerType = container.ContainerType,
                    Content = container.Content,
                    Owner = container.Owner,
                    ReferencedContainers = container.ReferencedContainers,
                    AccountName = _userName
                };
            }
            return new CzResultData() { Result = CzResult.Success };
        }

        /// <summary>
        /// Chunks must come in order; after the last one the file is kept only if it matches the
        /// checksum the client sent.
        /// </summary>
        private CzResultData Receive(CpContainerFileChunk chunk)
        {
            int expected;
            _nextChunks.TryGetValue(chunk.Id, out expected);
            string partPath = PathOf(chunk.Id) + ".part";
            if (chunk.ChunkNumber != expected)
            {
                _nextChunks.Remove(chunk.Id);
                File.Delete(partPath);
                return new CzResultData() { Result = CzResult.FileCorrupt };
            }

            using (FileStream part = new FileStream(partPath, expected == 0 ? FileMode.Create : FileMode.Append))
            {
                part.Write(chunk.Data, 0, chunk.Data.Length);
            }
            if (expected + 1 < chunk.ChunksCount)
            {
                _nextChunks[chunk.Id] = expected + 1;
                return new CzResultData() { Result = CzResult.RequestCompleted };
            }

            _nextChunks.Remove(chunk.Id);
            if (Checksum.GetCheckSumForFile(partPath) != chunk.FileChecksum)
            {
                File.Delete(partPath);
                return new CzResultData() { Result = CzResult.FileCorrupt };
            }
            File.Copy(partPath, PathOf(chunk.Id), true);
            File.Delete(partPath);
            _checksums[chunk.Id] = chunk.FileChecksum;
            CzContainerTicket container;
            if (_containers.TryGetValue(chunk.Id, out container))
            {
                container.Content.CheckSum = chunk.FileChecksum;
                container.Content.TotalSize = new FileInfo(PathOf(chunk.Id)).Length;
            }
            return new CzResultData() { Result = CzResult.RequestCompleted };
        }

        /// <summary>
        /// Up to one chunk from the asked offset; at the end of the file the chunk is empty.
        /// </summary>
        private CzResultData Send(CpGetImageChunkDataObject request)
        {
            string checksum;
            if (!_checksums.TryGetValue(request.FileId, out checksum))
            {
                return new CzResultData() { Result = CzResult.FileCorrupt };
            }

            using (FileStream file = File.OpenRead(PathOf(request.FileId)))
            {
                if (request.ChunkNumber < 0 || request.ChunkNumber > file.Length)
                {
                    return new CzResultData() { Result = CzResult.FileCorrupt };
                }
                file.Position = request.ChunkNumber;
                byte[] data = new byte[Math.Min(_chunkSize, file.Length - request.ChunkNumber)];
                Array.Resize(ref data, file.Read(data, 0, data.Length));
                return new CzContainerFileChunk()
                {
                    Result = CzResult.RequestCompleted,
                    Data = data,
                    ChunkNumber = request.ChunkNumber + data.Length,
                    FileChecksum = checksum
                };
            }
        }
    }
}
