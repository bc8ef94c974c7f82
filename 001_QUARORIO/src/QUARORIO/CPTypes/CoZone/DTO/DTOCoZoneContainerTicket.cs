using System;

namespace QUARORIO.CPTypes.CoZone.DTO
{
    /// <summary>
    /// The ticket of one container of the CoZone container server: what the container holds, the
    /// containers it refers to, its state and the update entry made for it.
    /// </summary>
    public class DTOCoZoneContainerTicket : DTOCoZoneTicket
    {
        public string Name { get; set; }

        public string AccountName { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Media, CalibrationSet, Standard, SpotColor, StandardDetail or SpotColorDetail.
        /// </summary>
        public string ContainerType { get; set; }

        public JobTicketState State { get; set; }

        public string Message { get; set; }

        public Guid[] Owner { get; set; }

        public Guid[] ReferencedContainers { get; set; }

        /// <summary>
        /// The content file: its id, its name on the server, checksum and size.
        /// </summary>
        public Guid ContentFileId { get; set; }

        public string ContentFilePath { get; set; }

        public string ContentChecksum { get; set; }

        public long ContentTotalSize { get; set; }

        public DateTime Created { get; set; }

        /// <summary>
        /// The request for updates that brought the ticket.
        /// </summary>
        public Guid DownloadId { get; set; }

        /// <summary>
        /// The ID of the update entry made for the container.
        /// </summary>
        public Guid SelectUpdateDialogItem { get; set; }
    }
}
