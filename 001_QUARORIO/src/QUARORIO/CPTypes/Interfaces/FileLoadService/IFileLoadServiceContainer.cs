using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;

namespace QUARORIO.CPTypes.Interfaces.FileLoadService
{
    /// <summary>
    /// The source of the containers downloaded from CoZone: checks a container's content against
    /// its ticket.
    /// </summary>
    public interface IFileLoadServiceContainer : IFileLoadServiceStrategy
    {
        /// <summary>
        /// The update entries of the content in the folder, the first linked to the ticket; at
        /// least one entry.
        /// </summary>
        SearchForUpdateResult SearchForUpdates(string sourcePath, DTOCoZoneContainerTicket ticket);
    }
}
