// Stand-in for the CoZone cloud container server, an outside server the program reaches over WCF
// (the ICzCloud contract, BasicHttpBinding). It serves ICzCloud on the address it is started with
// (a setting: the tests give it a localhost address), keeps the files it holds in a folder, takes
// uploaded file chunks in order and serves the files it holds from any byte offset.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using QUARORIO.Cz.Network.Bind;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Interfaces;
using QUARORIO.Cz.Network.Utility;

namespace CoZoneServer
{
    /// <summary>
    /// A CoZone container server on this machine: files by id in its folder, each with the
    /// checksum taken when it was stored.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CoZoneCloudServer : ICzCloud, IDisposable
    {
        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly int _chunkSize;
        private readonly Dictionary<Guid, string> _checksums = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, int> _nextChunks = new Dictionary<Guid, int>();
        private ServiceHost _host;

        public CoZoneCloudServer(string folder, int chunkSize)
        {
            _folder = folder;
            _chunkSize = chunkSize;
            Directory.CreateDirectory(folder);
        }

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
                return new CzResultData() { Result = CzResult.UnspecifiedError };
            }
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
