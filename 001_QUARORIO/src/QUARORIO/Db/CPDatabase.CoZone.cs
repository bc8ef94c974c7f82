using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Db
{
    /// <summary>
    /// The CoZone tables: file transfer records by id.
    /// </summary>
    public partial class CPDatabase : IDbCoZone
    {
        private readonly Dictionary<Guid, DTOCoZoneFile> _coZoneFiles = new Dictionary<Guid, DTOCoZoneFile>();

        public bool GetCoZoneFile(Guid id, out DTOCoZoneFile coZoneFile)
        {
            lock (_lock)
            {
                return _coZoneFiles.TryGetValue(id, out coZoneFile);
            }
        }

        public bool GetCoZoneFilesForJobticket(Guid ticketId, out List<DTOCoZoneFile> coZoneFiles)
        {
            lock (_lock)
            {
                coZoneFiles = _coZoneFiles.Values.Where(f => f.CoZoneTicketId == ticketId).ToList();
                return true;
            }
        }

        public bool AddOrUpdateCoZoneFile(DTOCoZoneFile coZoneFile)
        {
            lock (_lock)
            {
                _coZoneFiles[coZoneFile.ID] = coZoneFile;
                return true;
            }
        }
    }
}
