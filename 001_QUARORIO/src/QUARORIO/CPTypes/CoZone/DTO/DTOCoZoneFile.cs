using System;

namespace QUARORIO.CPTypes.CoZone.DTO
{
    /// <summary>
    /// The stored record of one file transfer with CoZone, belonging to a ticket.
    /// </summary>
    public class DTOCoZoneFile
    {
        public Guid ID { get; set; }
        public string FileName { get; set; }
        public TransferState State { get; set; }
        public Guid CoZoneTicketId { get; set; }
        public long TotalSize { get; set; }
        public string Checksum { get; set; }
    }
}
