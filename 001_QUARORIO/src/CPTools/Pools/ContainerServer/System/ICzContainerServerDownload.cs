using System;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;

namespace CPTools.Pools.ContainerServer.System
{
    /// <summary>
    /// Fetches the containers the container server offers: asks for them, downloads each one's
    /// content, registers it as an update and reports its installation; each step tells the
    /// server the ticket's new state.
    /// </summary>
    public interface ICzContainerServerDownload
    {
        event EventHandler<DownloadProgressChangedEventArgs> TicketValidationProgressChanged;

        event EventHandler<UploadErrorOccuredEventArgs> DownloadErrorOccured;

        void StartContainersDownload(Guid downloadId, IFileLoadServiceEnv env);

        void StartContainerDownload(DTOCoZoneContainerTicket containerTicket);

        void StartContainerRegistration(DTOCoZoneContainerTicket containerTicket, IFileLoadServiceEnv fileLoadServiceEnv);

        void FinishContainerInstallation(DTOCoZoneContainerTicket containerTicket);
    }
}
