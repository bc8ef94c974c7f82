/*
 * Upload variant that holds the file record and its related files in fields set by Init instead of
 * looking them up. GetFile and GetRelatedFiles therefore ignore the ids passed to them, and state
 * updates change only the held record. Init must be called before Process.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.CPTypes.CoZone.DTO;


namespace QUARORIO.Cz.Publisher.Dispatcher
{
    public abstract class StatelessUpload : Upload
    {
        private DTOCoZoneFile _file;
        private List<DTOCoZoneFile> _relatedTicketFiles;

        public StatelessUpload(ICommunicationSession session, int maxRetry, int chunkSize) : base(session, maxRetry, chunkSize)
        {
        }

        public void Init(DTOCoZoneFile file, List<DTOCoZoneFile> relatedTicketFiles, int retry)
        {
            _relatedTicketFiles = relatedTicketFiles;
            // _file is set before base.Init because base.Init calls GetFile and keeps what it
            // returns.
            _file = file;
            base.Init(file.ID, retry);
        }

        public void Init(DTOCoZoneFile file, int retry)
        {
            List<DTOCoZoneFile> relatedTicketFiles = new List<DTOCoZoneFile>();
            relatedTicketFiles.Add(file);
            Init(file, relatedTicketFiles, retry);
        }

        protected override List<DTOCoZoneFile> GetRelatedFiles(Guid coZoneTicketId)
        {
            return _relatedTicketFiles;
        }

        protected override void UpdateCoZoneFileState(DTOCoZoneFile coZoneFile)
        {
            // Only State is copied, and nothing is persisted.
            _file.State = coZoneFile.State;
        }

        protected override DTOCoZoneFile GetFile(Guid id)
        {
            return _file;
        }
    }
}
