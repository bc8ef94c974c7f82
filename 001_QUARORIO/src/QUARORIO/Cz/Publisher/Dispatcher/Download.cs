/*
 * Downloads one file record from the service into a per-file folder under the suite's hotfolder,
 * requesting chunks by byte offset and writing them to disk in order. Each reply must report the
 * running total of bytes received; any mismatch ends the download as a transfer error. After the
 * loop, the file is checked against the checksum that the subclass takes from the last reply, and
 * a final request is sent whose offset equals the total size. Any result other than success
 * removes the local folder. File records and related files are read from and saved to the
 * database.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Db;
using System.IO;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.Cz.Network.Utility;
using BasicTools.Logging;
using QUARORIO.CPTypes.CoZone.DTO;


namespace QUARORIO.Cz.Publisher.Dispatcher
{
    public abstract class Download: Transfer<Download>
    {
        private ICommunicationSession _session;
        private IDbCoZone _db;

        public Download(IDbCoZone db, ICommunicationSession session, int downloadRetry)
            : base(downloadRetry)
        {
            _session = session;
            _db = db;
        }


        protected override DTOCoZoneFile GetFile(Guid id)
        {
            DTOCoZoneFile coZoneFile;
            _db.GetCoZoneFile(id, out coZoneFile);
            return coZoneFile;
        }

        protected override List<DTOCoZoneFile> GetRelatedFiles(Guid coZoneTicketId)
        {
            List<DTOCoZoneFile> coZoneFiles;
            _db.GetCoZoneFilesForJobticket(coZoneTicketId, out coZoneFiles);
            return coZoneFiles;
        }

        public override CzResult TransferFile(DTOCoZoneFile coZoneFile)
        {
            FileStream file = null;

            CzResult result = CzResult.RequestCompleted;

            // Deletes and recreates the folder for this FileId before the file is written, so
            // every attempt starts empty.
            string filePath = CreateLocalFilePath(coZoneFile.FileName);
          
            
            try
            {
                
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                // Free space is checked before the file is created, so a full drive leaves only an
                // empty folder behind.
                if (!CheckDiskSpace(coZoneFile.TotalSize))
                {
                    throw new Exception("Download not possible. There is no enought free space on drive where ColorProof is installed.");
                }
                
                // CreateNew fails if the file exists, which the deletion above rules out. A null
                // path from CreateLocalFilePath makes the constructor throw, and the catch turns
                // that into TransferError.
                file = new FileStream(filePath, FileMode.CreateNew);
                CzResultData requestResult = DownloadFile(coZoneFile, file);

               
                file.Close();
                file = null;
                

                result = requestResult.Result;
                // A canceled download returns here as RequestCompleted, skipping the checksum
                // check, and the finally keeps the partial file because the result counts as
                // success.
                if (IsCanceled || result != CzResult.RequestCompleted)
                {                                        
                    return result;
                }
                if (!IsCheckSumCorrect(requestResult, coZoneFile, filePath))
                {
                    result = CzResult.FileCorrupt;
                }

                
            }
            catch (Exception e)
            {
                Trace(e, "Download");
                result = CzResult.TransferError;
            }
            finally
            {
                // Runs on every path, including early returns; an exception while talking to the
                // service turns even a good download into TransferError.
                if (!CleanUpService(coZoneFile))
                {
                    result = CzResult.TransferError;
                }

                if (file != null)
                {
                    file.Close();
                }

                // Any failure removes the whole per-file folder, not only the file.
                if (result != CzResult.RequestCompleted)
                {
                    RemoveLocalFilePath(coZoneFile.FileName);
                }
            }
            return result;
        }

        public override string ToString()
        {

            return "Download " + FileId;
        }

        protected abstract  string GetCheckSum(CzResultData result, DTOCoZoneFile coZoneFile);

        /// <summary>
        /// Compares the expected checksum with the one computed from the written file, per
        /// character under the invariant culture.
        /// </summary>
        protected bool IsCheckSumCorrect(CzResultData result, DTOCoZoneFile coZoneFile, string filePath)
        {            
            string checkSum = GetCheckSum(result, coZoneFile);
            string fileChecksum = Checksum.GetCheckSumForFile(filePath);
            return string.Equals(checkSum, fileChecksum, StringComparison.InvariantCulture);
        }
      
        protected override void UpdateCoZoneFileState(DTOCoZoneFile coZoneFile)
        {
            _db.AddOrUpdateCoZoneFile(coZoneFile);
        }

        private CpGetImageChunkDataObject CreateCpGetImageChunkDataObject(Guid jobticketId, Guid fileId, long totalSize)
        {
            CpGetImageChunkDataObject imageChunk = new CpGetImageChunkDataObject();
            imageChunk.JobticketId = jobticketId;
            imageChunk.FileId = fileId;
            // ChunkNumber here carries a byte offset, not a chunk index: the first request sends
            // 0, and after a 1000 byte reply the next request sends 1000.
            imageChunk.ChunkNumber = totalSize;            
            return imageChunk;
        }

        private CzResultData DownloadFile(DTOCoZoneFile coZoneFile, FileStream file)
        {
            CzResultData requestResult = new CzResultData();
            int lastProgress = 0;
            long downloaded = 0;
            // A TotalSize of 0 skips the loop and returns a default result object.
            while (downloaded < coZoneFile.TotalSize)
            {
                if (IsCanceled)
                {
                    Trace(TraceLevels.Spam, "Canceled");
                    requestResult.Result = CzResult.RequestCompleted;
                    return requestResult;//Notify canceled
                }
                CpGetImageChunkDataObject imageChunk = CreateCpGetImageChunkDataObject(coZoneFile.CoZoneTicketId, coZoneFile.ID, downloaded);
                requestResult = _session.ExchangeData(imageChunk);
                if (requestResult.Result != CzResult.RequestCompleted)
                {
                    TraceIf(requestResult.Result == CzResult.FileCorrupt, TraceLevels.Error, "File download is corrupted. Service reported that ChunkNumber is invalid.");
                    return requestResult;
                }
                CzImageChunkResultData contentData = (CzImageChunkResultData)requestResult;
                downloaded += contentData.Data.Length;
                //check
                if (downloaded != contentData.ChunkNumber)
                {
                    Trace(TraceLevels.Error, "File download is corrupted. ChunkNumber is different than totalTransfer.");
                    requestResult = new CzResultData();
                    requestResult.Result = CzResult.TransferError;
                    return requestResult;
                }
                file.Write(contentData.Data, 0, contentData.Data.Length);
                // Progress is reported only when the 5-percent step changes, not for every chunk.
                int progress = GetProgress(downloaded, coZoneFile.TotalSize);
                if(lastProgress != progress)
                {
                    lastProgress = progress;
                    FileTransferProcess(progress);
                }
            }
            return requestResult;
        }


        private bool CleanUpService(DTOCoZoneFile coZoneFile)
        {
            try
            {
                // The offset equals the total size, one past the last byte. The reply is ignored;
                // only an exception counts as a failure.
                CpGetImageChunkDataObject imageChunk = CreateCpGetImageChunkDataObject(coZoneFile.CoZoneTicketId, coZoneFile.ID, coZoneFile.TotalSize);
                _session.ExchangeData(imageChunk);
            }
            catch (Exception e)
            {
                Trace(TraceLevels.Warning, e.Message);
                return false;
            }
            return true;
        }

        private void RemoveLocalFilePath(string filename)
        {
            string filePath = GetLocalFilePath(FileId, filename);
            if (!String.IsNullOrEmpty(filePath))
            {
                try
                {
                    string directoryPath = Path.GetDirectoryName(filePath);
                    // Deletes the file's folder and everything in it; errors are swallowed because
                    // this runs during cleanup.
                    Directory.Delete(directoryPath, true);
                }
                catch 
                {
                }
            }
        }

        private string CreateLocalFilePath(string fileName)
        {
            string hotFolder = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneHotfolderPath);

            if (!Directory.Exists(hotFolder))
            {
                Directory.CreateDirectory(hotFolder);
            }

            string cozoneUserFolder = Path.Combine(hotFolder, FileId.ToString());
            
            if (Directory.Exists(cozoneUserFolder))
            {
                Directory.Delete(cozoneUserFolder, true);
            }                        
            Directory.CreateDirectory(cozoneUserFolder);
            return GetLocalFilePath(FileId, fileName);
        }

        private bool CheckDiskSpace(long totalSize)
        {
            bool spaceAvailable = false;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Only the drive whose root matches the app-data path root is considered, compared
                // case-insensitively; if none matches, the result is false. Free space must be
                // strictly larger than the file size.
                if (drive.RootDirectory.FullName.ToLower() == Path.GetPathRoot(SoftwareSuiteEnvironment.GetAppDataPathForSuite()).ToLower())
                {
                    if (drive.TotalFreeSpace > totalSize)
                    {
                        spaceAvailable = true;
                        break;
                    }
                }
            }
            return spaceAvailable;
        }
    }
}
