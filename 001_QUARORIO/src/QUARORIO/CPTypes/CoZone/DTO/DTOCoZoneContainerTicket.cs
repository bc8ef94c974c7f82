using System;
using System.Collections.Generic;

namespace QUARORIO.CPTypes.CoZone.DTO
{
    /// <summary>
    /// The ticket of one container of the CoZone container server: what the container holds, the
    /// containers it refers to, its state and the update entry made for it.
    /// </summary>
    public class DTOCoZoneContainerTicket
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string AccountName { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Media, CalibrationSet, Standard, SpotColor, StandardDetail or SpotColorDetail.
        /// </summary>
        public string ContainerType { get; set; }

        public JobTicketState State { get; set; }

        public List<Guid> ReferencedContainers { get; set; }

        /// <summary>
        /// The ID of the update entry made for the container.
        /// </summary>
        public Guid SelectUpdateDialogItem { get; set; }
    }
}
