/*
 * Gives the Upload base class persistent file state by passing its three lookups and updates
 * straight to the IDbCoZone store: the files of a job ticket, a single file by id, and saving a
 * file's changed state.
 */
using System;
using System.Collections.Generic;

using QUARORIO.CPTypes.CoZone;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Db;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.CPTypes.CoZone.DTO;


namespace QUARORIO.Cz.Publisher.Dispatcher
{
    public abstract class StatefullUpload : Upload
    {
        private IDbCoZone _db;

        public StatefullUpload(IDbCoZone db, ICommunicationSession session, int maxRetry, int chunkSize)
            :base(session, maxRetry, chunkSize)
        {
            _db = db;
            
        }

        /// <summary>
        /// Returns whatever the store writes to the out parameter; nothing here checks the store's
        /// result.
        /// </summary>
        protected override List<DTOCoZoneFile> GetRelatedFiles(Guid coZoneTicketId)
        {
            List<DTOCoZoneFile> coZoneFiles;
            _db.GetCoZoneFilesForJobticket(coZoneTicketId, out coZoneFiles);
            return coZoneFiles; 
        }

        protected override void UpdateCoZoneFileState(DTOCoZoneFile coZoneFile)
        { 
            _db.AddOrUpdateCoZoneFile(coZoneFile);
            
        }

        protected override DTOCoZoneFile GetFile(Guid id)
        {
            DTOCoZoneFile file;
            _db.GetCoZoneFile(id, out file);
            return file;
        }
    }
}
