/*
 * Reads the file in fixed-size chunks, has the subclass build a chunk object from each, and sends
 * it through the session. It stops at the first reply that is not RequestCompleted. Every chunk
 * also carries the total chunk count. Progress goes to the subclass in 5-percent steps.
 */
using System;
using QUARORIO.Cz.Publisher.Interfaces;
using System.IO;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Db;
using BasicTools.Logging;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.CPTypes.CoZone.DTO;


namespace QUARORIO.Cz.Publisher.Dispatcher
{
    /// <summary>
    /// Uploads a local file, the path its record's FileName holds, chunk by chunk, sending the
    /// checksum of the whole file with every chunk.
    /// </summary>
    public abstract class Upload : Transfer<Upload>
    {
        private ICommunicationSession _session; 
        private int _chunkSize;

        

        public Upload(ICommunicationSession session, int maxRetry, int chunkSize) : base(maxRetry)
        {
            _chunkSize = chunkSize;
            _session = session;
        }      

        public override CzResult TransferFile(DTOCoZoneFile coZoneFile)
        {
            FileStream file = null;
            
            CzResult result = CzResult.RequestCompleted;
            // FileName is used as the full local path as it stands, whereas downloads place the
            // name under the hotfolder.
            string localFilePath = coZoneFile.FileName;
            try
            {
                if (!File.Exists(localFilePath))
                {
                    Trace(TraceLevels.Warning, "File does not exist: " + localFilePath);
                    // A missing file is reported as FileCorrupt, which the base treats like any
                    // other failed result.
                    return CzResult.FileCorrupt;
                }
                // The checksum is computed over the whole file before the first chunk is sent.
                string checksum = Checksum.GetCheckSumForFile(localFilePath);
                file = new FileStream(localFilePath, FileMode.Open);
                result = UploadFile(coZoneFile, file, checksum);
                file.Close();
                file = null;
            }            
            catch(Exception e)
            {
                Trace(e, "Upload");
                result = CzResult.TransferError;
            }
            finally
            {   
                if (file != null)
                {
                    file.Close();
                }
            }
            return result;

        }


        public override string ToString()
        {
            return "Upload " + FileId;
        }

        private CzResult UploadFile(DTOCoZoneFile coZoneFile, FileStream file, string checksum)
        {
            int lastProgress = 0;
            long transfered = 0;
            while (transfered < coZoneFile.TotalSize)
            {
                if (IsCanceled)
                {
                    Trace(TraceLevels.Spam, "Canceled");

                    // A canceled upload reports success; the base skips result handling because
                    // IsCanceled is set.
                    return CzResult.RequestCompleted;//Notify canceled
                }
                
                byte[] data = new byte[_chunkSize];
                int bytesRead = file.Read(data, 0, _chunkSize);
                // The last chunk is trimmed to the bytes actually read, so with 5 MiB chunks and a
                // 12 MiB file the third chunk is 2 MiB.
                if (bytesRead < _chunkSize)
                {
                    byte[] download = new byte[bytesRead];
                    for (int i = 0; i < bytesRead; i++)
                    {
                        download[i] = data[i];
                    }
                    data = download;
                }
                // The offset passed is the byte count before this chunk, so the subclass can
                // derive the chunk's index from it.
                CpFileChunk imageChunk = CreateTransferData(data, transfered);
                imageChunk.ChunksCount = GetChunksCount(coZoneFile.TotalSize);
                imageChunk.FileChecksum = checksum;
                CzResultData requestResult = _session.ExchangeData(imageChunk);
                if (requestResult.Result != CzResult.RequestCompleted)
                {
                    TraceIf(requestResult.Result == CzResult.FileCorrupt, TraceLevels.Error, "File  is corrupted. Service reported that ChunkNumber is invalid.");
                    return requestResult.Result;
                }
                // The byte count grows only after the service has accepted the chunk.
                transfered += bytesRead;
                int progress = GetProgress(transfered, coZoneFile.TotalSize);
                if (lastProgress != progress)
                {
                    lastProgress = progress;
                    FileTransferProcess(progress);
                }
            }
            return CzResult.RequestCompleted;
        }

        /// <summary>
        /// Ceiling division: 12 MiB with 5 MiB chunks gives 2 full chunks plus a remainder, so 3;
        /// exactly 10 MiB gives 2, and a size of zero gives 0.
        /// </summary>
        protected int GetChunksCount(long totalSize)
        {
            long chunksCount = 0;
            chunksCount = totalSize / _chunkSize;
            if (totalSize > _chunkSize * chunksCount)
            {
                chunksCount++;
            }
            return (int)chunksCount;
        }
        
        protected abstract CpFileChunk CreateTransferData(byte[] data, long totalTransfer);        
    }
}
