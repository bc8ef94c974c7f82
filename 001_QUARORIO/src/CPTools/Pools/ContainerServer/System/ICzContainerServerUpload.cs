using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.Interfaces.EntityUpdateSystem;

namespace CPTools.Pools.ContainerServer.System
{
    /// <summary>
    /// Shares exported entities through the container server: checks the upload account, finds
    /// which selected containers the server lacks or holds in an older version, and uploads them.
    /// </summary>
    public interface ICzContainerServerUpload
    {
        event EventHandler<UploadMarkForUploadConfirmedEventArgs> UploadMarkForUploadConfirmed;

        event EventHandler<UploadOwnerIdConfirmedEventArgs> UploadOwnerIdConfirmed;

        event EventHandler<UploadErrorOccuredEventArgs> UploadServerValidationErrors;

        event EventHandler<UploadErrorOccuredEventArgs> UploadErrorOccured;

        event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        event EventHandler<UploadFailedEventArgs> UploadFailed;

        event EventHandler<UploadFinishedEventArgs> UploadFinished;

        event EventHandler<UploadCredentialValidationEventArgs> UploadCredentialWrong;

        void CheckUploadCredentials(string uploadUsername, string uploadPassword);

        void StartContainersUpload(List<DTOCoZoneContainer> uploadSelection, string uploadUsername, string uploadPassword);

        void SendUploadValidationPassed(List<DTOCoZoneContainer> markedForUpload, List<GraphItem> itemsGraph, Guid ownerId, string uploadUsername, string uploadPassword);
    }
}
