using System;

namespace QUARORIO.CPTypes.CoZone.DTO
{
    /// <summary>
    /// A stored CoZone ticket; the container tickets derive from it.
    /// </summary>
    public class DTOCoZoneTicket
    {
        public Guid ID { get; set; }
    }
}
