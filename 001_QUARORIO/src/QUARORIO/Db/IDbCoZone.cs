using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Db
{
    /// <summary>
    /// The CoZone tables of the database: the records of the files transferred with CoZone.
    /// </summary>
    public interface IDbCoZone
    {
        bool GetCoZoneFile(Guid id, out DTOCoZoneFile coZoneFile);

        bool GetCoZoneFilesForJobticket(Guid ticketId, out List<DTOCoZoneFile> coZoneFiles);

        bool AddOrUpdateCoZoneFile(DTOCoZoneFile coZoneFile);
    }
}
