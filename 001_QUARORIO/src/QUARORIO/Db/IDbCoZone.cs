using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Db
{
    /// <summary>
    /// The CoZone tables of the database: the CoZone settings, the container tickets, the records
    /// of the files transferred with CoZone and the containers uploaded.
    /// </summary>
    public interface IDbCoZone
    {
        bool GetSettings(out CoZoneSettings settings);

        bool GetCoZoneFile(Guid id, out DTOCoZoneFile coZoneFile);

        bool GetCoZoneFilesForJobticket(Guid ticketId, out List<DTOCoZoneFile> coZoneFiles);

        bool AddOrUpdateCoZoneFile(DTOCoZoneFile coZoneFile);

        bool RemoveCoZoneFile(Guid id);

        bool GetCoZoneTicket(Guid id, out DTOCoZoneTicket ticket);

        bool GetCoZoneContainerTickets(out List<DTOCoZoneTicket> tickets);

        bool AddOrUpdateCoZoneTicket(DTOCoZoneContainerTicket ticket);

        bool AddOrUpdateCoZoneTickets(List<DTOCoZoneTicket> tickets);

        bool RemoveCoZoneTicket(Guid id);

        bool AddOrUpdateCoZoneItem(DTOCoZoneContainer container);
    }
}
