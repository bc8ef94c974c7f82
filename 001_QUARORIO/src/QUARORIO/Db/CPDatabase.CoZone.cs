/*
 * Keeps CoZone file transfer records, tickets and uploaded containers in three in-memory
 * dictionaries keyed by Guid. Each access runs under _lock, and each change is persisted by Save.
 * Settings take another path: GetSettings starts from an environment variable, then overlays every
 * info row of the CoZone section whose key matches a settings property, found by reflection.
 * Lookups return false when the id is absent, leaving the out value at its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Db
{
    /// <summary>
    /// The CoZone tables: the settings (info rows of section CoZone, one a property of
    /// CoZoneSettings), the container tickets, the file transfer records and the uploaded
    /// containers, by id.
    /// </summary>
    public partial class CPDatabase : IDbCoZone
    {
        public const string CoZoneSection = "CoZone";

        /// <summary>
        /// Names the container server while the database holds no row CoZoneContainerServerName.
        /// </summary>
        public const string ContainerServerVariable = "QUARORIO_COZONE_SERVER";

        private readonly Dictionary<Guid, DTOCoZoneFile> _coZoneFiles = new Dictionary<Guid, DTOCoZoneFile>();

        private readonly Dictionary<Guid, DTOCoZoneTicket> _coZoneTickets = new Dictionary<Guid, DTOCoZoneTicket>();

        /// <summary>
        /// Keyed by ContainerId, where the other two tables use the record's ID.
        /// </summary>
        private readonly Dictionary<Guid, DTOCoZoneContainer> _coZoneItems = new Dictionary<Guid, DTOCoZoneContainer>();

        public bool GetSettings(out CoZoneSettings settings)
        {
            settings = new CoZoneSettings();
            // This is set before the loop, so a stored row named CoZoneContainerServerName
            // overrides the environment. With neither, the property stays null.
            settings.CoZoneContainerServerName = Environment.GetEnvironmentVariable(ContainerServerVariable);
            foreach (PropertyInfo property in typeof(CoZoneSettings).GetProperties())
            {
                string value;
                // Delegate-typed properties are skipped, since no stored string converts to them.
                // The others go through Convert.ChangeType with the invariant culture, so a row
                // holding 1.5 gives 1.5 to a double property on any machine locale. A value that
                // cannot convert throws.
                if (property.PropertyType != typeof(Action<CoZoneSettings>) && ReadDbInfo(CoZoneSection, property.Name, out value))
                    property.SetValue(settings, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
            return true;
        }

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
                // A ticket with no files gives an empty list, still returning true.
                coZoneFiles = _coZoneFiles.Values.Where(f => f.CoZoneTicketId == ticketId).ToList();
                return true;
            }
        }

        public bool AddOrUpdateCoZoneFile(DTOCoZoneFile coZoneFile)
        {
            lock (_lock)
            {
                _coZoneFiles[coZoneFile.ID] = coZoneFile;
                Save();
                return true;
            }
        }

        public bool RemoveCoZoneFile(Guid id)
        {
            lock (_lock)
            {
                // Save runs whether or not the id existed; the result tells which.
                bool removed = _coZoneFiles.Remove(id);
                Save();
                return removed;
            }
        }

        public bool GetCoZoneTicket(Guid id, out DTOCoZoneTicket ticket)
        {
            lock (_lock)
            {
                return _coZoneTickets.TryGetValue(id, out ticket);
            }
        }

        public bool GetCoZoneContainerTickets(out List<DTOCoZoneTicket> tickets)
        {
            lock (_lock)
            {
                // Returns only container tickets; other ticket kinds in the same table are left
                // out.
                tickets = _coZoneTickets.Values.Where(t => t is DTOCoZoneContainerTicket).ToList();
                return true;
            }
        }

        public bool AddOrUpdateCoZoneTicket(DTOCoZoneContainerTicket ticket)
        {
            // Goes through the batch path, so there is one lock and one Save.
            return AddOrUpdateCoZoneTickets(new List<DTOCoZoneTicket>() { ticket });
        }

        public bool AddOrUpdateCoZoneTickets(List<DTOCoZoneTicket> tickets)
        {
            lock (_lock)
            {
                // A later ticket with the same ID overwrites an earlier one, and Save runs once
                // for the whole batch.
                foreach (DTOCoZoneTicket ticket in tickets)
                    _coZoneTickets[ticket.ID] = ticket;
                Save();
                return true;
            }
        }

        public bool RemoveCoZoneTicket(Guid id)
        {
            lock (_lock)
            {
                bool removed = _coZoneTickets.Remove(id);
                Save();
                return removed;
            }
        }

        public bool AddOrUpdateCoZoneItem(DTOCoZoneContainer container)
        {
            lock (_lock)
            {
                _coZoneItems[container.ContainerId] = container;
                Save();
                return true;
            }
        }
    }
}
